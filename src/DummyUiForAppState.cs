/*
 * Drives a test page that connects a UUID plugin and then loads, saves or deletes a UUID string in
 * two stores, saved game and app state. Each button handler disables touch and starts a coroutine,
 * and that coroutine re-enables touch when it finishes. Every store coroutine resets the shared
 * session fields and sends one plugin request. It then polls every 0.1 seconds until a result
 * callback in the parsing region marks the session ended, checks errors, recovery and retry, and
 * shows a modal. The callbacks write currentServiceType, errorNo and uuidData, so HasError,
 * IsRecoverableSession and IsRetryableError always judge the last response received.
 */
using System.Collections;
using UnityEngine;

public partial class DummyUiForAppState : PageBase
{
	/// <summary>
	/// Supplies the UUID for both save handlers, and the load coroutines write their result back
	/// into it.
	/// </summary>
	public UIInput uuidInput;

	public UIImageButton connectButton;
	public UIImageButton disconnectButton;
	public UIImageButton appStateLoadButton;
	public UIImageButton appStateSaveButton;
	public UIImageButton appStateDeleteButton;
	public UIImageButton savedGameLoadButton;
	public UIImageButton savedGameSaveButton;
	public UIImageButton savedGameDeleteButton;

	bool isUuidLoaded;

	/// <summary>
	/// Session state shared by every operation: the callback methods below write it and the polling
	/// coroutines read it, so two operations running at once would overwrite each other's values.
	/// </summary>
	bool isCurrentSessionEnded;
	bool isApiConnected;
	bool isApiConnectionFailed;
	bool canForceLocalUuid;
	UuidPlugin plugin;
	int errorNo;
	string uuidData;
	/// <summary>
	/// Selects which error table the classifiers use; each callback overwrites it with the service
	/// its response came from.
	/// </summary>
	int currentServiceType;
	
	/// <summary>
	/// Bounds each retry loop to 5 requests and is also passed to every plugin request.
	/// </summary>
	int MAX_RETRY_COUNT = 5;

	/// <summary>
	/// Runs the page's prepare step itself, so connecting begins as soon as the object starts.
	/// </summary>
	void Start()
	{
		StartCoroutine(OnPrepare());
	}

	public override IEnumerator OnPrepare()
	{
		// Touch stays disabled from here until OnConnectEnumerator finishes, on success or
		// failure.
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();

		connectButton.gameObject.SetActive(false);
		disconnectButton.gameObject.SetActive(false);

		StartCoroutine(OnConnectEnumerator());

		yield break;
	}
	
	public override IEnumerator OnLoad()
	{
		yield break;
	}

	/// <summary>
	/// Every button handler follows this pattern: take the touch lock, then start the matching
	/// coroutine, which releases it at its end.
	/// </summary>
	public void OnConnect()
	{
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();

		StartCoroutine(OnConnectEnumerator());
	}

	public void OnDisconnect()
	{
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();

		StartCoroutine(OnDisconnectEnumerator());
	}

	public void OnSavedGameLoad()
	{
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();

		StartCoroutine(OnSavedGameLoadEnumerator());
	}

	/// <summary>
	/// Reads the input field at click time, so later edits do not affect the running save.
	/// </summary>
	public void OnSavedGameSave()
	{
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();

		StartCoroutine(OnSavedGameSaveEnumerator(uuidInput.text));
	}

	public void OnSavedGameDelete()
	{
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();

		StartCoroutine(OnSavedGameDeleteEnumerator());
	}

	public void OnAppStateLoad()
	{
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();

		StartCoroutine(OnAppStateLoadEnumerator());
	}

	public void OnAppStateSave()
	{
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();

		StartCoroutine(OnAppStateSaveEnumerator(uuidInput.text));
	}

	public void OnAppStateDelete()
	{
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();

		StartCoroutine(OnAppStateDeleteEnumerator());
	}

