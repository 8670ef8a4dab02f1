/*
 * Sends HTTP requests to the game server through Unity's WWW and hands the parsed JSON to a
 * callback. The static entry points build a header dictionary, with user and device identifiers
 * unless asked not to. For GET and POST they also build a form carrying a "_method" field, then
 * start Execute as a coroutine on the single scene instance. Execute can encrypt the query and
 * body with CryptManager and polls until the request ends or times out. It then undoes gzip and
 * encryption on the response and syncs the server clock. Failures call the callback with null and
 * set the static lastError, which each request resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ionic.Zlib;
using UnityEngine;

public class JSONRequester : AppMonoBehaviour
{
	public enum ErrorType
	{
		None,
		Timeout,
		Error,
		Unknown
	}

	/// <summary>
	/// Header names under which getHeader sends the user's identifiers.
	/// </summary>
	private static readonly string EncryptedIDKey = "APP_ID_1";

	private static readonly string HashedIDKey = "APP_ID_2";

	private static readonly string DeviceTokenKey = "APP_ID_3";

	private static readonly string DeviceInfoKey = "DEVICE_INFO";

	private static readonly string AppTSalt = "<APP_T_SALT>";

	public static bool shouldEncrypt;

	public static int timeoutSec = 35;

	/// <summary>
	/// Shared by all requests, so it only reflects whichever request last wrote it.
	/// </summary>
	public static ErrorType lastError;

	private static JSONRequester requester;

	private byte[] _requestIv;

	private byte[] _requestHash;

	/// <summary>
	/// Filled lazily with the MD5 of the encrypted UUID when unset or empty; it serves as the IV
	/// for every encrypt and decrypt, paired with RequestHash.
	/// </summary>
	public byte[] RequestIv
	{
		get
		{
			if (_requestIv == null || _requestIv.Length == 0)
			{
				_requestIv = CryptManager.MD5(UserInfo.Instance.EncryptedUUID);
			}
			return _requestIv;
		}
		set
		{
			_requestIv = value;
		}
	}

	/// <summary>
	/// Same lazy pattern, the MD5 of a fixed string; it serves as the key paired with RequestIv.
	/// </summary>
	public byte[] RequestHash
	{
		get
		{
			if (_requestHash == null || _requestHash.Length == 0)
			{
				_requestHash = CryptManager.MD5("<REQUEST_KEY>");
			}
			return _requestHash;
		}
		set
		{
			_requestHash = value;
		}
	}

	/// <summary>
	/// Found by a scene search on first access and cached; if none is found it stays null and the
	/// search runs again on the next access.
	/// </summary>
	public static JSONRequester instance
	{
		get
		{
			if (requester == null)
			{
				return requester = UnityEngine.Object.FindObjectOfType(typeof(JSONRequester)) as JSONRequester;
			}
			return requester;
		}
	}

	public static bool HasLastError()
	{
		return lastError != ErrorType.None;
	}

	/// <summary>
	/// Passes no form, so Execute sends a bodiless request, encrypted only when the URL has a
	/// query.
	/// </summary>
	public static Coroutine GetStaticFileFromServer(string url, Action<JSONObject> callback)
	{
		Dictionary<string, string> dictionary = instance.getHeader();
		return instance.StartCoroutine(instance.Execute(url, null, dictionary, callback));
	}

	/// <summary>
	/// A body is attached, so WWW sends a POST, and the "_method" field tells the server to treat
	/// it as GET.
	/// </summary>
	public static Coroutine GetFromServer(string url, Action<JSONObject> callback)
	{
		Dictionary<string, string> dictionary = instance.getHeader();
		WWWForm wwwForm = instance.createForm("GET");
		return instance.StartCoroutine(instance.Execute(url, wwwForm, dictionary, callback));
	}

	/// <summary>
	/// Loads Resources/Config/&lt;url&gt; as text, removes newlines and every space (including any
	/// inside JSON strings), and calls back at once; if the asset is missing, the callback is never
	/// called.
	/// </summary>
	public static void GetFromLocal(string url, Action<JSONObject> callback)
	{
		string path = string.Format("Config/{0}", url);
		TextAsset textAsset = (TextAsset)Resources.Load(path);
		if (textAsset != null)
		{
			string arg = textAsset.text.Replace("\n", string.Empty).Replace(" ", string.Empty);
			callback(new JSONObject(arg));
		}
	}

	public static Coroutine SendToServer(string url, Dictionary<string, string> sendData, Action<JSONObject> callback, bool withUserInfo = true)
	{
		WWWForm wwwForm = instance.createForm("POST");
		// Null keys and null values are skipped.
		foreach (string key in sendData.Keys)
		{
			if (key == null)
			{
				continue;
			}
			string text = sendData[key];
			if (text != null)
			{
				wwwForm.AddField(key, text);
			}
		}
		// With withUserInfo false, only the Accept and Device headers are sent.
		Dictionary<string, string> dictionary = instance.getHeader(withUserInfo);
		return instance.StartCoroutine(instance.Execute(url, wwwForm, dictionary, callback));
	}

	private IEnumerator Execute(string url, WWWForm wwwForm, Dictionary<string, string> header, Action<JSONObject> callback)
	{
		lastError = ErrorType.None;
		// Adds to the dictionary it is given, so each call needs a fresh one from getHeader; a
		// reused dictionary would throw on the duplicate key.
		header.Add("Accept-Encoding", "gzip");
		WWW www;
		// With a form, every encrypted request gets the Encrypted and APP_T headers and an
		// encrypted body. Any query after the first '?' is replaced by one "e" parameter; for
		// example "/a?id=5&count=2" becomes "/a?e=" plus the Base64 of the encrypted
		// "id=5&count=2".
		if (shouldEncrypt)
		{
			if (wwwForm != null)
			{
				header.Add("Encrypted", "true");
				header.Add("APP_T", Convert.ToBase64String(CryptManager.Encrypt(RequestHash, RequestIv, Encoding.ASCII.GetBytes(Common.GetServerTime() + AppTSalt))));
				string[] array = url.Split(new char[1] { '?' }, 2);
				if (1 < array.Length)
				{
					string text = Convert.ToBase64String(CryptManager.Encrypt(RequestHash, RequestIv, Encoding.UTF8.GetBytes(array[1])));
					url = array[0] + "?e=" + text;
				}
				www = new WWW(url, CryptManager.Encrypt(RequestHash, RequestIv, wwwForm.data), header);
			}
			else
			{
				// Without a form, the headers and query encryption are added only when the URL has
				// a query; otherwise the URL goes out as is.
				string[] array = url.Split(new char[1] { '?' }, 2);
				if (1 < array.Length)
				{
					header.Add("Encrypted", "true");
					header.Add("APP_T", Convert.ToBase64String(CryptManager.Encrypt(RequestHash, RequestIv, Encoding.ASCII.GetBytes(Common.GetServerTime() + AppTSalt))));
					string text = Convert.ToBase64String(CryptManager.Encrypt(RequestHash, RequestIv, Encoding.UTF8.GetBytes(array[1])));
					url = array[0] + "?e=" + text;
				}
				www = new WWW(url, null, header);
			}
		}
		else
		{
			if (wwwForm != null)
			{
				www = new WWW(url, wwwForm.data, header);
			}
			else
			{
				www = new WWW(url, null, header);
			}
		}
		// Polls about every 0.1 s; once Time.time has moved timeoutSec seconds (35 by default), it
		// reports Timeout and calls back with null.
		float startTime = Time.time;
		while (!www.isDone)
		{
			if (Time.time - startTime >= (float)timeoutSec)
			{
				Debug.LogWarning("TimeOut");
				lastError = ErrorType.Timeout;
				callback(null);
				yield break;
			}
			yield return StartCoroutine(WaitForSecondsIgnoreTimeScale(0.1f));
		}
		Debug.Log("Request Done: " + url + "\nTime : " + (Time.time - startTime));
		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
			lastError = ErrorType.Error;
			callback(null);
			www.Dispose();
			yield break;
		}
		string text2 = string.Empty;
		byte[] array2;
		try
		{
			// Checks both header casings; if decompression throws, the raw bytes are used instead.
			if ((www.responseHeaders.ContainsKey("Content-Encoding") && www.responseHeaders["Content-Encoding"] == "gzip") || (www.responseHeaders.ContainsKey("CONTENT-ENCODING") && www.responseHeaders["CONTENT-ENCODING"] == "gzip"))
			{
				array2 = GZipStream.UncompressBuffer(www.bytes);
			}
			else
			{
				array2 = www.bytes;
			}
		}
		catch
		{
			array2 = www.bytes;
		}
		// Decrypts with the same key and IV only when the response says ENCRYPTED is true;
		// otherwise it decodes the bytes as UTF-8.
		if (www.responseHeaders.ContainsKey("ENCRYPTED") && www.responseHeaders["ENCRYPTED"] == "true")
		{
			text2 = CryptManager.Decrypt(RequestHash, RequestIv, array2);
		}
		else
		{
			text2 = Encoding.UTF8.GetString(array2);
		}
		try
		{
			// SERVER-TIME is parsed as a long for Common.UpdateTimeDiff; a parse failure is
			// swallowed so the callback still runs.
			if (www.responseHeaders.ContainsKey("SERVER-TIME"))
			{
				SingletonAppMonoBehaviour<Common>.instance.UpdateTimeDiff(long.Parse(www.responseHeaders["SERVER-TIME"]));
			}
		}
		catch
		{
		}
		callback(new JSONObject(text2));
		www.Dispose();
	}

	private WWWForm createForm(string method)
	{
		WWWForm wWWForm = new WWWForm();
		wWWForm.AddField("_method", method);
		return wWWForm;
	}

	/// <summary>
	/// The device token header is left out when the token is empty; Accept and Device are always
	/// sent.
	/// </summary>
	private Dictionary<string, string> getHeader(bool withUserInfo = true)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		UserInfo instance = UserInfo.Instance;
		if (withUserInfo)
		{
			dictionary.Add(EncryptedIDKey, instance.EncryptedUUID);
			dictionary.Add(HashedIDKey, instance.HashedUUID);
			if (instance.DeviceToken != string.Empty)
			{
				dictionary.Add(DeviceTokenKey, instance.DeviceToken);
			}
			dictionary.Add(DeviceInfoKey, instance.DeviceInfo);
			dictionary.Add("AppVersion", instance.VersionNumber.ToString());
			dictionary.Add("PID", instance.PlatformId);
			dictionary.Add("IID", instance.InstallId);
			dictionary.Add("VID", SystemInfo.deviceUniqueIdentifier);
		}
		dictionary.Add("Accept", "application/json");
		dictionary.Add("Device", "android");
		return dictionary;
	}

	/// <summary>
	/// Copies the full default headers into the given dictionary; Add throws if a key is already
	/// there.
	/// </summary>
	private Dictionary<string, string> addHeader(Dictionary<string, string> hash)
	{
		Dictionary<string, string> dictionary = getHeader();
		foreach (KeyValuePair<string, string> item in dictionary)
		{
			hash.Add(item.Key, item.Value);
		}
		return hash;
	}
}
