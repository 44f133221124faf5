/*
 * Stores ints and strings in PlayerPrefs under AES, using a key and IV that are each the MD5 of a
 * fixed string. Each stored text is a 32-character hex check of the key and value, followed by the
 * value. Load reverses this: Base64 decode, decrypt, split off the check and recompute it. Any
 * failure gives null, so GetInt and GetString fall back to their defaults.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

// PlayerPrefs 에 암호화해서 저장한다 : Base64( AES( MD5(key + value) + value ) )
// 밖에서 바뀐 값은 복호화나 해시 확인에서 걸려서 기본값으로 읽힌다.
public class EncryptedPlayerPrefs
{
	/// <summary>
	/// MD5 gives 16 bytes, so this is an AES-128 key and an IV of the 16-byte block size.
	/// </summary>
	private static readonly byte[] m_Key = Hash("HoneyDay2.PlayerPrefs.Key");
	private static readonly byte[] m_IV = Hash("HoneyDay2.PlayerPrefs.IV");
	/// <summary>
	/// The 16 hash bytes print as 47 characters with dashes, which become 32 once the dashes are
	/// removed.
	/// </summary>
	private const int CheckLength = 32;		// MD5 hex

	public static int GetInt(string _key, int _defaultValue)
	{
		int value;
		string str = Load(_key);
		// A value that decrypts but does not parse, such as "abc", also gives the default.
		if (str == null || !int.TryParse(str, out value))
		{
			return _defaultValue;
		}
		return value;
	}

	public static void SetInt(string _key, int _value)
	{
		Save(_key, _value.ToString());
	}

	public static string GetString(string _key, string _defaultValue = "")
	{
		string str = Load(_key);
		return (str == null) ? _defaultValue : str;
	}

	public static void SetString(string _key, string _value)
	{
		Save(_key, _value);
	}

	static void Save(string _key, string _value)
	{
		// The check has a fixed length, so the value after it may hold any characters, empty
		// included.
		byte[] plain = Encoding.UTF8.GetBytes(Check(_key, _value) + _value);
		using (Aes aes = Aes.Create())
		{
			using (ICryptoTransform enc = aes.CreateEncryptor(m_Key, m_IV))
			{
				PlayerPrefs.SetString(_key, Convert.ToBase64String(enc.TransformFinalBlock(plain, 0, plain.Length)));
			}
		}
	}

	// 없거나 확인이 안 되면 null
	static string Load(string _key)
	{
		string stored = PlayerPrefs.GetString(_key);
		// PlayerPrefs gives "" for a missing key, which is treated as absent.
		if (string.IsNullOrEmpty(stored))
		{
			return null;
		}

		string text;
		try
		{
			byte[] cipher = Convert.FromBase64String(stored);
			using (Aes aes = Aes.Create())
			{
				using (ICryptoTransform dec = aes.CreateDecryptor(m_Key, m_IV))
				{
					text = Encoding.UTF8.GetString(dec.TransformFinalBlock(cipher, 0, cipher.Length));
				}
			}
		}
		catch (FormatException)
		{
			return null;
		}
		catch (CryptographicException)
		{
			return null;
		}

		if (text.Length < CheckLength)
		{
			return null;
		}
		string value = text.Substring(CheckLength);
		// The key is part of the check, so a stored text copied under another key fails here.
		if (text.Substring(0, CheckLength) != Check(_key, value))
		{
			return null;
		}
		return value;
	}

	static string Check(string _key, string _value)
	{
		return BitConverter.ToString(Hash(_key + "|" + _value)).Replace("-", "");
	}

	static byte[] Hash(string _str)
	{
		using (MD5 md5 = MD5.Create())
		{
			return md5.ComputeHash(Encoding.UTF8.GetBytes(_str));
		}
	}
}
