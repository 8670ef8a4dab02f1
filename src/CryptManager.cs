using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Hashes and the AES-CBC (PKCS7) encryption used for request headers, bodies and passwords.
/// Strings are taken as UTF-8.
/// </summary>
public static class CryptManager {

    /// <summary>The 16-byte MD5 digest of the string (used as an AES key or IV).</summary>
    public static byte[] MD5(string _text) {
        return System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(_text ?? string.Empty));
    }

    /// <summary>The SHA-1 digest of the string as lower-case hex.</summary>
    public static string SHA1(string _text) {
        byte[] _hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(_text ?? string.Empty));
        return Convert.ToHexString(_hash).ToLowerInvariant();
    }

    public static byte[] Encrypt(byte[] _key, byte[] _iv, byte[] _data) {
        using (Aes _aes = Aes.Create()) {
            _aes.Key = _key;
            return _aes.EncryptCbc(_data, _iv, PaddingMode.PKCS7);
        }
    }

    /// <summary>Decrypts the data and reads it as UTF-8 text.</summary>
    public static string Decrypt(byte[] _key, byte[] _iv, byte[] _data) {
        using (Aes _aes = Aes.Create()) {
            _aes.Key = _key;
            return Encoding.UTF8.GetString(_aes.DecryptCbc(_data, _iv, PaddingMode.PKCS7));
        }
    }

    /// <summary>
    /// Encrypts the text with key and IV both MD5(_key), and returns it as base64. The same key
    /// and text always give the same result.
    /// </summary>
    public static string Encrypt(string _key, string _text) {
        byte[] _keyBytes = MD5(_key);
        return Convert.ToBase64String(Encrypt(_keyBytes, _keyBytes, Encoding.UTF8.GetBytes(_text ?? string.Empty)));
    }

    /// <summary>Encrypts a string (a password) with the app's key, as Encrypt(Setting.DesKey, text).</summary>
    public static string EncryptString(string _text) {
        return Encrypt(Setting.DesKey, _text);
    }
}
