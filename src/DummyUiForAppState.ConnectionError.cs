/// <summary>
/// Connection error handling of the test page, as UuidRequesterAndroid.ProcessConnectionError
/// does it for the connection result (here errorNo of the GameServiceGps connection).
/// </summary>
public partial class DummyUiForAppState
{
	/// <summary>
	/// Picks the dialog for a failed connection from currentServiceType and errorNo, so both must
	/// be set before the call, and neither is reset here. Each dialog's OK callback decides what
	/// follows: a retry through OnConnect, or FinishApplication.
	/// </summary>
	void ProcessConnectiionError()
	{
		// Only GameServiceGps is handled. Any other service type falls to the outer default, which
		// shows nothing.
		switch (currentServiceType) {
		case (int)UuidPlugin.ServiceType.GameServiceGps:
			// errorNo is cast straight to the enum, so a number that matches no listed member
			// reaches the inner default.
			switch ((UuidPlugin.GoogleApiConnectionResultCode)errorNo) {
			// ログイン失敗 - 再接続でリトライ
			case UuidPlugin.GoogleApiConnectionResultCode.SignInCancelled:
				// This is the only dialog that offers a retry, since its OK button calls
				// OnConnect. Every other dialog ends the application.
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
					Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
					Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR_CANCEL"),
					this.OnConnect
				);
				break;
			case UuidPlugin.GoogleApiConnectionResultCode.SignInRequired:
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
					Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
					Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR_NO_SIGN_IN"),
					FinishApplication
				);
				break;
			case UuidPlugin.GoogleApiConnectionResultCode.InvalidAccount:
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
					Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
					Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR_ACCOUNT"),
					FinishApplication
				);
				break;
			// These three codes share one network message and all end the application.
			case UuidPlugin.GoogleApiConnectionResultCode.Timeout:
			case UuidPlugin.GoogleApiConnectionResultCode.NetworkError:
			case UuidPlugin.GoogleApiConnectionResultCode.SignInFailed2:
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
					Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
					Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR_NETWORK"),
					FinishApplication
				);
				break;
			case UuidPlugin.GoogleApiConnectionResultCode.InternalError:
			case UuidPlugin.GoogleApiConnectionResultCode.DeveloperError:
			case UuidPlugin.GoogleApiConnectionResultCode.UnknownException:
			case UuidPlugin.GoogleApiConnectionResultCode.LicenseCheckFailed:
				// Shows the same generic message as the default case, with a "." appended.
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
					Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
					Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR") + ".",
					FinishApplication
				);
				break;
			// No dialog: these only allow falling back to a local UUID.
			case UuidPlugin.GoogleApiConnectionResultCode.ServiceMissing:
			case UuidPlugin.GoogleApiConnectionResultCode.ServiceVersionUpdateRequired:
			case UuidPlugin.GoogleApiConnectionResultCode.ServiceDisabled:
			case UuidPlugin.GoogleApiConnectionResultCode.ServiceUpdating:
			case UuidPlugin.GoogleApiConnectionResultCode.ServiceInvalid:
				// Only sets the flag: no modal is shown and no callback runs, so nothing continues
				// until other code reads canForceLocalUuid.
				canForceLocalUuid = true;
				break;
			// Any code not listed above gets the generic message without the trailing ".", then
			// ends the application.
			default:
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
					Localization.instance.Get("C_UUIDREQUESTER_TITLE_ANDROID_CLOUD_SERVICE_ERR"),
					Localization.instance.Get("C_UUIDREQUESTER_INFO_ANDROID_CLOUD_SERVICE_ERR"),
					FinishApplication
				);
				break;
			}
			break;
		default:
			break;
		}
	}
}
