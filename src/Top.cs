/*
 * Drives the title screen: OnShow picks one start path from the keys in pageMessage.data
 * ("advance", "forcePreload", "error", or none of them), and these paths end in
 * ShowGameStartSprite, which brings up the start prompt, the side buttons and the touch collider.
 * The isLoading flag is state shared by the coroutines. WaitAndShowLoadingBar sets it, and
 * WatchAssetLoading, a zero file count or the cancel handler clear it. WaitLoadingAndShowGameStart
 * and AdvanceLoadAndWait poll it each frame before showing the prompt. When Common reports a
 * required version update, loading stops early and the mail button is rewired to open a prefilled
 * support mail.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Top : PageBase {
	// ============================================================
	// タイトル画面のタッチ反応

	// 規約
	public UnityEngine.GameObject termGo;
	
	
	// プレロード開始後によるUI表記の切り替えの固定値
	public UIPanel loadingLabelPanel;
	public UIPanel loadingBarPanel;
	
	// プレロード完了までの残ファイル数表記
	public UILabel restLabel;
	
	// バージョン表記
	public UILabel versionLabel;
	public UILabel imageServerLabel;

	// プレロードの終了度に対する帯を影付けの度合いで表示する
	public UISprite frontSprite;  // 表記させるオブジェクト本体
	
	// Openingボタン
	public UIImageButton openingButton;
	
	// ロード中止
	public UIImageButton cancelAdvanceLoadButton;
	
	// 引き継ぎボタン
	public UIImageButton takeoverButton;
	
	// 問い合わせ
	public UIImageButton mailButton;
	
	// 規約
	public UIImageButton termButton;
 
	public UIImageButton googlePlusButton;
	public UnityEngine.GameObject googlePlusModalGo;
	
	
	
	// sync中は触れられない様にしておきたい
	public UnityEngine.GameObject touchCollider;

	// 引き継ぎコード用照合モーダル
	public UnityEngine.GameObject takeOver;
	
	// プレロードが開始される前に読み終わっているアセット数
	public int beforeLoadedCount;

	// プレロードするアセット数
	public int loadCount;
	
	public UnityEngine.GameObject effectPrefab;
	
	// アセットのロード中かどうか
	public bool isLoading;

	// Scene上にあるパーティクルGameobjを入れる
	public UnityEngine.GameObject particleGo;
	
	// 未登録者向け、引き継ぎ導線
	public UnityEngine.GameObject notRegisteredCaution;
	
	// 背景キャラの初期値位置 TweenPosiotionを使って動かす
	public TweenPosition bgTween;

	// "Touch to Start"のSpriteStudioRoot
	public Script_SpriteStudio_PartsRoot textSsRoot;

	// ここから始める SpriteStudioRoot
	public Script_SpriteStudio_PartsRoot startSsRoot;

	
	private void Start() {
		// The pause coroutine is started by name and runs one frame later; if Common's current
		// page is still a UserPage, as after a reload, GotoBack is called on it.
		StartCoroutine("WaitAndPauseSS");
		// reload時にuserパネルを表示させる場合
		if (common != null && common.currentPage != null && common.currentPage is UserPage) {
			common.currentPage.GotoBack();
		}
	}
	
	private System.Collections.IEnumerator WaitAndPauseSS() {
		// Waits one frame so the stop happens after the first frame rather than inside Start.
		yield return 0;
		// スプライト画像が映る前に、テキストのＳＳが動いて見えてしまう為。
		// Pauseさせて、ShowGameStartSprite() で、アセット配置後にPauseを解除する
		textSsRoot.AnimationStop();
	}

	public override System.Collections.IEnumerator OnShow() {
		
		versionLabel.text = "ver."+NativeUtils.BundleVersion();
		// The host label is filled only when static_host differs from both expected host values,
		// so any other image server is shown on the title.
		if (Setting.v ("static_host") != "cdn.game.example" && Setting.v ("static_host") != "images.game.example")
		{
			imageServerLabel.text = Setting.v ("static_host");
		}
		
		// Scene上にあるパーティクルGameobjを表示
		this.particleGo.SetActive (true);
		
		// 先行ダウンロードがTopで生成された場合
		if (pageMessage.data.ContainsKey("advance")) {
			StartCoroutine("AdvanceLoadAndWait");
			common.audioManager.PlayBGM("sound/B-10", true, 1, 0, 1);
		}
		// 強制ダウンロードする場合
		else if (pageMessage.data.ContainsKey ("forcePreload")) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("C_TOP_TITLE_UPDATE_GAME"), Localization.instance.Get("C_TOP_INFO_UPDATE_GAME"), ()=>{
				SingletonAppMonoBehaviour<AssetResources>.instance.PreloadExecute();
				// WaitAndShowLoadingBar must start before the waiter: it sets isLoading to true
				// before its first yield, so the waiter's first check already sees a load in
				// progress.
				StartCoroutine("WaitAndShowLoadingBar");
				StartCoroutine("WaitLoadingAndShowGameStart");
			});
			common.audioManager.PlayBGM("sound/B-10", true, 1, 0, 1);
		}
		// API通信が失敗したので、TOPから再始動する場合
		else if(pageMessage.data.ContainsKey("error")) {
			// After a failed API call no load is started, so the prompt is shown at once.
			ShowGameStartSprite();
			common.audioManager.PlayBGM("sound/B-10", true, 1, 0, 1);
		}
		// 完了後に「ここから始める」を表示する場合
		else {
			common.audioManager.PlayBGM("sound/B-10", true, 1, 0, 1);
			// No load is started here; if isLoading is already false, ShowGameStartSprite runs
			// inside this StartCoroutine call, before any yield.
			StartCoroutine("WaitLoadingAndShowGameStart");
		}

		bgTween.enabled = true;

		yield break;
	}
	
	// アセットの読み込み完了されたら、「ここから始める」文字が出る
	private System.Collections.IEnumerator WaitLoadingAndShowGameStart() {
		// Polls once per frame. In the version-up path isLoading stays true, so this loop keeps
		// waiting and the prompt comes from WaitAndShowLoadingBar's own call instead.
		while (isLoading) {
			yield return 0;
		}
		ShowGameStartSprite();
	}

	// 先行ダウンロードを開始し、完了まで待つ
	private System.Collections.IEnumerator AdvanceLoadAndWait() {
		this.common.asset.AdvanceLoad();
		// Started after AdvanceLoad so isLoading is already true at this loop's first check; the
		// "advance" key also makes WatchAssetLoading show the cancel button.
		StartCoroutine("WaitAndShowLoadingBar");
		while (isLoading) {
			yield return 0;
		}
		ShowGameStartSprite();
	}
	
	// 引き継ぎクリック時の挙動
	private void TakeoverClick() {
		// While IsRecording is true the takeover modal is refused with a sorry modal; otherwise it
		// is activated, its OnShow runs, and it zooms in over the shared overlay.
		if(SingletonAppMonoBehaviour<Common>.instance.IsRecording)
		{
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_SORRY"),Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"), null);
			return;
		}
		
		takeOver.SetActive (true);
		takeOver.GetComponent<TakeOverParts> ().OnShow ();
		common.overlayGo.SetActive (true);
		common.TweenZoomIn(takeOver, common.overlayGo);

	}
	
	private void TermClick() {
		// Same open sequence as the other modals here: activate the panel, show the shared
		// overlay, then zoom the panel in against it.
		termGo.SetActive (true);
		// modeを指定して更新させる
		SingletonAppMonoBehaviour<TermParts>.instance.SetNormalMode();
		common.overlayGo.SetActive (true);
		common.TweenZoomIn (termGo , common.overlayGo);
		
	}
 
	private void GooglePlusClick()
	{
		googlePlusModalGo.SetActive(true);
		common.overlayGo.SetActive(true);
		common.TweenZoomIn(googlePlusModalGo , common.overlayGo);
	}
	
	/// <summary>
	/// Public entry for the unregistered-player caution; like TakeoverClick it calls the parts'
	/// OnShow before the zoom tween.
	/// </summary>
	public void NotRegisterCautionShow() {
		this.notRegisteredCaution.SetActive (true);
		this.notRegisteredCaution.GetComponent<NotRegisteredCautionParts> ().OnShow ();
		this.common.overlayGo.SetActive (true);
		common.TweenZoomIn (this.notRegisteredCaution , this.common.overlayGo);
	}
	
	private System.Collections.IEnumerator WaitAndShowOpeningButton() {
		// Openingボタンは一旦見せない
		this.openingButton.gameObject.SetActive (false);
		// Checks once per frame, with no time limit, until cached consts exist and contain
		// opening_url, then shows the button and ends.
		while (true) {
	
			yield return 0;
	
			// api/client_consts 情報があって
			if (SingletonAppMonoBehaviour<Common>.instance.cache.consts != null && SingletonAppMonoBehaviour<Common>.instance.cache.consts.has ("opening_url")) {
				// データが揃ったらボタンを表示
				this.openingButton.gameObject.SetActive (true);
				yield break;
			}
		}
	}
	
	// モーダラー閉じるコールバック
	public void OnHideModal() {
	}
	
	// Openingボタンの遷移先 クライアント側では直で設定
	private void ShowOpening() {
		// A fixed video link is the fallback when consts lacks opening_url;
		// WaitAndShowOpeningButton shows this button only after consts is cached.
		Application.OpenURL (SingletonAppMonoBehaviour<Common>.instance.cache.consts.s ("opening_url" , "https://www.youtube.com/watch?v=JY5pnjFFA00"));
	}

	// ゲームスタート時の挙動
	private void GameStartClick() {
		this.common.SwitchByTutorialStatus ();
		this.common.audioManager.PlaySE ("sound/S-6");
		this.touchCollider.SetActive (true);
	}
			
	// Titleへ来た際に先行ロード中でなければ通信する
	public System.Collections.IEnumerator WaitAndShowLoadingBar() {
		// Set before the first yield, so a waiter started right after this coroutine already sees
		// true.
		this.isLoading = true;
		
		// Waits frame by frame until Common is prepared, so the version flag and file count below
		// are read only after that.
		while (!this.common.IsPrepared ()) {
			yield return 0;
		}
		// バージョンチェック後アップデートが当たったモノから先に判定する
		if (common.shouldVersionUp) {
			common.modal.ShowYesNoModal(Localization.instance.Get("C_COMMON_TITLE_VERSION_UP"),Localization.instance.Get("C_COMMON_INFO_VERSION_UP"),
				()=>{
					string storeURL = Setting.StoreURL;
					Application.OpenURL (storeURL);
					Application.Quit();
			}, null);
			// OKは非表示しCloseで終了ボタンを押下
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowCloseButton();
			SingletonAppMonoBehaviour<Common>.instance.modal.yesButton.UpdateTargetLabelText (Localization.instance.Get ("MODAL_FORCE_UPDATE_TO_STORE"));
			SingletonAppMonoBehaviour<Common>.instance.modal.noButton.UpdateTargetLabelText (Localization.instance.Get ("COMMON_BTN_CLOSE_2"));
			
			// 「ここから始める」ボタンを表示
			ShowGameStartSprite();
			takeoverButton.isEnabled = false;
			googlePlusButton.isEnabled = false;
			
			// MailButtonを破壊する
			UnityEngine.GameObject.Destroy(mailButton.GetComponent<MailButton>());
			// 新たなボタンを付与して使う
			UIButtonMessage _btnMsg = mailButton.gameObject.AddComponent<UIButtonMessage>();
			_btnMsg.functionName = "OnMailButtonClickForceUpdate";
			_btnMsg.target = gameObject;

			// Hides the start prompt and touch collider that ShowGameStartSprite just enabled, so
			// only the modal stays usable.
			startSsRoot.gameObject.SetActive(false);
			touchCollider.SetActive (false);
			yield break;
		}
		
		// The total file count drives the bar; with zero files the bar is skipped and isLoading is
		// cleared at once so the waiters go on.
		this.loadCount = this.common.asset.AllFileCount();
		if (0 < this.loadCount) {
			this.ShowLoadingBar();
		} else {
			this.isLoading = false;
		}
	}
	
	/// <summary>
	/// Same recording guard as TakeoverClick; otherwise builds a mailto URL whose subject and body
	/// are URI-escaped separately.
	/// </summary>
	private void OnMailButtonClickForceUpdate() {
		if(SingletonAppMonoBehaviour<Common>.instance.IsRecording)
		{
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_SORRY"),Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"), null);
			return;
		}
		
		// メールリンクを起動する
		// toID
		string _toAddressId = "support@game.example";
		string _subject = System.Uri.EscapeUriString( Localization.instance.Get("TOP_MAIL_TITLE_FORCE_UPDATE"));
		Document user = SingletonAppMonoBehaviour<Common>.instance.user;
		
		// 改行文字をまとめて \n になってしまうので
		string _body = Localization.instance.Get("TOP_MAIL_BODY_FORCE_UPDATE");
		_body = _body.Replace("\\n","\n");
		
		// Placeholders get the user's name and id, or a dash each when no user document is cached;
		// device model and app version are filled in either way.
		if(user != null)
		{
			_body = _body.Replace("<nickname>",user.s("name", string.Empty) ).Replace("<user_id>",user.s("id", string.Empty));
		}
		else
		{
			_body = _body.Replace("<nickname>", "-").Replace("<user_id>","-");
		}
		_body = _body.Replace("<device_name>",UnityEngine.SystemInfo.deviceModel).Replace("<app_version>",Setting.VersionNumber);
		// Escaping runs after all substitutions, so the inserted name, id and device text are
		// escaped with the rest of the body.
		_body = System.Uri.EscapeUriString( _body );

		string emailURL = "mailto:" + _toAddressId +  "?subject="+ _subject +"&body="+ _body;
		Application.OpenURL(emailURL);
	}
	// タイトル上のロード順位を表示状態にする
	private void ShowLoadingBar() {
		// Swaps the label panel for the bar panel and hides the start prompt and collider;
		// WatchAssetLoading is started by name so CancelAssestLoading can stop it.
		this.loadingLabelPanel.gameObject.SetActive (false);
		this.loadingBarPanel.gameObject.SetActive (true);
		
		this.startSsRoot.gameObject.SetActive (false);
		this.touchCollider.SetActive(false);
		StartCoroutine("WatchAssetLoading");
	}
	
	// プレロードに必要なファイルすべての個数を使って、プレロード中の進捗をプログレスバーに反映させる
	private System.Collections.IEnumerator WatchAssetLoading() {
		if (pageMessage.data.ContainsKey("advance")) {
			this.cancelAdvanceLoadButton.gameObject.SetActive(true);
		}
		while (true) {
			
			// The loading indicator's Show is called on every pass, not once.
			SingletonAppMonoBehaviour<Common>.instance.loading.Show();
			
			// Loaded equals total minus files still loading: 40 files with 15 still loading gives
			// 25.
			int _loadedCount = this.loadCount - this.common.asset.LoadingFileCount();
			
			// 進捗バーの更新
			if (this.beforeLoadedCount != _loadedCount) {
				this.beforeLoadedCount = _loadedCount;
				
				this.beforeLoadedCount = Mathf.Min(this.beforeLoadedCount, this.loadCount);
				this.beforeLoadedCount = Mathf.Max(this.beforeLoadedCount, 0);
				this.restLabel.text = this.beforeLoadedCount + "/" + this.loadCount;
				
				float _rate = (float)(this.beforeLoadedCount) / this.loadCount;
				this.frontSprite.fillAmount = _rate;
			}
			
			// 残リクエスト数が0の場合。
			if (this.loadCount <= this.beforeLoadedCount) {
				break;
			}
			yield return 0;
		}
		// After the loop the cancel button is hidden, isLoading is cleared for the waiting
		// coroutines, and the loading indicator is hidden.
		this.cancelAdvanceLoadButton.gameObject.SetActive(false);
		
		// loadingフラグをfalseにする
		this.isLoading = false;

		SingletonAppMonoBehaviour<Common>.instance.loading.Hide();
	}

	// キャンセルボタンクリックで止める
	private void CancelAssestLoading() {
		Debug.Log ("CancelAssestLoading");
		this.common.asset.CancelAllLoading();
		// Stops the watcher by its string name, so it must still be started by that name;
		// isLoading and the loading indicator are cleared here in its place.
		StopCoroutine("WatchAssetLoading");
		
		this.cancelAdvanceLoadButton.gameObject.SetActive(false);
		this.isLoading = false;
		SingletonAppMonoBehaviour<Common>.instance.loading.Hide();
		
		// ロード終了に見える状態にする
		ShowGameStartSprite();
	}
	
	// 「ここから始める」の文字の登場演出
	public void ShowGameStartSprite() {
		this.loadingLabelPanel.gameObject.SetActive (false);
		this.loadingBarPanel.gameObject.SetActive (false);

		// 先行ダウンロードの場合はメインボタンは非表示にする
		if (pageMessage.data.ContainsKey("advance")) {
			this.takeoverButton.gameObject.SetActive(false);
			this.mailButton.gameObject.SetActive(false);
			this.termButton.gameObject.SetActive(false);
			this.googlePlusButton.gameObject.SetActive(false);
		} else {
			this.takeoverButton.gameObject.SetActive(true);
			this.mailButton.gameObject.SetActive(true);
			if (SingletonAppMonoBehaviour<Common>.instance.cache.consts == null) {
				mailButton.isEnabled = false;
			} else {
				mailButton.isEnabled = true;
			}
			this.termButton.gameObject.SetActive(true);
			this.googlePlusButton.gameObject.SetActive (true);
			mailButton.transform.localPosition = new Vector3(-30, -144, -1);
			termButton.transform.localPosition = new Vector3(52.5f, -144, -1);
		}

		this.startSsRoot.gameObject.SetActive (true);
		// Restarts the text animation that WaitAndPauseSS stopped.
		this.textSsRoot.AnimationPlay(-1,-1,-1,0,Script_SpriteStudio_PartsRoot.PlayStyle.NO_CHANGE);
		this.touchCollider.SetActive(true);
		StartCoroutine("WaitAndShowOpeningButton");
	}
}
