/*
 * Keeps the player's per-device identity and settings in PlayerPrefs and mirrors them in one
 * lazily created instance. The constructor reads every setting once, writes a default for each
 * missing key, and saves only if it wrote any. Each setter afterwards writes its key, updates the
 * cached field and saves at once. Boolean settings are stored as the strings "1" and "0", volumes
 * and the guts-up value as floats, and rotation as an orientation name. The UUID is stored with a
 * keyed digest that LoadUUID checks before accepting it, and its derived forms are cached until
 * SaveUUID clears them.
 */
using System;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

/// <summary>
/// The constructor is private, so the settings are loaded from PlayerPrefs only when Instance is
/// first read.
/// </summary>
public class UserInfo
{
	// バックアップ用UUID鍵

	private const string CRYPT_KEY = "CRYPT_KEY_PLACEHOLDER" ; 
	/// <summary>
	/// Set only by LoadUUID when the stored digest matches, or by SaveUUID; it stays null until one
	/// of them succeeds.
	/// </summary>
	private string _UUID ;
	/// <summary>
	/// _encryptedUUID and _hashedUUID are lazily derived from _UUID; SaveUUID resets both to null
	/// so they are rebuilt from the new value.
	/// </summary>
	private string _encryptedUUID ;
	private string _hashedUUID ;
	/// <summary>
	/// Holds the encrypted token, while PlayerPrefs keeps the raw one.
	/// </summary>
	private string _deviceToken ;
	private string _deviceInfo;

	/// <summary>
	/// Becomes true in memory only through Activate or when the constructor reads a stored "1".
	/// </summary>
	private bool _playFlag;
	private float _bgmVolume;
	private float _soundVolume;
	private bool _notificationFlag;
	private bool _questUnitHelpFlag;
	private bool _questUserHelpFlag;
	private bool _storyHelpFlag;
	private bool _autoDashQuestFlag;
	private bool _autoDashBattleFlag;
	/// <summary>
	/// True means auto rotation; false means the screen is locked to the landscape side named in
	/// PlayerPrefs.
	/// </summary>
	private bool _displayRotateFlag;
	private bool _questEffectCutFlag;
	private bool _continuityGutsUp;
	private float _continuityGutsUpValue;
	private bool _tapEffectFlag;
	private bool _messageFastFlag;
	private bool _battleAnimationSkipFlag;
	private bool _fpsDownFlag;
	private bool _scrollJumpEnableFlag;
	private bool _apNotificationFlag;
	private bool _battleNotificationFlag;
	private bool _continuityHelpCallFlag;

	private static UserInfo _instance;
	