	public IEnumerator OnConnectEnumerator()
	{
		this.plugin = UuidPlugin.GetInstance();
		// Connection errors are classified with the GameServiceGps table until a later callback
		// changes the type.
		currentServiceType = (int)UuidPlugin.ServiceType.GameServiceGps;
		this.isApiConnected = false;
		this.isApiConnectionFailed = false;

		// Passes this object's name to the plugin before connecting.
		this.plugin.Init(this.name);

		// A false return from Connect marks failure at once, so the wait loop below ends on its
		// first check.
		var succeeded = this.plugin.Connect (UuidPlugin.ServiceType.All);
		if (!succeeded) {
			this.isApiConnectionFailed = true;
		}

		// No time limit: the loop ends only when OnConnected, OnGpsConnectionFailed or
		// OnActivityResult sets one of the two flags.
		while (!(IsApiConnected() || IsApiConnectionFailed())) {
			yield return new WaitForSeconds(0.1f);
		}

		if(IsApiConnectionFailed()) {
			ProcessConnectiionError();

			// isUuidLoaded is set only on this failure path, when CanForceLocalUuid reports true.
			if(CanForceLocalUuid()) {
				isUuidLoaded = true;
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "can force local uuid.", null);
			} else {
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "can NOT force local uuid.", null);
			}
			
			SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
			
