/*
 * Saves and loads objects as JSON files, either plain or encrypted inside a small binary wrapper.
 * Save and Load use path + name + ".json" and create the folder when needed. The character helpers
 * route CharacterObject assets through them, using the character type as the file name. SaveBinary
 * encrypts the JSON with Encrypt, and LoadBinary reverses it with Decrypt, so both depend on the
 * same hash field. Every failure is logged and swallowed, and the loaders then return the object
 * passed in as it stands.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI.Extensions.Managers;
using Debug = MonoDebug;

using System;
using UnityEngine.UI.Extensions.CharacterStore;

internal static class LoadManager
{
    /// <summary>
    /// The encryption key is derived from this field. Changing it makes every existing binary save
    /// fail to decrypt, and LoadBinary then returns its input unchanged.
    /// </summary>
    private static readonly string hash = "RagWars";

    #region Basic
    /// <summary>
    /// Always returns the same object it was given, whether or not the write succeeded. The true
    /// argument to ToJson writes indented JSON.
    /// </summary>
    internal static T Save<T>(T data, string name, string path)
    {
        try
        {
            var filePath = path + name + ".json";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            File.WriteAllText(path + name + ".json", JsonUtility.ToJson(data, true));

            return data;
        }
        catch (Exception ex)
        {
            Debug.LogError("Method <Save>: Exception - " + ex, true);

            return data;
        }
    }
    /// <summary>
    /// Fills the given object in place with FromJsonOverwrite, so fields missing from the file keep
    /// their current values. A missing file leaves data untouched.
    /// </summary>
    internal static T Load<T>(T data, string name, string path)
    {
        try
        {
            var filePath = path + name + ".json";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            if (!File.Exists(filePath))
            {
                return data;
            }

            JsonUtility.FromJsonOverwrite(File.ReadAllText(filePath), data);

            return data;
        }
        catch (Exception ex)
        {
            Debug.LogError("Method <Load>: Exception - " + ex, true);

            return data;
        }
    }
    #endregion

    #region CustomControls
    internal static CharacterObject SaveCharacterData(CharacterObject data)
    {
        var path = PathManager.GetCharacterPath();
        var obType = data.characterType;
        var isUnlocked = data.isUnlocked;
        var isSelected = data.isSelected;
        var isGirl = data.isGirl;
        bool isSpecial = data.isSpecial;
        int adsShowed = data.adsShowed;

        // A fresh instance receives only the fields copied above. The file therefore holds those
        // values plus defaults for any other serialized field, not the caller's other values.
        data = ScriptableObject.CreateInstance<CharacterObject>();
        data.name = obType.ToString();
        data.characterType = obType;
        data.isSelected = isSelected;
        data.isUnlocked = isUnlocked;
        data.isGirl = isGirl;
        data.isSpecial = isSpecial;
        data.adsShowed = adsShowed;

        // The returned object is the new instance. The caller's object is neither marked with
        // hideFlags nor replaced.
        data = Save(data, obType.ToString(), path);
        // HideAndDontSave keeps the runtime instance out of the hierarchy, out of scene saving and
        // out of unused-asset unloading.
        data.hideFlags = HideFlags.HideAndDontSave;
        return data;

    }

    internal static CharacterObject LoadCharacterData(CharacterObject data)
    {

        var path = PathManager.GetCharacterPath();

        // Only characterType is read from the argument. Every other field comes from the file, or
        // from defaults when no file exists.
        var obType = data.characterType;

        data = ScriptableObject.CreateInstance<CharacterObject>();
        data.name = obType.ToString();

        data = Load(data, obType.ToString(), path);
        data.hideFlags = HideFlags.HideAndDontSave;
        return data;
    }

    #endregion

    #region Serializable
    internal static void SaveBinary<T>(T data, string name, string path)
    {
        try
        {
            // Binary saves use the bare name with no extension.
            var filePath = path + name;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var str = Encrypt(JsonUtility.ToJson(data, true));

            // Same byte layout as a serialized string record, kept for existing save files
            using (var writer = new BinaryWriter(File.Create(filePath)))
            {
                // The header is one byte plus four Int32 values, 17 bytes in all. That is why
                // LoadBinary seeks to offset 17 to find the marker byte 6 written next.
                writer.Write((byte)0);
                writer.Write(1);
                writer.Write(-1);
                writer.Write(1);
                writer.Write(0);
                writer.Write((byte)6);
                writer.Write(1);
                // BinaryWriter writes the string with a length prefix, which ReadString in
                // LoadBinary relies on.
                writer.Write(str);
                writer.Write((byte)11);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Method <SaveBinary>: Exception - " + ex, true);

        }
    }

    internal static T LoadBinary<T>(T data, string name, string path)
    {
        try
        {
            var filePath = path + name;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            if (!File.Exists(filePath))
            {
                return data;
            }

            using (var reader = new BinaryReader(File.Open(filePath, FileMode.Open)))
            {
                // Skips the 17-byte header written by SaveBinary. Any other layout fails the
                // marker check, and the exception is caught below, returning data unchanged.
                reader.BaseStream.Seek(17, SeekOrigin.Begin);
                if (reader.ReadByte() != 6)
                {
                    throw new InvalidDataException("Unexpected save file format.");
                }
                // Skips the Int32 written after the marker.
                reader.ReadInt32();
                string invalue = reader.ReadString();
                // Decrypt throws on text that Encrypt did not produce with the same key, and that
                // also ends in the catch.
                JsonUtility.FromJsonOverwrite(Decrypt(invalue), data);
            }

            return data;
        }
        catch (Exception ex)
        {
            Debug.LogError("Method <LoadBinary>: Exception - " + ex, true);

            return data;
        }
    }
    #endregion

    #region Encryption

    /// <summary>
    /// Turns JSON into Base64 text. The UTF-8 bytes are encrypted with TripleDES in ECB mode with
    /// PKCS7 padding, keyed by the 16-byte MD5 digest of hash.
    /// </summary>
    internal static string Encrypt(string json)
    {
        byte[] ba = Encoding.UTF8.GetBytes(json);

        using (var md5 = new MD5CryptoServiceProvider()) {
            byte[] keyHash = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(hash));

            using (var tripDes = new TripleDESCryptoServiceProvider
            {
                Key = keyHash,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            })
            {
                var cryptoTransform = tripDes.CreateEncryptor();
                var result = cryptoTransform.TransformFinalBlock(ba, 0, ba.Length);
                return Convert.ToBase64String(result, 0, result.Length);
            }
        }
    }

    /// <summary>
    /// Exact inverse of Encrypt. Malformed Base64 or a different key makes it throw rather than
    /// return text.
    /// </summary>
    internal static string Decrypt(string encrypted)
    {
        byte[] ba = Convert.FromBase64String(encrypted);

        using (var md5 = new MD5CryptoServiceProvider()) {
            byte[] keyHash = md5.ComputeHash(UTF8Encoding.UTF8.GetBytes(hash));

            using (var tripDes = new TripleDESCryptoServiceProvider
            {
                Key = keyHash,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            })
            {
                var cryptoTransform = tripDes.CreateDecryptor();
                var result = cryptoTransform.TransformFinalBlock(ba, 0, ba.Length);
                return Encoding.UTF8.GetString(result);
            }
        }
    }

    #endregion

}