	private UserInfo ()
	{
		_deviceInfo = SystemInfo.deviceModel + ":::" + SystemInfo.operatingSystem;

		// Set whenever a default is written, so PlayerPrefs.Save runs on a first launch or when
		// new keys appear, not on every start.
		bool flag = false;

		_nickName = PlayerPrefs.GetString ("playerNameKey");

		if (!PlayerPrefs.HasKey ("playFlag")) {
			PlayerPrefs.SetString ("playFlag", "0");
			flag = true;
		}
		// Any stored value other than exactly "1" reads as false.
		_playFlag = PlayerPrefs.GetString ("playFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("bgmVolume")) {
			PlayerPrefs.SetFloat ("bgmVolume", 0.3f);
			flag = true;
		}
		_bgmVolume = PlayerPrefs.GetFloat ("bgmVolume");

		if (!PlayerPrefs.HasKey ("soundVolume")) {
			PlayerPrefs.SetFloat ("soundVolume", 0.3f);
			flag = true;
		}
		_soundVolume = PlayerPrefs.GetFloat ("soundVolume");

		if (!PlayerPrefs.HasKey ("notificationFlag")) {
			PlayerPrefs.SetString ("notificationFlag", "1");
			flag = true;
		}
		_notificationFlag = PlayerPrefs.GetString ("notificationFlag") == "1" ? true : false;

		// When a per-type key is absent, the questHelpFlag value, if present, seeds it so that
		// choice carries over to both quest help flags; with neither key present the default is
		// "1".
		if (!PlayerPrefs.HasKey ("questUnitHelpFlag")) {
			if (PlayerPrefs.HasKey ("questHelpFlag")) {
				PlayerPrefs.SetString ("questUnitHelpFlag", PlayerPrefs.GetString ("questHelpFlag"));
			} else {
				PlayerPrefs.SetString ("questUnitHelpFlag", "1");
			}
			flag = true;
		}
		_questUnitHelpFlag = PlayerPrefs.GetString ("questUnitHelpFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("questUserHelpFlag")) {
			if (PlayerPrefs.HasKey ("questHelpFlag")) {
				PlayerPrefs.SetString ("questUserHelpFlag", PlayerPrefs.GetString ("questHelpFlag"));
			} else {
				PlayerPrefs.SetString ("questUserHelpFlag", "1");
			}
			flag = true;

		}
		_questUserHelpFlag = PlayerPrefs.GetString ("questUserHelpFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("storyHelpFlag")) {
			PlayerPrefs.SetString ("storyHelpFlag", "1");
			flag = true;
		}
		_storyHelpFlag = PlayerPrefs.GetString ("storyHelpFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("autoDashQuestFlag")) {
			PlayerPrefs.SetString ("autoDashQuestFlag", "0");
			flag = true;
		}
		_autoDashQuestFlag = PlayerPrefs.GetString ("autoDashQuestFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("autoDashBattleFlag")) {
			PlayerPrefs.SetString ("autoDashBattleFlag", "0");
			flag = true;
		}
		_autoDashBattleFlag = PlayerPrefs.GetString ("autoDashBattleFlag") == "1" ? true : false;

		// A missing key also applies AutoRotation at once; the branch below reapplies the stored
		// orientation on every start.
		if (!PlayerPrefs.HasKey ("displayRotateFlag")) {
			PlayerPrefs.SetString ("displayRotateFlag", "AutoRotation");
			Screen.orientation = ScreenOrientation.AutoRotation;
			flag = true;
		}
		// Only the exact names LandscapeLeft and LandscapeRight lock the screen; any other stored
		// string, including AutoRotation, enables rotation.
		string flagString = PlayerPrefs.GetString ("displayRotateFlag");
		if (flagString == "LandscapeLeft") {
			_displayRotateFlag = false;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		} else if (flagString == "LandscapeRight") {
			_displayRotateFlag = false;
			Screen.orientation = ScreenOrientation.LandscapeRight;
		} else {
			_displayRotateFlag = true;
			Screen.orientation = ScreenOrientation.AutoRotation;
		}

		if (!PlayerPrefs.HasKey ("questEffectCutFlag")) {
			PlayerPrefs.SetString ("questEffectCutFlag", "0");
			flag = true;
		}
		_questEffectCutFlag = PlayerPrefs.GetString ("questEffectCutFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("continuityGutsUp")) {
			PlayerPrefs.SetString ("continuityGutsUp", "0");
			flag = true;
		}
		_continuityGutsUp = PlayerPrefs.GetString ("continuityGutsUp") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("continuityGutsUpValue")) {
			PlayerPrefs.SetFloat ("continuityGutsUpValue", 1.0f);
			flag = true;
		}
		_continuityGutsUpValue = PlayerPrefs.GetFloat ("continuityGutsUpValue");

		if (!PlayerPrefs.HasKey ("tapEffectFlag")) {
			PlayerPrefs.SetString ("tapEffectFlag", "1");
			flag = true;
		}
		_tapEffectFlag = PlayerPrefs.GetString ("tapEffectFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("messageFastFlag")) {
			PlayerPrefs.SetString ("messageFastFlag", "0");
			flag = true;
		}
		_messageFastFlag = PlayerPrefs.GetString ("messageFastFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("battleAnimationSkipFlag")) {
			PlayerPrefs.SetString ("battleAnimationSkipFlag", "0");
			flag = true;
		}
		_battleAnimationSkipFlag = PlayerPrefs.GetString ("battleAnimationSkipFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("fpsDownFlag")) {
			PlayerPrefs.SetString ("fpsDownFlag", "0");
			flag = true;
		}
		_fpsDownFlag = PlayerPrefs.GetString ("fpsDownFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("scrollJumpEnableFlag")) {
			PlayerPrefs.SetString ("scrollJumpEnableFlag", "1");
			flag = true;
		}
		_scrollJumpEnableFlag = PlayerPrefs.GetString ("scrollJumpEnableFlag") == "1" ? true : false;
		