			yield break;
		}
		
		SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "connected successfully.", null);

		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();		
	}

	/// <summary>
	/// Only releases the touch lock that OnDisconnect took.
	/// </summary>
	public IEnumerator OnDisconnectEnumerator()
	{
		// 何もしない
		
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();

		yield break;
	}

	/// <summary>
	/// All six store coroutines share this retry pattern. A pass with no error ends the loop. On an
	/// error, a recoverable one triggers RecoverSession, and either a failed recovery or a
	/// non-retryable code ends the loop; otherwise the next pass starts. With MAX_RETRY_COUNT 5 and
	/// a retryable code every time, five requests are sent and the last error is reported.
	/// </summary>
	public IEnumerator OnSavedGameLoadEnumerator()
	{
		string uuid = null;

		for(int i = 0; i < MAX_RETRY_COUNT; ++i) {
			// Clearing errorNo and uuidData on every pass means the checks after the loop see only
			// the final attempt.
			ResetSession();
		
			plugin.GetUuidFromSavedGame(MAX_RETRY_COUNT, true);
		
			// The same unbounded 0.1 second poll as the connect wait; a result callback sets the
			// flag.
			while(!IsCurrentSessionEnded()) {
				yield return new WaitForSeconds(0.1f);
			}
			
			if(HasError()) {
				if(IsRecoverableSession()) {
					bool succeeded = RecoverSession();
					if(! succeeded) {
						break;
					}
				}
				
				if(! IsRetryableError()) {
					break;
				}
			} else {
				break;
			}
		}
		
		// HasError runs first because, for GoogleGraphApi, it turns an empty response into a
		// DataIsEmpty error and nulls uuidData before HasData is checked.
		if(HasError()) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "there is some error at loading from saved game: " + ErrorNo(), null);
		} else if(HasData()) {
			uuid = GetData();
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "successfully loaded uuid from saved game.\n" + uuid, null);
			uuidInput.text = uuid;
		} else {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "no data at saved game.", null);
		}
		
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
	}

	public IEnumerator OnSavedGameSaveEnumerator(string uuid)
	{
		for(int i = 0; i < MAX_RETRY_COUNT; ++i) {
			ResetSession();

			plugin.SetUuidToSavedGame(uuid, MAX_RETRY_COUNT, true);
			
			while(!IsCurrentSessionEnded()) {
				yield return new WaitForSeconds(0.1f);
			}
			
			if(HasError()) {
				if(IsRecoverableSession()) {
					bool succeeded = RecoverSession();
					if(! succeeded) {
						break;
					}
				}
				
				if(! IsRetryableError()) {
					break;
				}
			} else {
				break;
			}
		}
		
		if(HasError()) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "there is some error at saving to saved game: " + ErrorNo(), null);
		} else if(HasData()) {
			// The parameter is overwritten with the response data, so the modal shows what the
			// callback returned rather than what was sent.
			uuid = GetData();
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "successfully saved uuid to saved game.\n" + uuid, null);
		} else {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "no data at saved game.", null);
		}
		
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
	}

	public IEnumerator OnSavedGameDeleteEnumerator()
	{
		for(int i = 0; i < MAX_RETRY_COUNT; ++i) {
			ResetSession();
			
			plugin.DeleteUuidFromSavedGame(MAX_RETRY_COUNT);
			
			while(!IsCurrentSessionEnded()) {
				yield return new WaitForSeconds(0.1f);
			}
			
			if(HasError()) {
				if(IsRecoverableSession()) {
					bool succeeded = RecoverSession();
					if(! succeeded) {
						break;
					}
				}
				
				if(! IsRetryableError()) {
					break;
				}
			} else {
				break;
			}
		}
		
		if(HasError()) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "there is some error at deleting from saved game: " + ErrorNo(), null);
		} else if(HasData()) {
			string uuid = GetData();
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "successfully deleted uuid from saved game.\n" + uuid, null);
		} else {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "no data at saved game.", null);
		}
		
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
	}

	public IEnumerator OnAppStateLoadEnumerator()
	{
		for(int i = 0; i < MAX_RETRY_COUNT; ++i) {
			ResetSession();
			
			plugin.GetUuidFromAppState(MAX_RETRY_COUNT, true);
			
			while(!IsCurrentSessionEnded()) {
				yield return new WaitForSeconds(0.1f);
			}
			
			if(HasError()) {
				if(IsRecoverableSession()) {
					bool succeeded = RecoverSession();
					if(! succeeded) {
						break;
					}
				}
				
				if(! IsRetryableError()) {
					break;
				}
			} else {
				break;
			}
		}
		
		if(HasError()) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "there is some error at loading from app state: " + ErrorNo(), null);
		} else if(HasData()) {
			string uuid = GetData();
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "successfully loaded uuid from app state.\n" + uuid, null);
			// Load results overwrite the input field, so a following save sends the loaded value.
			uuidInput.text = uuid;
		} else {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "no data at app state.", null);
		}
		
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
	}

	public IEnumerator OnAppStateSaveEnumerator(string uuid)
	{
		for(int i = 0; i < MAX_RETRY_COUNT; ++i) {
			ResetSession();
			
			plugin.SetUuidToAppState(uuid, MAX_RETRY_COUNT, true);
			
			while(!IsCurrentSessionEnded()) {
				yield return new WaitForSeconds(0.1f);
			}
			
			if(HasError()) {
				if(IsRecoverableSession()) {
					bool succeeded = RecoverSession();
					if(! succeeded) {
						break;
					}
				}
				
				if(! IsRetryableError()) {
					break;
				}
			} else {
				break;
			}
		}
		
		if(HasError()) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "there is some error at saving to app state: " + ErrorNo(), null);
		} else if(HasData()) {
			uuid = GetData();
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "successfully saved uuid to app state.\n" + uuid, null);
		} else {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "no data at app state.", null);
		}
		
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
	}

	public IEnumerator OnAppStateDeleteEnumerator()
	{
		for(int i = 0; i < MAX_RETRY_COUNT; ++i) {
			ResetSession();
			
			plugin.DeleteUuidFromAppState(MAX_RETRY_COUNT);
			
			while(!IsCurrentSessionEnded()) {
				yield return new WaitForSeconds(0.1f);
			}
			
			if(HasError()) {
				if(IsRecoverableSession()) {
					bool succeeded = RecoverSession();
					if(! succeeded) {
						break;
					}
				}
			
				if(! IsRetryableError()) {
					break;
				}
			} else {
				break;
			}
		}
		
		if(HasError()) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "there is some error at deleting from app state: " + ErrorNo(), null);
		} else if(HasData()) {
			string uuid = GetData();
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "successfully deleted uuid from app state.\n" + uuid, null);
		} else {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal("message", "no data at app state.", null);
		}
		
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
	}

	bool IsApiConnected()
	{
		return this.isApiConnected;
	}

	bool IsApiConnectionFailed()
	{
		return this.isApiConnectionFailed;
	}

	bool IsCurrentSessionEnded()
	{
		return this.isCurrentSessionEnded;
	}
	
	/// <summary>
	/// Leaves currentServiceType unchanged, so it keeps the previous callback's value until the
	/// next response arrives.
	/// </summary>
	void ResetSession()
	{
		this.isCurrentSessionEnded = false;
		this.uuidData = null;
		this.errorNo = 0;
	}

	/// <summary>
	/// Has a side effect for GoogleGraphApi: an empty-string uuidData with errorNo 0 becomes the
	/// DataIsEmpty error and uuidData becomes null. Any service type not listed reports no error.
	/// </summary>
	bool HasError()
	{
		switch (this.currentServiceType) {
		case (int)UuidPlugin.ServiceType.GameServiceGps:
			return (this.errorNo != 0);
		case (int)UuidPlugin.ServiceType.GoogleGraphApi:
			if (uuidData == string.Empty && this.errorNo == 0) {
				this.errorNo = (int)UuidPlugin.GoogleGraphApiError.DataIsEmpty;
				this.uuidData = null;
			}
			return (this.errorNo != 0);
		case (int)UuidPlugin.ServiceType.CloudSaving:
			return (this.errorNo != 0);
		}

		return false;
	}

	int ErrorNo()
	{
		return this.errorNo;
	}

	/// <summary>
	/// Null and the empty string both count as no data.
	/// </summary>
	bool HasData()
	{
		return uuidData != null && uuidData != string.Empty;
	}

	/// <summary>
	/// Only an AuthorizeRequired code under GoogleGraphApi or CloudSaving is recoverable;
	/// GameServiceGps responses never are.
	/// </summary>
	bool IsRecoverableSession()
	{
		switch(this.currentServiceType) {
		case (int)UuidPlugin.ServiceType.GoogleGraphApi:
			switch(this.errorNo) {
			case (int)UuidPlugin.GoogleGraphApiError.AuthorizeRequired:
				return true;
			}
			break;
		case (int)UuidPlugin.ServiceType.CloudSaving:
			switch(this.errorNo) {
			case (int)UuidPlugin.GoogleGraphApiError.AuthorizeRequired:
				return true;
			}
			break;
		}

		return false;
	}

	/// <summary>
	/// Reconnects for exactly the cases IsRecoverableSession accepts and returns false if Reconnect
	/// fails; every other combination returns true without doing anything.
	/// </summary>
	bool RecoverSession()
	{
		switch(this.currentServiceType) {
		case (int)UuidPlugin.ServiceType.GoogleGraphApi:
			switch(this.errorNo) {
			case (int)UuidPlugin.GoogleGraphApiError.AuthorizeRequired:
				var succeeded = this.plugin.Reconnect();
				if(! succeeded) {
					return false;
				}
				break;
			}
			break;
		case (int)UuidPlugin.ServiceType.CloudSaving:
			switch(this.errorNo) {
			case (int)UuidPlugin.GoogleGraphApiError.AuthorizeRequired:
				var succeeded = this.plugin.Reconnect();
				if(! succeeded) {
					return false;
				}
				break;
			}
			break;
		}
		
		return true;
	}

	/// <summary>
	/// Returns false for the listed codes of the current service and true for every other code or
	/// service type, so an unlisted code is retried. For example, GameServiceGps code 4 stops the
	/// loop, while code 6 causes another attempt.
	/// </summary>
	bool IsRetryableError()
	{
		switch (this.currentServiceType) {
		case (int)UuidPlugin.ServiceType.GameServiceGps:
			switch(this.errorNo) {
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 9:
			case 10:
			case 11:
			case 13:
			case 16:
				return false;
			}
			break;
		case (int)UuidPlugin.ServiceType.GoogleGraphApi:
			switch(this.errorNo) {
			case 1:
			case 7:
			case 8:
			case 9:
			case 3000:
			case 3001:
			case 3002:
			case 3003:
			case 4000:
			case 4006:
			case 6000:
			case 6001:
			case 6002:
			case 6003:
			case 6004:
			case 6500:
			case 6501:
			case 6502:
			case 6503:
			case 6504:
			case 6505:
			case 6506:
			case 6507:
			case 7002:
			case 7003:
			case 7004:
			case 7005:
			case 7007:
			case 8000:
			case 8001:
			case 8002:
			case 8003:
				return false;
			}
			break;
		case (int)UuidPlugin.ServiceType.CloudSaving:
			switch(this.errorNo) {
			case 7:
			case 2000:
			case 2001:
			case 2002:
			case 2003:
				return false;
			}
			break;
		}

		return true;
	}

	bool CanForceLocalUuid()
	{
		return this.canForceLocalUuid;
	}

	string GetData()
	{
		return this.uuidData;
	}
