// Device stand-in: the game's small native helper plugin (version, installed apps, clipboard, orientation).
using UnityEngine;

public static class NativeUtils
{
	/// <summary>
	/// What CopyToClipboard last copied.
	/// </summary>
	public static string clipboard = string.Empty;

	public static string BundleVersion()
	{
		return Setting.VersionNumber;
	}

	/// <summary>
	/// The packages installed on the device, named by the host's --installed option (none by default).
	/// </summary>
	public static string[] installedPackages = new string[0];

	public static bool CheckInstalled(string _schemeName, string _packageName)
	{
		return System.Array.IndexOf(installedPackages, _packageName) >= 0;
	}

	public static void CopyToClipboard(string _text)
	{
		clipboard = _text;
	}

	public static ScreenOrientation GetOrientation()
	{
		return Screen.orientation;
	}

	public static bool HasImei()
	{
		return false;
	}
}
