/*
 * Runs an in-app purchase for one shop row and then has the game server verify it. OnClick reads
 * the product id, blocks touch and asks PurchaseManager to buy, passing success, failure and
 * deferred callbacks. On success the signed purchase fields are written to PlayerPrefs, a payment
 * event is tracked, and ProceedServerPurchaseFlow posts those fields to /purchase/finish.
 * ProceedServerPurchaseFlow resends on a request error, using the static retryCount, _privateDoc
 * and _privateCompletedCallback. It deletes the stored fields only when the server answers with
 * status 0. Every path ends by re-enabling touch and, except after a successful server check,
 * showing a modal.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PurchaseButtonParts : ListRowPartsBase {

	/// <summary>
	/// Used as the default when reading "response" or "status", so a reply missing that field never
	/// compares equal to RESULT_OK or to a specific error code.
	/// </summary>
	public const int RESULT_NG            = -10000;			// エラーの場合
	public const int RESULT_OK            =      0;			// 成功の場合

	// iOS
	public const int NO_PRODUCT_ID_PROVIDED   = 1;				// 商品IDが送られていない
	public const int NO_HISTORY_ID_PROVIDED   = 2;				// 処理履歴IDが送られていない
	public const int INVALID_RECEIPT_DATA     = 3;				// レシートの必要な部分を読み取れない
	public const int INVALID_PRODUCT_ID       = 4;				// 送られてきた商品IDが不正
	public const int INVALID_HISTORY_ID       = 5;				// 送られてきた処理履歴IDが不正

	// Android
	public const int STATUS_INVALID     = 6;					// ステータスが不正
	public const int SIGNATURE_INVALID  = 7;					// 署名が不正
	public const int ORDER_ID_INVALID   = 8;					// オーダーIDが重複している
	public const int DATA_SAVE_FAILED   = 9;					// データの保存に失敗した
	public const int PACKAGE_NAME_INVALID = 10;					// パッケージ名が不正
	public const int PURCHASE_STATE_BLANK = 11;					// 購入状態が空になっている
	public const int PURCHASE_STATE_INVALID = 12;				// 購入状態が不正

	// 共通
	public const int OTHER_ERROR          =    100;			// その他のエラー

	// iabHelperで返される、RESPONSE_RESULT_*のうち、今回使用するもののみ定義
	public const int BILLING_RESPONSE_RESULT_OK                 =  0; // 購入成功
	public const int BILLING_RESPONSE_RESULT_USER_CANCELED      =  1; // ユーザーのアクションによりキャンセルされた
	public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE=  3; // 購入APIがこの請求を処理する必要のある種類をサポートしていない
	public const int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE   =  4; // 要求された商品はユーザに対して販売されていない
	public const int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR    =  5; // 開発者が無効な引数を渡した場合
	public const int BILLING_RESPONSE_RESULT_ERROR              =  6; // 要求を履行できない重大なエラー
	public const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED =  7; // 冪等性のため所有済みのアイテムを再度購入した
	public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED     =  8; // 冪等性のため所有していないアイテムの消費を要求した

	// iabHelperで返される、IABHELPER_ERR_*のうち、今回使用するもののみ定義
	public const int IABHELPER_ERROR_BASE               = -1000;  // 内部エラーの基底
	public const int IABHELPER_REMOTE_EXCEPTION         = -1001;  // サークル内部でRemoteExceptionによりエラーが発生した
	public const int IABHELPER_BAD_RESPONSE             = -1002;  // サークルから無効または不正なレスポンスを受信した
	public const int IABHELPER_VERIFICATION_FAILED      = -1003;  // デベロッパーペイロードのチェックに失敗した
	public const int IABHELPER_SEND_INTENT_FAILED       = -1004;  // 購入フローをアプリと連携する際にエラーが発生した
	public const int IABHELPER_USER_CANCELLED           = -1005;  // ユーザーによりキャンセルされた
	public const int IABHELPER_UNKNOWN_PURCHASE_RESPONSE= -1006;  // 購入レスポンスの型が認識できない
	public const int IABHELPER_MISSING_TOKEN            = -1007;  // 購入パラメータに消費トークンが含まれていない
	public const int IABHELPER_UNKNOWN_ERROR            = -1008;  // 不明なエラー
	public const int IABHELPER_SUBSCRIPTIONS_NOT_AVAILABLE = -1009;  // 定期購入はサポートしていない（共通エラー番号確保済み）
	public const int IABHELPER_INVALID_CONSUMPTION      = -1010; // 商品消費の失敗

	/// <summary>
	/// Counts resends of the current server verification; static, so it is shared by all rows and
	/// by the recursive retry calls.
	/// </summary>
	private static int retryCount = 0;
	/// <summary>
	/// Kept so a retry can resend the same purchase document and completion callback without the
	/// caller passing them again.
	/// </summary>
	private static Document _privateDoc;
	private static Action _privateCompletedCallback;

	private void OnClick()
	{
		// The option's "data" value names which field of the row document holds the product id; if
		// either lookup is missing the id is empty and the click is ignored.
		string productId = document.s(option.s("data", string.Empty), string.Empty);
		// Read now because the success callback reports it to payment tracking as the purchase
		// amount.
		double localizedPriceValue = document.d ("price", 0);

		// 商品IDが取得できない場合はボタンは機能させない
		if(productId == null || productId == string.Empty)
		{
			// Returns before TouchDisable, so there is nothing to re-enable on this path.
			return;
		}

		// タッチ禁止ON
		Common.instance.TouchDisable();

		// 未初期化の場合は初期化
		PurchaseManager.instance.Init();

		PurchaseManager manager = PurchaseManager.instance;
		string sku = productId;                    // グーグルのSKUのIDを指定
		string devPayLoad = UserInfo.Instance.UUID;   // デベロッパーペイロードにセットするユーザーの重複しない値

		// 購入成功時に呼び出される
		Action<string> sucessedCallback = delegate(string _stringApied) {
			Common.instance.TouchEnable(); // タッチ禁止OFF
			Common.instance.TouchDisable(); // タッチ禁止ON（レスポンス受信からサーバーへのリクエスト直前までのタイムラグを防止

			// 購入に成功した場合に、戻り値の JSONObject を Document に変換する
			JSONObject jObject = new JSONObject(_stringApied);
			Document doc = new Document(jObject);

			// サーバーへの検証リクエスト（成功時呼び出し）を記録するため、この段階で端末に情報を保存する
			PlayerPrefs.SetString ("ProductId", doc.s("sku", string.Empty));
			PlayerPrefs.SetString ("OrderId", doc.s("orderId", string.Empty));
			PlayerPrefs.SetString ("PurchaseTime", doc.s("purchaseTime", string.Empty));
			// Backslashes are removed the same way in ProceedServerPurchaseFlow, so the stored
			// copy matches what is sent.
			PlayerPrefs.SetString ("SignedData", doc.s("originalJson", string.Empty).Replace ("\\", string.Empty));
			PlayerPrefs.SetString ("Signature", doc.s("signature", string.Empty));
			PlayerPrefs.Save();

			// Reports quantity 1 in JPY with the row's price, whatever the store's own currency
			// is.
			Tracking.instance.SendPayment (doc.s ("sku", string.Empty), localizedPriceValue, "JPY", 1, doc.s ("orderId", string.Empty));
			// Resets the counter so each new purchase gets its full set of retries.
			retryCount = 0;
			// Touch stays disabled here; it is re-enabled only when the server flow finishes.
			ProceedServerPurchaseFlow (doc);
		};

		// 購入失敗時に呼び出される
		Action<string> failCallback = delegate (string _stringReturnedErrored) {
			Common.instance.TouchEnable(); // タッチ禁止OFF

			// 購入に失敗した場合に、戻り値の JSONObject を Document に変換し、種類に分けてアラートを出す
			JSONObject jObject = new JSONObject(_stringReturnedErrored);
			Document doc = new Document(jObject);

			// Only IABHELPER_USER_CANCELLED (-1005) gets the cancel modal; any other code, or a
			// missing "response" (read as -10000), goes to the error modal.
			if(doc.i("response", RESULT_NG) == PurchaseButtonParts.IABHELPER_USER_CANCELLED) {
				// ユーザーキャンセルの場合
				Common.instance.modal.ShowOkModal (
					Localization.instance.Get ("C_PURCHASEBUTTONPARTS_TITLE_PURCHASE_CANCEL"),
					Localization.instance.Get ("C_PURCHASEBUTTONPARTS_INFO_PURCHASE_CANCEL"),
					null
				);
			} else {
				// それ以外の場合
				string messageString = Localization.instance.Get ("C_PURCHASEBUTTONPARTS_INFO_PURCHASE_ERR") + doc.s ("response", string.Empty);
				// The sub-number and message are appended only when present; literal "\n"
				// sequences in the message become real line breaks.
				if(doc.s ("subno", string.Empty) != string.Empty) {
					messageString += Localization.instance.Get ("C_PURCHASEBUTTONPARTS_INFO_PURCHASE_ERR_2") + doc.i ("subno", 0);
				}
				if(doc.s ("message", string.Empty) != string.Empty) {
					messageString += Localization.instance.Get ("C_PURCHASEBUTTONPARTS_INFO_PURCHASE_ERR_3") + doc.s ("message", string.Empty).Replace ("\\n", "\n");
				}

				Common.instance.modal.ShowOkModal (
					Localization.instance.Get ("C_PURCHASEBUTTONPARTS_TITLE_PURCHASE_ERR"),
					messageString,
					null
				);
			}

			return;
		};

		// 遅延購入中の時に呼び出される
		Action<string> deferredCallback = delegate (string _stringReturnedDeferred) {
			Common.instance.TouchEnable(); // タッチ禁止OFF

			Common.instance.modal.ShowOkModal (
				Localization.instance.Get ("C_PURCHASEBUTTONPARTS_TITLE_PURCHASE_DEFER"),
				Localization.instance.Get ("C_PURCHASEBUTTONPARTS_INFO_PURCHASE_DEFER"),
				null
			);
			return;
		};

		// 購入処理を行い、何らかの原因で処理が行われなかった場合は false が返ってくる
		bool result = manager.Purchase(sku, devPayLoad, sucessedCallback, failCallback, deferredCallback);
		// False means none of the callbacks will run, so touch has to be re-enabled here or the
		// screen would stay locked.
		if (!result) {
			Common.instance.TouchEnable (); // タッチ禁止OFF
			Common.instance.modal.ShowOkModal (
				Localization.instance.Get ("C_PURCHASEBUTTONPARTS_TITLE_PURCHASE_ERR"),
				Localization.instance.Get ("C_PURCHASEBUTTONPARTS_INFO_PURCHASE_ERR_4"),
				null
			);
		}
	}

	/**
	 * サーバー購入フロー実行メソッド。グーグルから受け取った署名付き情報を
	 * サーバーへ送信して検証する。通信エラー時は3回までリトライする。
	 */
	public static bool ProceedServerPurchaseFlow(Document _doc, Action completedCallback = null)
	{
		// Overwrites the saved state on every call, including retries, so only the latest purchase
		// can be resent.
		_privateDoc = _doc;
		_privateCompletedCallback = completedCallback;

		Dictionary<string, string> request = new Dictionary<string, string> ();
		// 購入サーバーへ各情報を送信
		request.Add ("productId", _doc.s("sku", string.Empty));
		request.Add ("orderId", _doc.s("orderId", string.Empty));
		request.Add ("purchaseTime", _doc.s("purchaseTime", string.Empty));
		request.Add ("signedData", _doc.s("originalJson", string.Empty).Replace ("\\", string.Empty));
		request.Add ("signature", _doc.s("signature", string.Empty));
		// PlayerPrefs.GetInt returns 0 when the age-limit key was never stored.
		request.Add ("age_limit", PlayerPrefs.GetInt ("SELECTED_AGE_LIMIT").ToString ());

		JSONRequester.SendToServer (Setting.getBaseURL() + "/purchase/finish", request, delegate(JSONObject _jsonReturnedFinished) {
			// From retryCount 0 this resends at 0, 1 and 2, so at most four requests are made; the
			// fourth result is handled even if it failed.
			if(JSONRequester.lastError != JSONRequester.ErrorType.None && retryCount < 3) {
				retryCount++;
				ProceedServerPurchaseFlow (_privateDoc, _privateCompletedCallback);
			} else {

				// Reached once per purchase, after a success or the last failed try, which is what
				// lifts the touch block set in OnClick.
				Common.instance.TouchEnable (); // タッチ禁止OFF

				// 購入情報照合の結果・情報の取得が失敗していた場合にはアラートが表示され
				// サーバーからの戻り値が成功であれば端末に保存した情報を消す
				Common.instance.ResponseFilter (_jsonReturnedFinished, false, true);
				Document doc = new Document (_jsonReturnedFinished);
				// A missing "status" reads as -10000, so the stored purchase fields are kept for a
				// later resend.
				if(doc.i("status", RESULT_NG) == PurchaseButtonParts.RESULT_OK) {
					// 商品情報送信後のデータ削除
					PlayerPrefs.DeleteKey ("ProductId");
					PlayerPrefs.DeleteKey ("OrderId");
					PlayerPrefs.DeleteKey ("PurchaseTime");
					PlayerPrefs.DeleteKey ("SignedData");
					PlayerPrefs.DeleteKey ("Signature");
				}

				// 呼び出し元への完了コールバックがあれば呼び出す
				if (completedCallback != null)
				{
					// Runs whatever the server status was, and only in the final attempt, not in
					// the retried calls.
					completedCallback ();
				}

			}
		});

        // Always true; the server outcome is only visible through the completion callback and
        // PlayerPrefs.
        return true;
	}
}
