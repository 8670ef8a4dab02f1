// Device stand-in: the Google Play services UUID plugin on a device without Play services: connecting reports ServiceMissing (so the game makes its own local UUID) and every other call reports failure.
using UnityEngine;

public class UuidPlugin
{
	public enum ServiceType
	{
		None,
		All,
		Connection,
		State,
		SavedGames,
		CDID,
		CloudSaving,
		GameServiceGps,
		GoogleGraphApi,
		GOOGLE_PLUS,
	}

	/// <summary>
	/// Connection results; Success..ServiceUpdating carry the Play services result numbers (the
	/// GameServiceGps codes DummyUiForAppState lists), the others are this stand-in's own.
	/// </summary>
	public enum GoogleApiConnectionResultCode
	{
		None = -1,
		Success = 0,
		ServiceMissing = 1,
		ServiceVersionUpdateRequired = 2,
		ServiceDisabled = 3,
		SignInRequired = 4,
		InvalidAccount = 5,
		NetworkError = 7,
		InternalError = 8,
		ServiceInvalid = 9,
		DeveloperError = 10,
		LicenseCheckFailed = 11,
		SignInCancelled = 13,
		Timeout = 14,
		SignInFailed = 17,
		ServiceUpdating = 18,
		SignInFailed2 = 10002,
		UnknownException = 99999,
	}

	public enum GoogleApiAppstateCode
	{
		None = -1,
		Success = 0,
		ServerError,
		ClientReconnectRequired,
		NotFound,
		KeyNotFound,
		ReadBufferSizeFailed,
		StateTooBigPermanentFailure,
		WriteNoDataOrBufferFailure,
		WriteOutOfDate,
		WriteSizeExceeded,
	}

	public enum GoogleApiGamesStatusCode
	{
		None = -1,
		Success = 0,
		InternalError,
		ClientReconnectRequired,
		BadAttempt,
		Canceled,
		DataNotFound,
		DriveResourceNotReady,
		Interrupted,
		JobCancelled,
		Offline,
		SnapshotCommitFailed,
		SnapshotConflict,
		SnapshotContentsUnavailable,
		SnapshotCreationFailed,
		SnapshotFolderUnavailable,
		StateStale,
		Timeout,
		Unauthorized,
	}

	public enum GoogleGraphApiError
	{
		AuthorizeRequired = 1,
		DataIsEmpty = 2,
	}

	public enum GpsNativeError
	{
		Success = 0,
	}

	static UuidPlugin instance;

	// The object whose On... methods receive the results.
	string objectName;

	public static UuidPlugin GetInstance()
	{
		if (instance == null)
		{
			instance = new UuidPlugin();
		}
		return instance;
	}

	public void Init(string _objectName)
	{
		objectName = _objectName;
	}

	/// <summary>
	/// Accepts the request (true) and answers OnGpsConnectionFailed with ServiceMissing.
	/// </summary>
	public bool Connect(ServiceType _serviceType)
	{
		Debug.Log("UuidPlugin.Connect(" + _serviceType + "): no Play services");
		ReportConnectionFailed();
		return true;
	}

	public bool Reconnect()
	{
		Debug.Log("UuidPlugin.Reconnect: no Play services");
		ReportConnectionFailed();
		return true;
	}

	public void GetUuidFromAppState(int _maxRetry, bool _option)
	{
		Report("OnStateLoaded", (int)GoogleApiAppstateCode.ServerError);
	}

	public void SetUuidToAppState(string _uuid, int _maxRetry, bool _option)
	{
		Report("OnStateSaved", (int)GoogleApiAppstateCode.ServerError);
	}

	public void DeleteUuidFromAppState(int _maxRetry)
	{
		Report("OnStateDeleted", (int)GoogleApiAppstateCode.ServerError);
	}

	public void GetUuidFromSavedGame(int _maxRetry, bool _option)
	{
		Report("OnSavedGameLoaded", (int)GoogleApiGamesStatusCode.InternalError);
	}

	public void SetUuidToSavedGame(string _uuid, int _maxRetry, bool _option)
	{
		Report("OnSavedGameSaved", (int)GoogleApiGamesStatusCode.InternalError);
	}

	public void DeleteUuidFromSavedGame(int _maxRetry)
	{
		Report("OnSavedGameDeleted", (int)GoogleApiGamesStatusCode.InternalError);
	}

	void ReportConnectionFailed()
	{
		NativeMessageQueue.Send(objectName, "OnGpsConnectionFailed", "{\"errorCode\":" + (int)GoogleApiConnectionResultCode.ServiceMissing + "}");
	}

	void Report(string _callback, int _statusCode)
	{
		Debug.Log("UuidPlugin: " + _callback + " fails: no Play services");
		NativeMessageQueue.Send(objectName, _callback, "{\"statusCode\":" + _statusCode + ",\"localData\":null}");
	}
}
