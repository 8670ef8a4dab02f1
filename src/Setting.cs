using UnityEngine;
using System;

/// <summary>
/// The app's settings: fixed values, and values read from the settings file Resources/Setting.json
/// on every call, so a changed file takes effect at once.
/// </summary>
public static class Setting {

    // Documents the app config and asset list are served as (base URL + "/" + name).
    public const string AppConfJsonName = "app_conf.json";
    public const string AssetInfoJsonName = "asset_info.json";

    // App version number; UserInfo.VersionNumber parses it as an integer.
    public const string VersionNumber = "100";
    public const string DeviceType = "android";

    // Keys the code keeps hidden.
    public const string DesKey = "<DES_KEY>";
    public const string RandomHash = "<RANDOM_HASH>";
    public const string DeviceTokenDesKey = "<DEVICE_TOKEN_DES_KEY>";

    private const string SettingFileName = "Setting";

    public static string StoreURL {
        get { return v("store_url"); }
    }

    public static string GooglePlayURL {
        get { return v("google_play_url"); }
    }

    public static string getBaseURL() {
        return v("base_url");
    }

    public static string getStaticBaseURL() {
        return v("static_base_url");
    }

    /// <summary>The string value for the key in the settings file, or null if it is not there.</summary>
    public static string v(string _key) {
        TextAsset _asset = Resources.Load(SettingFileName) as TextAsset;
        if (_asset == null) {
            return null;
        }
        JSONObject _field = new JSONObject(_asset.text).GetField(_key);
        if (_field == null) {
            return null;
        }
        return _field.str;
    }

    /// <summary>The value for the key parsed into the enum T, or _default if it is missing or unknown.</summary>
    public static T v<T>(string _key, T _default) {
        string _value = v(_key);
        if (string.IsNullOrEmpty(_value)) {
            return _default;
        }
        try {
            return (T)Enum.Parse(typeof(T), _value, true);
        } catch (Exception) {
            return _default;
        }
    }
}
