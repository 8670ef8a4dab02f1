/*
 * Loads and stores a user UUID on Android through a native plugin, using either an app-state store
 * or a saved-games store. TriggerLoadFlow and TriggerSaveFlow record the request, start a
 * connection through InitConnection, and then run a coroutine. The coroutine waits until a
 * connection callback marks the connection as done or failed, and then drives the plugin call
 * through ManipulatePlugin. The plugin is initialised with this GameObject's name, and its results
 * come back to the public On* methods as JSON strings. Those methods write status codes, uuidData
 * and isCurrentSessionEnded into shared fields, which HasError, IsRetryableError and
 * ProcessConnectionError read. Callers poll IsUuidLoaded to learn that a flow has ended, and error
 * modals may retry the flow, quit, or do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// UuidRequester
/// UUID取得・保存リクエスト
/// </summary>
public class UuidRequesterAndroid : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// Caps the ManipulatePlugin loop at 5 attempts. The same value is also passed to each plugin
	/// call as that call's own retry argument.
	/// </summary>
	private const int MAX_RETRY_COUNT = 5;

	#endregion

	#region Variables

	// flag
	private bool isFirstConnection = true;
	/// <summary>
	/// Cleared at the start of each flow and set when it ends. It stays false when the connection
	/// fails, unless a forced load can fall back to a local UUID, and it stays false while a
	/// non-silent no-data dialog is open.
	/// </summary>
	private bool isUuidLoaded = false;
	/// <summary>
	/// Cleared by ResetSession and set only by the six State/SavedGames callbacks, which is what
	/// ManipulatePlugin waits for. Connection callbacks never set it.
	/// </summary>
	private bool isCurrentSessionEnded = false;

	/// <summary>
	/// Set only by OnConnected and never cleared here. Once it is true, InitConnection skips
	/// connecting and IsApiConnectionFailed stays false.
	/// </summary>
	private bool isApiConnected = false;
	/// <summary>
	/// Set by a synchronous Connect/Reconnect failure, by OnGpsConnectionFailed or by
	/// OnActivityResult. While both connection flags are false, Connecting is true and
	/// WaitForConnect keeps waiting.
	/// </summary>
	private bool isApiConnectionFailed = false;

	/// <summary>
	/// Reset to false at each load. Set to true only when a non-silent load finds no data and shows
	/// the no-data dialog.
	/// </summary>
	public bool isNoDataModalShown = false;
	/// <summary>
	/// Set by ProcessConnectionError for the service missing, update-required, disabled, updating
	/// and invalid codes. A forced load then creates a local UUID instead of showing an error.
	/// </summary>
	private bool canForceLocalUuid = false;

	// result
	private UuidPlugin plugin;

	/// <summary>
	/// Each of these result codes is reset to None by ResetSession. Only the one matching
	/// currentServiceType is read by the checks below.
	/// </summary>
	private UuidPlugin.GoogleApiConnectionResultCode connectionResult = UuidPlugin.GoogleApiConnectionResultCode.None;
	private UuidPlugin.GoogleApiAppstateCode appstateResult = UuidPlugin.GoogleApiAppstateCode.None;
	private UuidPlugin.GoogleApiGamesStatusCode savedGameResult = UuidPlugin.GoogleApiGamesStatusCode.None;
	/// <summary>
	/// Payload of the last data callback, null when localData is JSON null. HasData treats null and
	/// empty alike.
	/// </summary>
	private string uuidData = null;
	/// <summary>
	/// Kept so RetryGetUuid can rerun the same flow against the same store.
	/// </summary>
	private UuidPlugin.ServiceType serviceType;

	// recoverable data
	private bool isLoadPhase = false;
	/// <summary>
	/// isForce, isRetriable, isSilent and savingData hold the last request's parameters so
	/// RetryGetUuid can replay it. isRetriable also decides whether FinishApplication quits.
	/// </summary>
	private bool isForce = false;
	private bool isRetriable = false;
	private bool isSilent = false;
	private string savingData = null;

	// watchdog
	private static UuidRequesterAndroid instance = null;
	/// <summary>
	/// Says which result fields are current. InitConnection and the connection callbacks set it to
	/// Connection, ResetSession sets it to None, and each data callback sets its own store. With
	/// None, HasError reports no error and ProcessConnectionError shows nothing.
	/// </summary>
	private UuidPlugin.ServiceType currentServiceType = UuidPlugin.ServiceType.None;

	#endregion

	#region Public Methods

	public bool IsNoDataModalShown {
		get {
			return isNoDataModalShown;
		}
	}

	public void Start()
	{
	}

	/// <summary>
	/// Lazily creates one requester on a GameObject that survives scene loads. The GameObject's
	/// name is what InitConnection later passes to the plugin's Init.
	/// </summary>
	public static UuidRequesterAndroid GetInstance()
	{
		if (UuidRequesterAndroid.instance == null) {
			GameObject go = new GameObject("UuidRequesterAndroid");
			DontDestroyOnLoad(go);
			UuidRequesterAndroid.instance = go.AddComponent<UuidRequesterAndroid>();
		}
		return UuidRequesterAndroid.instance;
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Returns the Coroutine handle so the flow coroutines can yield on it.
	/// </summary>
	private Coroutine WaitForConnect()
	{
		return StartCoroutine(WaitForConnectEnumerator());
	}

	/// <summary>
	/// Polls once per frame until a connection callback, or a synchronous connect failure, ends the
	/// Connecting state.
	/// </summary>
	private IEnumerator WaitForConnectEnumerator()
	{
		while (this.Connecting) {
			yield return null;
		}
	}

	/// <summary>
	/// Stores every parameter for RetryGetUuid, and clears savingData so a retry does not replay an
	/// old save payload. If InitConnection fails at once, or the connection already exists, the
	/// coroutine's wait ends immediately.
	/// </summary>
	public void TriggerLoadFlow(UuidPlugin.ServiceType _serviceType, bool _force = false, bool _silent = false, bool _retriable = false)
	{
		this.serviceType = _serviceType;
		this.isLoadPhase = true;
		this.isForce = _force;
		this.savingData = null;
		this.isUuidLoaded = false;
		this.isRetriable = _retriable;
		this.isSilent = _silent;

		InitConnection(serviceType);
		StartCoroutine(TriggerLoadState(serviceType, _force, isSilent));
	}

	/// <summary>
	/// A save is never forced, silent or retriable. Because isRetriable is false, the RetryGetUuid
	/// and FinishApplication modal buttons return without acting during a save.
	/// </summary>
	public void TriggerSaveFlow(UuidPlugin.ServiceType _serviceType, string _data)
	{
		this.serviceType = _serviceType;
		this.isLoadPhase = false;
		this.isForce = false;
		this.savingData = _data;
		this.isUuidLoaded = false;
		this.isRetriable = false;
		this.isSilent = false;

		InitConnection(serviceType);
		StartCoroutine(TriggerSaveState(serviceType, _data));
	}

	/// <summary>
	/// Runs once connection set-up per flow. The plugin is created and initialised only on first
	/// use. Connect receives the service type only on the very first attempt; later attempts call
	/// Reconnect. Setting currentServiceType to Connection first makes a connection failure
	/// reported later read connectionResult.
	/// </summary>
	public void InitConnection(UuidPlugin.ServiceType _serviceType)
	{
		currentServiceType = UuidPlugin.ServiceType.Connection;

		if (this.plugin == null) {
			this.plugin = UuidPlugin.GetInstance();
			this.plugin.Init(this.name);
		}

		if (!isApiConnected) {
			// Clears an earlier failure so Connecting becomes true again until this attempt
			// resolves.
			isApiConnectionFailed = false;
			bool connectResult;
			if (isFirstConnection) {
				connectResult = plugin.Connect(_serviceType);
				isFirstConnection = false;
			} else {
				connectResult = plugin.Reconnect();
			}

			// A false return from Connect or Reconnect is treated as an immediate failure, so
			// WaitForConnect does not wait for a callback that may never arrive.
			if (!connectResult) {
				isApiConnectionFailed = true;
			}
		}
	}

	/// <summary>
	/// Runs one plugin action, retrying up to MAX_RETRY_COUNT times. ResetSession must come before
	/// the action, or a leftover isCurrentSessionEnded would end the wait at once. The wait has no
	/// timeout. On ClientReconnectRequired it reconnects and stops if Reconnect returns false.
	/// Retryable errors loop again. For example, five Timeout results end the loop, leaving the
	/// fifth error in the result fields for the caller to inspect.
	/// </summary>
	private IEnumerator ManipulatePlugin(System.Action action)
	{
		for (int retryCount = 0; retryCount<MAX_RETRY_COUNT; retryCount++) {
			ResetSession();
			action();

			while (!IsCurrentSessionEnded()) {
				yield return null;
			}

			if (HasError()) {
				if (IsRecoverableSession()) {
					if (!RecoverSession()) {
						yield break;
					}
				}

				if (IsRetryableError()) {
					continue;
				} else {
					yield break;
				}
			}

			break;
		}
	}

	/// <summary>
	/// An ordinary method that returns an enumerator rather than an iterator, so the
	/// ArgumentException for Connection or None is thrown at the call itself, inside the calling
	/// coroutine.
	/// </summary>
	private IEnumerator GetFromPlugin(UuidPlugin.ServiceType type)
	{
		switch (type) {
			case UuidPlugin.ServiceType.State:
				return ManipulatePlugin(() => {
					plugin.GetUuidFromAppState(MAX_RETRY_COUNT, true);
				});
			case UuidPlugin.ServiceType.SavedGames:
				return ManipulatePlugin(
					() => {
						plugin.GetUuidFromSavedGame(
							MAX_RETRY_COUNT,
							true
						);
					}
				);
			default:
				throw new ArgumentException();
		}
	}

	/// <summary>
	/// Same dispatch as GetFromPlugin, but for writes. uuid is captured by the lambda, so every
	/// retry writes the same value.
	/// </summary>
	private IEnumerator SaveToPlugin(UuidPlugin.ServiceType type, string uuid)
	{
		switch (type) {
			case UuidPlugin.ServiceType.State:
				return ManipulatePlugin(() => {
					plugin.SetUuidToAppState(uuid, MAX_RETRY_COUNT, true);
				});
			case UuidPlugin.ServiceType.SavedGames:
				return ManipulatePlugin(() => {
					plugin.SetUuidToSavedGame(
						uuid,
						MAX_RETRY_COUNT,
						false
					);
				});
			default:
				throw new ArgumentException();
		}
	}

	/// <summary>
	/// Load coroutine. It waits for the connection, handles a connection failure, and then reads
	/// from the store. With data from State, it saves the UUID, sets PlatformId, asks the server
	/// for a take-over UUID and saves whichever UUID results. With data from SavedGames, it reloads
	/// through ReloadCacheByUUID. With no data, it may force a local UUID and, unless silent, waits
	/// for the dialog to close.
	/// </summary>
	private IEnumerator TriggerLoadState(UuidPlugin.ServiceType _serviceType, bool _force, bool _silent)
	{
		// 次のセッションが始められるまで待つ
		yield return WaitForConnect();

		// エラーチェック
		if (IsApiConnectionFailed()) {
			// currentServiceType is Connection here, so the user sees a connection-specific modal.
			// That call may also set canForceLocalUuid, which is why the fallback check follows
			// it.
			ProcessConnectionError();
			if (_force && CanForceLocalUuid()) {
				ForceLocalUuid();
				this.isUuidLoaded = true;
			}

			yield break;
		}

		string uuid = null;
		yield return StartCoroutine(GetFromPlugin(_serviceType));
		// Only SavedGames errors stop the load here. A State error falls through to the data check
		// below. A SavedGames Success with null data is not an error and also falls through to the
		// no-data path.
		if (_serviceType == UuidPlugin.ServiceType.SavedGames && HasError()) {
			ProcessConnectionError();
			this.isUuidLoaded = true;
			yield break;
		}

		this.isNoDataModalShown = false;
		if (HasData()) {
			uuid = GetData();
			// Fills only a blank stored UUID at this point. The State branch saves again after the
			// take-over check either way.
			if (UserInfo.Instance.IsUUIDBlank()) {
				UserInfo.Instance.SaveUUID(uuid);
			}
			UserInfo.Instance.PlatformId = uuid;
			if (_serviceType == UuidPlugin.ServiceType.State) {
				// The callback replaces uuid only when the server returns a non-empty
				// take_over_account_uuid; otherwise the fetched UUID is what gets saved.
				yield return StartCoroutine(ProcessTakeOverCode(uuid, (string newdata)=>{
					uuid = newdata;
				}));
				UserInfo.Instance.SaveUUID(uuid);
			} else {
				ReloadCacheByUUID(uuid);
			}
		} else {
			// Only the State store forces a local UUID on missing data. SavedGames never forces
			// one here.
			if (_force && _serviceType == UuidPlugin.ServiceType.State) {
				ForceLocalUuid();
			}
			if (!_silent) {
				ShowNoDataDialog();
				isNoDataModalShown = true;
				// Checks every 0.1 seconds, so isUuidLoaded stays false until the user closes the
				// modal.
				while (SingletonAppMonoBehaviour<Common>.instance.modal.IsShow()) {
					yield return new WaitForSeconds(0.1f);
				}
			}
		}

		this.isUuidLoaded = true;
	}

	/// <summary>
	/// Save coroutine. A connection failure leaves isUuidLoaded false. A State error is not
	/// inspected, so that path ends as loaded just like a success.
	/// </summary>
	private IEnumerator TriggerSaveState(UuidPlugin.ServiceType _serviceType, string _data)
	{
		yield return WaitForConnect();

		// エラーチェック
		if (IsApiConnectionFailed()) {
			ProcessConnectionError();
			yield break;
		}

		yield return StartCoroutine(SaveToPlugin(_serviceType, _data));
		if (_serviceType == UuidPlugin.ServiceType.SavedGames && HasError()) {
			ProcessConnectionError();

			this.isUuidLoaded = true;
			yield break;
		}

		this.isUuidLoaded = true;
	}

	/// <summary>
	/// True only before either connection flag is set, meaning the attempt is still waiting for its
	/// outcome.
	/// </summary>
	private bool Connecting { 
		get
			{ 
			// セッションが発生するまでは対応待ちを返す
			return !isApiConnected && !isApiConnectionFailed;
		}
	}

	/// <summary>
	/// Both conditions are needed because a stale failure flag must not count once a connection
	/// exists. Since isApiConnected is never cleared, this returns false for good after the first
	/// success.
	/// </summary>
	public bool IsApiConnectionFailed()
	{
		// 開始セッションで失敗した場合はリカバリ処理に行かない
		return !isApiConnected && isApiConnectionFailed;
	}

	private bool IsCurrentSessionEnded()
	{
		return isCurrentSessionEnded;
	}

	/// <summary>
	/// When the last result was a connection failure, for example just before RetryGetUuid replays
	/// a flow, the failure flag is cleared. Every other field is then reset, so HasError reports
	/// nothing until a callback fills them in.
	/// </summary>
	private void ResetSession()
	{
		// 開始セッションでエラーが発生して復帰させる場合は？
		if (currentServiceType == UuidPlugin.ServiceType.Connection) {
			if (!isApiConnected && isApiConnectionFailed) {
				isApiConnectionFailed = false;
			}
		}

		isCurrentSessionEnded = false;
		uuidData = null;
		connectionResult = UuidPlugin.GoogleApiConnectionResultCode.None;
		appstateResult = UuidPlugin.GoogleApiAppstateCode.None;
		savedGameResult = UuidPlugin.GoogleApiGamesStatusCode.None;
		currentServiceType = UuidPlugin.ServiceType.None;
	}

	/// <summary>
	/// Checks only the result of the store named by currentServiceType. For SavedGames, a Success
	/// with empty-string data is rewritten to DataNotFound with null data. Calling this method
	/// therefore changes what HasData and IsRetryableError later see; DataNotFound, for instance,
	/// is not retryable.
	/// </summary>
	public bool HasError()
	{
		switch (currentServiceType) {
			case UuidPlugin.ServiceType.Connection:
				return (connectionResult != UuidPlugin.GoogleApiConnectionResultCode.Success);
			case UuidPlugin.ServiceType.SavedGames:
				// ★保存データがない時はstatusCodeが0で返ってくるようだ
				if (uuidData == string.Empty && savedGameResult == UuidPlugin.GoogleApiGamesStatusCode.Success) {
					savedGameResult = UuidPlugin.GoogleApiGamesStatusCode.DataNotFound;
					uuidData = null;
				}

				return savedGameResult != UuidPlugin.GoogleApiGamesStatusCode.Success;
			case UuidPlugin.ServiceType.State:
				return (appstateResult != UuidPlugin.GoogleApiAppstateCode.Success);
			default:
				break;
		}

		return false;
	}


	/// <summary>
	/// Null and empty both count as no data.
	/// </summary>
	private bool HasData()
	{
		return !string.IsNullOrEmpty(uuidData);
	}

	/// <summary>
	/// True only for ClientReconnectRequired on either store. Connection results are never
	/// recoverable here.
	/// </summary>
	private bool IsRecoverableSession()
	{
		switch (currentServiceType) {
			case UuidPlugin.ServiceType.SavedGames:
				if (savedGameResult == UuidPlugin.GoogleApiGamesStatusCode.ClientReconnectRequired) {
					return true;
				}
				break;
			case UuidPlugin.ServiceType.State:
				if (appstateResult == UuidPlugin.GoogleApiAppstateCode.ClientReconnectRequired) {
					return true;
				}
				break;
		}

		return false;
	}

	/// <summary>
	/// Returns false only when a required Reconnect call itself fails. It does not wait for a
	/// connection callback before ManipulatePlugin's next attempt.
	/// </summary>
	private bool RecoverSession()
	{
		switch (currentServiceType) {
			case UuidPlugin.ServiceType.SavedGames:
				if (savedGameResult == UuidPlugin.GoogleApiGamesStatusCode.ClientReconnectRequired) {
					if (!plugin.Reconnect()) {
						return false;
					}
				}
				break;
			case UuidPlugin.ServiceType.State:
				if (appstateResult == UuidPlugin.GoogleApiAppstateCode.ClientReconnectRequired) {
					if (!plugin.Reconnect()) {
						return false;
					}
				}
				break;
		}

		return true;
	}

	// 指定処理のリトライ可能判定
	private bool IsRetryableError()
	{
		switch (currentServiceType) {
			case UuidPlugin.ServiceType.Connection:
				switch (connectionResult) {
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceMissing:
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceVersionUpdateRequired:
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceDisabled:
					case UuidPlugin.GoogleApiConnectionResultCode.SignInRequired:
					case UuidPlugin.GoogleApiConnectionResultCode.InvalidAccount:
					case UuidPlugin.GoogleApiConnectionResultCode.DeveloperError:
					case UuidPlugin.GoogleApiConnectionResultCode.LicenseCheckFailed:
					case UuidPlugin.GoogleApiConnectionResultCode.SignInFailed:
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceUpdating:
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceInvalid:
						return false;

					// 接続済み
					case UuidPlugin.GoogleApiConnectionResultCode.Success:
						break;

					// ユーザーキャンセルはリトライ
					case UuidPlugin.GoogleApiConnectionResultCode.SignInCancelled:
						break;

					case UuidPlugin.GoogleApiConnectionResultCode.SignInFailed2:
						break;

					default:
						break;
				}
				break;

			case UuidPlugin.ServiceType.SavedGames:
				switch (savedGameResult) {

					case UuidPlugin.GoogleApiGamesStatusCode.SnapshotConflict:
					case UuidPlugin.GoogleApiGamesStatusCode.SnapshotCreationFailed:
					case UuidPlugin.GoogleApiGamesStatusCode.SnapshotCommitFailed:
					case UuidPlugin.GoogleApiGamesStatusCode.SnapshotFolderUnavailable:
					case UuidPlugin.GoogleApiGamesStatusCode.DriveResourceNotReady:
					case UuidPlugin.GoogleApiGamesStatusCode.InternalError:
					case UuidPlugin.GoogleApiGamesStatusCode.DataNotFound:
						return false;

						// 通信エラー
					case UuidPlugin.GoogleApiGamesStatusCode.Interrupted:
					case UuidPlugin.GoogleApiGamesStatusCode.Timeout:
					case UuidPlugin.GoogleApiGamesStatusCode.Canceled:
					case UuidPlugin.GoogleApiGamesStatusCode.JobCancelled:
					case UuidPlugin.GoogleApiGamesStatusCode.Offline:
						break;

					case UuidPlugin.GoogleApiGamesStatusCode.Success:
					case UuidPlugin.GoogleApiGamesStatusCode.Unauthorized:
					case UuidPlugin.GoogleApiGamesStatusCode.ClientReconnectRequired:
						break;

					default:
						break;
				}
				break;

			case UuidPlugin.ServiceType.State:
				switch (appstateResult) {
					case UuidPlugin.GoogleApiAppstateCode.WriteOutOfDate:
					case UuidPlugin.GoogleApiAppstateCode.StateTooBigPermanentFailure:
					case UuidPlugin.GoogleApiAppstateCode.ReadBufferSizeFailed:
					case UuidPlugin.GoogleApiAppstateCode.WriteNoDataOrBufferFailure:
					case UuidPlugin.GoogleApiAppstateCode.ServerError:
						return false;

					case UuidPlugin.GoogleApiAppstateCode.Success:
					case UuidPlugin.GoogleApiAppstateCode.NotFound:
					case UuidPlugin.GoogleApiAppstateCode.WriteSizeExceeded:
					case UuidPlugin.GoogleApiAppstateCode.KeyNotFound:
						break;

					default:
						break;
				}
				break;
			default:
				break;
		}

		return true;
	}

	private string GetData()
	{
		return uuidData;
	}

	/// <summary>
	/// Requests the take-over account from the server with an empty payload. It yields each frame
	/// until the response handler runs, which is also the only place callback can fire. The handler
	/// sets isResponseReturned through the closure whether or not a UUID came back.
	/// </summary>
	private IEnumerator ProcessTakeOverCode(string uuid, Action<string> callback)
	{
		bool isResponseReturned = false;
		Dictionary<string, string> data = new Dictionary<string, string>();

		JSONRequester.SendToServer(
			Setting.getBaseURL() + "/user_settings/get_take_overed_account",
			data,
			(JSONObject _json) => {
			// Passes the response through the shared filter before the take-over field is read.
			SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, false, true);

			// モーダル表示処理も介するためまずこのように対応
			Document document = new Document(_json);
			if (document.s("take_over_account_uuid", string.Empty) != string.Empty) {
				callback(document.s("take_over_account_uuid", string.Empty));
			}

			isResponseReturned = true;
			},
			true
		);
		while(!isResponseReturned) {
			yield return null;
		}
	}

	/// <summary>
	/// Maps the current result to an OK modal, and the modal's button decides what happens next.
	/// SignInCancelled offers RetryGetUuid. Most connection and State errors use FinishApplication,
	/// which quits only for retriable flows. SavedGames errors use Noop. Some messages append a
	/// trailing period, which is their only difference from the generic message.
	/// </summary>
	private void ProcessConnectionError()
	{
		switch (currentServiceType) {
			case UuidPlugin.ServiceType.Connection:
				switch (connectionResult) {
					// ログイン失敗 - アプリ再起動で再接続可能期待
					case UuidPlugin.GoogleApiConnectionResultCode.SignInCancelled:
						// ダイアログを出してリトライ
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR_CANCEL"),
							this.RetryGetUuid
						);
						break;
					case UuidPlugin.GoogleApiConnectionResultCode.SignInRequired:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR_NO_SIGN_IN"),
							this.FinishApplication
						);
						break;
					case UuidPlugin.GoogleApiConnectionResultCode.InvalidAccount:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR_ACCOUNT"),
							this.FinishApplication
						);
						break;
					case UuidPlugin.GoogleApiConnectionResultCode.Timeout:
					case UuidPlugin.GoogleApiConnectionResultCode.NetworkError:
					case UuidPlugin.GoogleApiConnectionResultCode.SignInFailed2:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR_NETWORK"),
							this.FinishApplication
						);
						break;
					case UuidPlugin.GoogleApiConnectionResultCode.InternalError:
					case UuidPlugin.GoogleApiConnectionResultCode.DeveloperError:
					case UuidPlugin.GoogleApiConnectionResultCode.UnknownException:
					case UuidPlugin.GoogleApiConnectionResultCode.LicenseCheckFailed:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR") + ".",
							this.FinishApplication
						);
						break;
					default:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR"),
							this.FinishApplication
						);
						break;
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceMissing:
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceVersionUpdateRequired:
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceDisabled:
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceUpdating:
					case UuidPlugin.GoogleApiConnectionResultCode.ServiceInvalid:
						// Shows no modal. It only allows a forced load to fall back to a generated
						// local UUID.
						canForceLocalUuid = true;
						break;
				}
				break;
			case UuidPlugin.ServiceType.SavedGames:
				switch (savedGameResult) {
					// 入力エラーはないはずだが、サーバがダウンしている識別できないので通信エラーと同じ対応
					case UuidPlugin.GoogleApiGamesStatusCode.SnapshotCommitFailed:
					case UuidPlugin.GoogleApiGamesStatusCode.SnapshotCreationFailed:
					case UuidPlugin.GoogleApiGamesStatusCode.SnapshotFolderUnavailable:
					case UuidPlugin.GoogleApiGamesStatusCode.DriveResourceNotReady:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR") + ".",
							this.Noop
						);
						break;
					case UuidPlugin.GoogleApiGamesStatusCode.Timeout:
					case UuidPlugin.GoogleApiGamesStatusCode.Interrupted:
					case UuidPlugin.GoogleApiGamesStatusCode.Canceled:
					case UuidPlugin.GoogleApiGamesStatusCode.JobCancelled:
					case UuidPlugin.GoogleApiGamesStatusCode.Offline:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR_NETWORK"),
							this.Noop
						);
						break;
					case UuidPlugin.GoogleApiGamesStatusCode.InternalError:
					case UuidPlugin.GoogleApiGamesStatusCode.BadAttempt:
					case UuidPlugin.GoogleApiGamesStatusCode.SnapshotConflict:
					case UuidPlugin.GoogleApiGamesStatusCode.SnapshotContentsUnavailable:
					case UuidPlugin.GoogleApiGamesStatusCode.StateStale:
					case UuidPlugin.GoogleApiGamesStatusCode.ClientReconnectRequired:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR"),
							this.Noop
						);
						break;
					case UuidPlugin.GoogleApiGamesStatusCode.DataNotFound:
						// The no-data text is shown only while loading. During a save, the same
						// code gets the generic error text.
						if (isLoadPhase) {
							SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
								Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
								Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_NO_DATA"),
								Noop
							);
						} else {
							SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
								Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
								Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR"),
								Noop
							);
						}
						break;
					case UuidPlugin.GoogleApiGamesStatusCode.Unauthorized:
					default:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR"),
							Noop
						);
						break;
				}
				break;
			case UuidPlugin.ServiceType.State:
				switch (appstateResult) {
					case UuidPlugin.GoogleApiAppstateCode.NotFound:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR"),
							this.FinishApplication
						);
						break;
					case UuidPlugin.GoogleApiAppstateCode.ServerError:
					case UuidPlugin.GoogleApiAppstateCode.WriteOutOfDate:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR") + ".",
							this.FinishApplication
						);
						break;
					case UuidPlugin.GoogleApiAppstateCode.KeyNotFound:
					default:
						SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
							Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
							Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR"),
							this.FinishApplication
						);
						break;
				}
				break;
			default:
				break;
		}
	}

	private bool CanForceLocalUuid()
	{
		return canForceLocalUuid;
	}

	/// <summary>
	/// Creates a value only when the stored raw UUID is an empty string. The value is a new Guid
	/// followed by a hyphen.
	/// </summary>
	private void ForceLocalUuid()
	{
		// キャッシュになければ適当に生成
		if (UserInfo.Instance.LoadRawUUID() == string.Empty) {
			UserInfo.Instance.SaveUUID(string.Format("{0}-", Guid.NewGuid()));
		}
	}

	/// <summary>
	/// Closing this dialog does nothing itself; TriggerLoadState notices the close through
	/// modal.IsShow.
	/// </summary>
	private void ShowNoDataDialog()
	{
		SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("TOP_BTN_GOOGLE_PLUS"), Localization.instance.Get("TOP_NO_DATA_ON_GOOGLE_PLUS"), delegate() {});
	}

	/// <summary>
	/// Counts retries in PlayerPrefs so the count survives restarts. Counts 0, 1 and 2 replay the
	/// flow and become 1, 2 and 3. A press at 3 resets the count to 0 and quits, so the fourth
	/// press ends the app. Non-retriable flows ignore the press.
	/// </summary>
	private void RetryGetUuid()
	{
		if (!isRetriable) {
			return;
		}

		int count = PlayerPrefs.GetInt("GoogleCloudFaultCount");
		if (count >= 3) {
			PlayerPrefs.SetInt("GoogleCloudFaultCount", 0);
			PlayerPrefs.Save();
			Application.Quit();
		} else {
			count++;
			PlayerPrefs.SetInt("GoogleCloudFaultCount", count);
			PlayerPrefs.Save();
			ResetSession();
			if (isLoadPhase) {
				TriggerLoadFlow(serviceType, isForce, isSilent, isRetriable);
			} else {
				TriggerSaveFlow(serviceType, savingData);
			}
		}
	}

	#endregion

	#region Callbacks

	/// <summary>
	/// The numeric errorCode is cast straight into the connection enum. Marking failure ends
	/// WaitForConnect, but not a ManipulatePlugin wait.
	/// </summary>
	public void OnGpsConnectionFailed(string message)
	{
		currentServiceType = UuidPlugin.ServiceType.Connection;

		JSONObject json = new JSONObject(message);
		connectionResult = (UuidPlugin.GoogleApiConnectionResultCode)(int)json["errorCode"].n;
		isApiConnectionFailed = true;
	}

	/// <summary>
	/// The message is ignored. Success alone sets the state that lets the flows continue.
	/// </summary>
	public void OnConnected(string message)
	{
		currentServiceType = UuidPlugin.ServiceType.Connection;

		connectionResult = UuidPlugin.GoogleApiConnectionResultCode.Success;
		isApiConnected = true;
	}

	/// <summary>
	/// Uses resultCode when it is non-zero and falls back to requestCode otherwise, casting either
	/// into the connection enum. The connection is treated as failed in both cases.
	/// </summary>
	public void OnActivityResult(string message)
	{
		currentServiceType = UuidPlugin.ServiceType.Connection;

		JSONObject json = new JSONObject(message);
		if (json["resultCode"].n != 0) {
			connectionResult = (UuidPlugin.GoogleApiConnectionResultCode)(int)json["resultCode"].n;
		} else {
			connectionResult = (UuidPlugin.GoogleApiConnectionResultCode)(int)json["requestCode"].n;
		}
		
		isApiConnectionFailed = true;
	}

	/// <summary>
	/// Every data callback follows the same pattern: it records the store, casts statusCode, takes
	/// localData unless it is JSON null, and only then marks the session ended so the waiting
	/// coroutine sees complete fields.
	/// </summary>
	public void OnStateLoaded(string message)
	{
		currentServiceType = UuidPlugin.ServiceType.State;

		JSONObject json = new JSONObject(message);
		appstateResult = (UuidPlugin.GoogleApiAppstateCode)(int)json["statusCode"].n;
		if (json["localData"].type != JSONObject.Type.NULL) {
			uuidData = json["localData"].str;
		} else {
			uuidData = null;
		}

		isCurrentSessionEnded = true; 
	}

	/// <summary>
	/// Same pattern for the State save result. The returned localData replaces uuidData.
	/// </summary>
	public void OnStateSaved(string message)
	{
		currentServiceType = UuidPlugin.ServiceType.State;

		JSONObject json = new JSONObject(message);
		appstateResult = (UuidPlugin.GoogleApiAppstateCode)(int)json["statusCode"].n;
		if (json["localData"].type != JSONObject.Type.NULL) {
			uuidData = json["localData"].str;
		} else {
			uuidData = null;
		}
		isCurrentSessionEnded = true;
	}

	/// <summary>
	/// Same pattern for a State delete result.
	/// </summary>
	public void OnStateDeleted(string message)
	{
		currentServiceType = UuidPlugin.ServiceType.State;

		JSONObject json = new JSONObject(message);
		appstateResult = (UuidPlugin.GoogleApiAppstateCode)(int)json["statusCode"].n;
		if (json["localData"].type != JSONObject.Type.NULL) {
			uuidData = json["localData"].str;
		} else {
			uuidData = null;
		}
		isCurrentSessionEnded = true;
	}

	/// <summary>
	/// For SavedGames, an empty-string localData with Success is later turned into DataNotFound by
	/// HasError. Null localData stays a non-error with no data.
	/// </summary>
	public void OnSavedGameLoaded(string message)
	{
		currentServiceType = UuidPlugin.ServiceType.SavedGames;

		JSONObject json = new JSONObject(message);
		savedGameResult = (UuidPlugin.GoogleApiGamesStatusCode)(int)json["statusCode"].n;
		if (json["localData"].type != JSONObject.Type.NULL) {
			uuidData = json["localData"].str;
		} else {
			uuidData = null;	
		}
		isCurrentSessionEnded = true;
	}

	/// <summary>
	/// Same pattern for the SavedGames save result.
	/// </summary>
	public void OnSavedGameSaved(string message)
	{
		currentServiceType = UuidPlugin.ServiceType.SavedGames;

		JSONObject json = new JSONObject(message);
		savedGameResult = (UuidPlugin.GoogleApiGamesStatusCode)(int)json["statusCode"].n;
		if (json["localData"].type != JSONObject.Type.NULL) {
			uuidData = json["localData"].str;
		} else {
			uuidData = null;
		}
		isCurrentSessionEnded = true;
	}

	/// <summary>
	/// Same pattern for a SavedGames delete result.
	/// </summary>
	public void OnSavedGameDeleted(string message)
	{
		currentServiceType = UuidPlugin.ServiceType.SavedGames;

		JSONObject json = new JSONObject(message);
		savedGameResult = (UuidPlugin.GoogleApiGamesStatusCode)(int)json["statusCode"].n;
		if (json["localData"].type != JSONObject.Type.NULL) {
			uuidData = json["localData"].str;
		} else {
			uuidData = null;
		}
		isCurrentSessionEnded = true;
	}

	/// <summary>
	/// Button action for modals that should only close.
	/// </summary>
	private void Noop()
	{
	}

	/// <summary>
	/// Quits only for retriable flows. For saves and non-retriable loads the button just closes the
	/// modal.
	/// </summary>
	private void FinishApplication()
	{
		if (!isRetriable) {
			return;
		}
		Application.Quit();
	}

	private static void Dummy()
	{
	}

	#endregion

	/// <summary>
	/// Polling point for callers; see isUuidLoaded for when it remains false.
	/// </summary>
	public bool IsUuidLoaded()
	{
		return isUuidLoaded;
	}

	/// <summary>
	/// Static, so it touches no requester state. It saves the UUID, expires the whole cache,
	/// reloads preset data, and only in that load's callback re-enables touch and opens the Home
	/// page.
	/// </summary>
	public static void ReloadCacheByUUID(string arg){
		UserInfo.Instance.SaveUUID(arg);
		SingletonAppMonoBehaviour<Common>.instance.cache.ExpireAll();
		SingletonAppMonoBehaviour<Common>.instance.LoadPresetData( (_json)=> {
				SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
				PageMessage pm = new PageMessage("name=Home&base=Common/Pages/Home");
				SingletonAppMonoBehaviour<Common>.instance.ShowPage( pm, null );
		});
	}
}