#region 文字列パース
	/// <summary>
	/// Stores the JSON errorCode and sets the flag that ends the connect wait.
	/// </summary>
	public void OnGpsConnectionFailed(string message)
	{
		JSONObject result = new JSONObject(message);

		this.currentServiceType = (int)UuidPlugin.ServiceType.GameServiceGps;

		this.errorNo = (int) result["errorCode"].n;

		this.isApiConnectionFailed = true;
	}

	public void OnConnected(string message)
	{
		this.currentServiceType = (int)UuidPlugin.ServiceType.GameServiceGps;

		this.errorNo = (int)UuidPlugin.GpsNativeError.Success;

		this.isApiConnected = true;
	}

	/// <summary>
	/// Also treated as a connection failure, with the JSON requestCode stored as the error number.
	/// </summary>
	public void OnActivityResult(string message)
	{
		JSONObject result = new JSONObject(message);

		this.currentServiceType = (int)UuidPlugin.ServiceType.GameServiceGps;

		this.errorNo = (int) result["requestCode"].n;

		this.isApiConnectionFailed = true;
	}

	/// <summary>
	/// Every result callback has this shape: set the service type, read statusCode as errorNo, take
	/// localData's string unless it is JSON null, and set isCurrentSessionEnded after the other
	/// fields. The three state callbacks select CloudSaving and the three saved-game callbacks
	/// select GoogleGraphApi.
	/// </summary>
	public void OnStateLoaded(string message)
	{
		JSONObject result = new JSONObject(message);
		
		this.currentServiceType = (int)UuidPlugin.ServiceType.CloudSaving;
		
		this.errorNo = (int) result["statusCode"].n;
		
		if(result["localData"].type != JSONObject.Type.NULL) {
			this.uuidData = result["localData"].str;
		} else {
			this.uuidData = null;
		}

		this.isCurrentSessionEnded = true;
	}

	public void OnStateSaved(string message)
	{
		JSONObject result = new JSONObject(message);
		
		this.currentServiceType = (int)UuidPlugin.ServiceType.CloudSaving;
		
		this.errorNo = (int) result["statusCode"].n;
		
		if(result["localData"].type != JSONObject.Type.NULL) {
			this.uuidData = result["localData"].str;
		} else {
			this.uuidData = null;
		}

		this.isCurrentSessionEnded = true;
	}

	public void OnStateDeleted(string message)
	{
		JSONObject result = new JSONObject(message);
		
		this.currentServiceType = (int)UuidPlugin.ServiceType.CloudSaving;
		
		this.errorNo = (int) result["statusCode"].n;
		
		if(result["localData"].type != JSONObject.Type.NULL) {
			this.uuidData = result["localData"].str;
		} else {
			this.uuidData = null;
		}
		
		this.isCurrentSessionEnded = true;
	}

	/// <summary>
	/// Saved-game results select the GoogleGraphApi tables, which include the empty-data rule in
	/// HasError.
	/// </summary>
	public void OnSavedGameLoaded(string message)
	{
		JSONObject result = new JSONObject(message);
		
		this.currentServiceType = (int)UuidPlugin.ServiceType.GoogleGraphApi;
		
		this.errorNo = (int) result["statusCode"].n;
		
		if(result["localData"].type != JSONObject.Type.NULL) {
			this.uuidData = result["localData"].str;
		} else {
			this.uuidData = null;
		}
		
		this.isCurrentSessionEnded = true;
	}

	public void OnSavedGameSaved(string message)
	{
		JSONObject result = new JSONObject(message);
		
		this.currentServiceType = (int)UuidPlugin.ServiceType.GoogleGraphApi;
		
		this.errorNo = (int) result["statusCode"].n;
		
		if(result["localData"].type != JSONObject.Type.NULL) {
			this.uuidData = result["localData"].str;
		} else {
			this.uuidData = null;
		}
		
		this.isCurrentSessionEnded = true;
	}

	public void OnSavedGameDeleted(string message)
	{
		JSONObject result = new JSONObject(message);
		
		this.currentServiceType = (int)UuidPlugin.ServiceType.GoogleGraphApi;
		
		this.errorNo = (int) result["statusCode"].n;
		
		if(result["localData"].type != JSONObject.Type.NULL) {
			this.uuidData = result["localData"].str;
		} else {
			this.uuidData = null;
		}
		
		this.isCurrentSessionEnded = true;
	}
	#endregion
	
	static void FinishApplication()
	{
		Application.Quit();
	}
}