		if (!PlayerPrefs.HasKey ("apNotificationFlag")) {
			PlayerPrefs.SetString ("apNotificationFlag", "1");
			flag = true;
		}
		_apNotificationFlag = PlayerPrefs.GetString ("apNotificationFlag") == "1" ? true : false;
		
		if (!PlayerPrefs.HasKey ("battleNotificationFlag")) {
			PlayerPrefs.SetString ("battleNotificationFlag", "0");
			flag = true;
		}
		_battleNotificationFlag = PlayerPrefs.GetString ("battleNotificationFlag") == "1" ? true : false;

		if (!PlayerPrefs.HasKey ("continuityHelpCallFlag")) {
			PlayerPrefs.SetString ("continuityHelpCallFlag", "0");
			flag = true;
		}
		_continuityHelpCallFlag = PlayerPrefs.GetString ("continuityHelpCallFlag") == "1" ? true : false;

		if (flag) {
			PlayerPrefs.Save ();
		} 
	}
	
	private static object _lock = new object ();

	public static UserInfo Instance {
		get {
			lock (_lock) {
				// The lock makes the first creation happen once even if several threads read
				// Instance; every later read still takes the lock.
				return _instance ?? (_instance = new UserInfo ());
			}
		}
	}
	
	public string LoadRawUUID ()
	{
		// Returns the stored UUID without checking its digest, unlike LoadUUID.
		return PlayerPrefs.GetString ("UUID");
	}

	public void LoadUUID ()
	{
		// Accepts the stored UUID only if UUID_H equals the digest of CRYPT_KEY plus that UUID; on
		// a mismatch _UUID keeps its previous value, so a UUID edited without its digest is
		// ignored.
		string uuid = PlayerPrefs.GetString ("UUID");
		string recHash = PlayerPrefs.GetString ("UUID_H");
		string hash = CryptManager.SHA1 (CRYPT_KEY + uuid);

		if (recHash == hash) {
			_UUID = uuid;
		}
	}

	public bool HasUUIDBackup ()
	{
		return PlayerPrefs.HasKey ("UUID_BK");
	}

	public void BackupUUID ()
	{
		// Copies UUID and UUID_H unchanged to UUID_BK and UUID_H_BK; HasUUIDBackup checks only the
		// UUID_BK key.
		PlayerPrefs.SetString ("UUID_BK", PlayerPrefs.GetString ("UUID"));
		PlayerPrefs.SetString ("UUID_H_BK", PlayerPrefs.GetString ("UUID_H"));
		PlayerPrefs.Save ();
	}
	
	public void SaveUUID (string _uuid)
	{
		// A null argument removes only the UUID key and does not call Save; a non-null one stores
		// the UUID together with its digest and saves.
		if (_uuid == null) {
			// 設定破棄
			PlayerPrefs.DeleteKey ("UUID");
		} else {
			string hash = CryptManager.SHA1 (CRYPT_KEY + _uuid);
			PlayerPrefs.SetString ("UUID", _uuid);
			PlayerPrefs.SetString ("UUID_H", hash);
			PlayerPrefs.Save ();
		}
		// Both branches update the in-memory UUID, clear the derived caches and set
		// JSONRequester.instance.RequestIv to null.
		_UUID = _uuid ;
		_encryptedUUID = null ;
		_hashedUUID = null ;
		JSONRequester.instance.RequestIv = null;
	}

	/* UUIDが設定されていないかを確認する */
	public bool IsUUIDBlank ()
	{
		// Treats null and the empty string alike, so a UUID rejected by LoadUUID also counts as
		// blank.
		return (_UUID == null || _UUID == string.Empty) ;	
	}
	
	/*  非感染用のUUID */
	public string UUID {
		get {
			return _UUID ;
		}
	}
	
	/*  感染したUUID */
	public string EncryptedUUID {
		get {
			if (_encryptedUUID == null || _encryptedUUID == string.Empty) {
				// Computed with Setting.DesKey on first use and cached until SaveUUID clears it.
				_encryptedUUID = CryptManager.Encrypt (Setting.DesKey, _UUID);
			}
			return _encryptedUUID ;
		}
	}

	public string HashedUUID {
		get {
			if (_hashedUUID == null || _hashedUUID == string.Empty) {
				// Digest of Setting.RandomHash prefixed to the UUID, cached in the same way as
				// EncryptedUUID.
				_hashedUUID = CryptManager.SHA1(Setting.RandomHash + _UUID);
			}
			return _hashedUUID;
		}
	}

	private string _nickName;

	public string NickName {
		get {
			return _nickName;
		}
		set {
			_nickName = value;
			PlayerPrefs.SetString ("playerNameKey", _nickName);
			PlayerPrefs.Save ();
		}
	}


	/*  感染したDeviceToken */
	public string DeviceToken {
		get {
			// A stored value equal to the literal "null" is treated like a missing key; the empty
			// result in that case is not cached, so PlayerPrefs is read again on the next call.
			if (_deviceToken != null) {
				return _deviceToken ;
			} else if (PlayerPrefs.GetString ("DeviceToken", "null") != "null") {
				return _deviceToken = CryptManager.Encrypt(Setting.DeviceTokenDesKey, PlayerPrefs.GetString("DeviceToken"));
			} else {
				return string.Empty ;
			}
		}
		set {
			// The raw value goes to PlayerPrefs and only its encrypted form is kept in memory,
			// matching what the getter builds.
			_deviceToken = CryptManager.Encrypt(Setting.DeviceTokenDesKey, value);
			PlayerPrefs.SetString("DeviceToken", value);
			PlayerPrefs.Save ();
		}
	}

	public string DeviceInfo {
		get {
			return _deviceInfo;
		}
	}

	public int VersionNumber {
		get {
			// Parses Setting.VersionNumber on every call; a non-numeric string throws
			// FormatException.
			return int.Parse (Setting.VersionNumber);
		}
	}

	public string DeviceType {
		get {
			return Setting.DeviceType;
		}
	}

	public bool IsPlaying {
		get {
			return _playFlag;
		}
	}

	public float BGMVolume {
		get {
			return _bgmVolume;
		}
		set {
			// Values below 0.01, including negatives, are stored as exactly 0 so BGMEnable reports
			// false; for example 0.005 becomes 0.
			if (value < 0.01f) {
				// 一定値以下は0にする
				value = 0.0f;
			}
			PlayerPrefs.SetFloat ("bgmVolume", value);
			_bgmVolume = value;
			PlayerPrefs.Save ();

			// Applies the new volume to the BGM currently playing, then, when the volume is above
			// 0 and a recent BGM name is known, calls PlayBGM with that name.
			if (SingletonAppMonoBehaviour<Common>.instance.audioManager.currentBgm != null) {
				SingletonAppMonoBehaviour<Common>.instance.audioManager.currentBgm.volume = value;
			}

			if (value > 0.0f && SingletonAppMonoBehaviour<Common>.instance.audioManager.recentBgmName != null) {
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlayBGM(SingletonAppMonoBehaviour<Common>.instance.audioManager.recentBgmName, true, 1, 0, 1);
			}
		}
	}

	public float SoundVolume {
		get {
			return _soundVolume;
		}
		set {
			if (value < 0.01f) {
				// 一定値以下は0にする
				value = 0.0f;
			}
			PlayerPrefs.SetFloat ("soundVolume", value);
			_soundVolume = value;
			PlayerPrefs.Save ();
		}
	}

	public bool BGMEnable {
		get {
			// An exact comparison with 0 works because the volume setters store every value below
			// 0.01 as 0.
			return BGMVolume == 0 ? false : true;
		}
		set {
			if (value) {
				// Enabling sets 0.7 rather than the 0.3 first-launch default, and goes through
				// BGMVolume so the audio manager is updated as well.
				BGMVolume = 0.7f;
			} else {
				BGMVolume = 0.0f;
			}
		}
	}

	public bool SoundEnable {
		get {
			return SoundVolume == 0 ? false : true;
		}
		set {
			if (value) {
				// Enabling restores 0.3, the same value as the first-launch default.
				SoundVolume = 0.3f;
			} else {
				SoundVolume = 0.0f;
			}
		}
	}

	public bool NotificationEnable {
		get {
			return _notificationFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("notificationFlag", "1");
				_notificationFlag = true;
			} else {
				PlayerPrefs.SetString ("notificationFlag", "0");
				_notificationFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool QuestUnitHelpEnable {
		get {
			return _questUnitHelpFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("questUnitHelpFlag", "1");
				_questUnitHelpFlag = true;
			} else {
				PlayerPrefs.SetString ("questUnitHelpFlag", "0");
				_questUnitHelpFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool QuestUserHelpEnable {
		get {
			return _questUserHelpFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("questUserHelpFlag", "1");
				_questUserHelpFlag = true;
			} else {
				PlayerPrefs.SetString ("questUserHelpFlag", "0");
				_questUserHelpFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool StoryHelpEnable {
		get {
			return _storyHelpFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("storyHelpFlag", "1");
				_storyHelpFlag = true;
			} else {
				PlayerPrefs.SetString ("storyHelpFlag", "0");
				_storyHelpFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool AutoDashQuestEnable {
		get {
			return _autoDashQuestFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("autoDashQuestFlag", "1");
				_autoDashQuestFlag = true;
			} else {
				PlayerPrefs.SetString ("autoDashQuestFlag", "0");
				_autoDashQuestFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool AutoDashBattleEnable {
		get {
			return _autoDashBattleFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("autoDashBattleFlag", "1");
				_autoDashBattleFlag = true;
			} else {
				PlayerPrefs.SetString ("autoDashBattleFlag", "0");
				_autoDashBattleFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool DisplayRotateEnable {
		get {
			return _displayRotateFlag;
		}
		set {
			if (value) {
				Screen.orientation = ScreenOrientation.AutoRotation;
				PlayerPrefs.SetString ("displayRotateFlag", "AutoRotation");
				_displayRotateFlag = true;
			} else {
				// The current orientation is stored by name only if it is a landscape side;
				// otherwise AutoRotation is stored while the flag still becomes false, and the
				// constructor reads that name as rotation enabled on the next start.
				ScreenOrientation orientation = NativeUtils.GetOrientation ();
				switch (orientation) {
				case ScreenOrientation.LandscapeLeft:
					PlayerPrefs.SetString ("displayRotateFlag", "LandscapeLeft");
					break;
				case ScreenOrientation.LandscapeRight:
					PlayerPrefs.SetString ("displayRotateFlag", "LandscapeRight");
					break;
				default:
					PlayerPrefs.SetString ("displayRotateFlag", "AutoRotation");
					break;
				}
				// Locks the screen to whatever GetOrientation returns here, queried again after
				// the name was stored.
				Screen.orientation = NativeUtils.GetOrientation ();
				_displayRotateFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool QuestEffectCut {
		get {
			return _questEffectCutFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("questEffectCutFlag", "1");
				_questEffectCutFlag = true;
			} else {
				PlayerPrefs.SetString ("questEffectCutFlag", "0");
				_questEffectCutFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool ContinuityGutsUp {
		get {
			return _continuityGutsUp;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("continuityGutsUp", "1");
				_continuityGutsUp = true;
			} else {
				PlayerPrefs.SetString ("continuityGutsUp", "0");
				_continuityGutsUp = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public float ContinuityGutsUpValue {
		get {
			return _continuityGutsUpValue;
		}
		set {
			// Stored as given, with no range check.
			PlayerPrefs.SetFloat ("continuityGutsUpValue", value);
			_continuityGutsUpValue = value;
			PlayerPrefs.Save ();
		}
	}

	public bool TapEffect {
		get {
			return _tapEffectFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("tapEffectFlag", "1");
				_tapEffectFlag = true;
			} else {
				PlayerPrefs.SetString ("tapEffectFlag", "0");
				_tapEffectFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool MessageFast {
		get {
			return _messageFastFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("messageFastFlag", "1");
				_messageFastFlag = true;
			} else {
				PlayerPrefs.SetString ("messageFastFlag", "0");
				_messageFastFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool BattleAnimationSkip {
		get {
			return _battleAnimationSkipFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("battleAnimationSkipFlag", "1");
				_battleAnimationSkipFlag = true;
			} else {
				PlayerPrefs.SetString ("battleAnimationSkipFlag", "0");
				_battleAnimationSkipFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool FpsDown {
		get {
			return _fpsDownFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("fpsDownFlag", "1");
				_fpsDownFlag = true;
				// Only this setter changes the frame rate; the constructor reads the flag but does
				// not apply it.
				Application.targetFrameRate = 30;
			} else {
				PlayerPrefs.SetString ("fpsDownFlag", "0");
				_fpsDownFlag = false;
				Application.targetFrameRate = 60;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool ScrollJumpEnable {
		get {
			return _scrollJumpEnableFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("scrollJumpEnableFlag", "1");
				_scrollJumpEnableFlag = true;
			} else {
				PlayerPrefs.SetString ("scrollJumpEnableFlag", "0");
				_scrollJumpEnableFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	public bool ApNotification {
		get {
			return _apNotificationFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("apNotificationFlag", "1");
				_apNotificationFlag = true;
			} else {
				PlayerPrefs.SetString ("apNotificationFlag", "0");
				_apNotificationFlag = false;
				// Turning AP notifications off cancels the notifications matched by the key
				// ap_update; turning them on schedules nothing here.
				Document query = new Document ();
				query.AddField ("key", "ap_update");
				SingletonAppMonoBehaviour<Common>.instance.CancelNotifications (new List<Document> { query });
			}
			PlayerPrefs.Save ();
		}
	}

	public bool BattleNotification {
		get {
			return _battleNotificationFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("battleNotificationFlag", "1");
				_battleNotificationFlag = true;
				// Both branches pass the cached battle_field_notifications documents to Common,
				// updating them when enabled and cancelling them when disabled.
				SingletonAppMonoBehaviour<Common>.instance.UpdateNotifications (SingletonAppMonoBehaviour<Common>.instance.cache.Get ("battle_field_notifications").docs ());
			} else {
				PlayerPrefs.SetString ("battleNotificationFlag", "0");
				_battleNotificationFlag = false;
				SingletonAppMonoBehaviour<Common>.instance.CancelNotifications (SingletonAppMonoBehaviour<Common>.instance.cache.Get ("battle_field_notifications").docs ());
			}
			PlayerPrefs.Save ();
		}
	}

	public bool ContinuityHelpCall {
		get {
			return _continuityHelpCallFlag;
		}
		set {
			if (value) {
				PlayerPrefs.SetString ("continuityHelpCallFlag", "1");
				_continuityHelpCallFlag = true;
			} else {
				PlayerPrefs.SetString ("continuityHelpCallFlag", "0");
				_continuityHelpCallFlag = false;
			}
			PlayerPrefs.Save ();
		}
	}

	private string _platformId ;
	private string _installId ;
	
	public string PlatformId {
		set {
			// Only the salted digest of the given id is kept, in memory and under PID; the raw id
			// is not stored.
			_platformId = CryptManager.SHA1 ("PLATFORM_ID_SALT_PLACEHOLDER" + value) ;
			PlayerPrefs.SetString ("PID", _platformId);
			PlayerPrefs.Save () ;
		}
		get {
			if (_platformId == null) {
				// Falls back to "-" when PID was never set; the value is read once and then
				// cached.
				_platformId = PlayerPrefs.GetString ("PID", "-");
			}
			return _platformId ;
		}
	}

	public string InstallId {
		get {
			if (_installId == null) {
				if (PlayerPrefs.HasKey ("IID")) {
					_installId = PlayerPrefs.GetString ("IID");
				} else {
					// A new GUID is generated once and saved, so later reads and later instances
					// return the same id while the IID key remains in PlayerPrefs.
					_installId = Guid.NewGuid ().ToString ();
					PlayerPrefs.SetString ("IID", _installId);
					PlayerPrefs.Save ();
				}
			}
			return _installId;
		}
	}

	public void Activate ()
	{
		// Persists the flag before updating memory, so the constructor reports IsPlaying as true
		// on later starts.
		PlayerPrefs.SetString ("playFlag", "1");
		PlayerPrefs.Save ();
		_playFlag = true;
	}
}
