/*
 * Persists one string plus a version and a timestamp as a single JSON file at folder/fileName,
 * AES-CBC encrypted and Base64 encoded when encrypt is set. The public properties edit a private
 * FileData and set isDirty; LoadFromFile replaces that object whole and WriteToFile serializes it,
 * and both clear isDirty on success. Neither throws: errors are logged and reported as false.
 * Encrypt writes the random IV before the cipher text so that Decrypt can split it back off.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Drarelin
{
    /// <summary>
    /// A save file holding a content string, its timestamp and version, as JSON, AES-encrypted
    /// when asked.
    /// </summary>
    public class LocalSaveFile
    {
        /// <summary>
        /// What the file holds.
        /// </summary>
        private class FileData
        {
            public int version;
            public long lastSavedTimestamp;
            public string content;
        }

        #region Variables
        /// <summary>
        /// SHA-256 gives 32 bytes, so the Aes instances run with a 256-bit key.
        /// </summary>
        private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("Drarelin.LocalSaveFile"));

        public string folder;
        public string fileName;
        public bool encrypt;

        /// <summary>
        /// Starts empty, so content reads null until a load succeeds or a value is set.
        /// </summary>
        private FileData data = new FileData();

        /// <summary>
        /// True while changes are not written.
        /// </summary>
        public bool isDirty;

        public string content
        {
            get { return data.content; }
            set { data.content = value; isDirty = true; }
        }

        public long lastSavedTimestamp
        {
            get { return data.lastSavedTimestamp; }
            set { data.lastSavedTimestamp = value; isDirty = true; }
        }

        public int version
        {
            get { return data.version; }
            set { data.version = value; isDirty = true; }
        }

        public string path
        {
            get { return Path.Combine(folder, fileName); }
        }
        #endregion Variables

        #region Functions
        public LocalSaveFile(string folder, string fileName, bool encrypt)
        {
            this.folder = folder;
            this.fileName = fileName;
            this.encrypt = encrypt;
        }

        /// <summary>
        /// False when the file is missing or unreadable; the values then stay as they were.
        /// </summary>
        public bool LoadFromFile()
        {
            try
            {
                string text = File.ReadAllText(path);
                // With encrypt set, the file must be Base64 of IV plus cipher text; a plain JSON
                // file then fails in FromBase64String and the load returns false.
                FileData loaded = JsonConvert.DeserializeObject<FileData>(encrypt ? Decrypt(text) : text);
                // An empty file reads as null.
                data = loaded ?? throw new InvalidDataException("empty file");
                isDirty = false;
                return true;
            }
            catch (System.Exception err)
            {
                Debug.Log("[LocalSaveFile] can't load " + path + ": " + err.Message);
                return false;
            }
        }

        public bool WriteToFile()
        {
            try
            {
                // CreateDirectory does nothing when the folder exists; it lets the first write
                // into a new save folder succeed.
                Directory.CreateDirectory(folder);
                string text = JsonConvert.SerializeObject(data);
                File.WriteAllText(path, encrypt ? Encrypt(text) : text);
                isDirty = false;
                return true;
            }
            catch (System.Exception err)
            {
                Debug.LogError("[LocalSaveFile] can't write " + path + ": " + err.Message);
                return false;
            }
        }

        /// <summary>
        /// The random IV goes before the cipher text.
        /// </summary>
        private static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // Aes.Create fills IV with random bytes, so the same text encrypts differently on
                // each write; CBC pads with PKCS7.
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return System.Convert.ToBase64String(all);
            }
        }

        private static string Decrypt(string text)
        {
            byte[] all = System.Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // The first 16 bytes, one AES block, are the IV; a wrong key or damaged bytes
                // throw here, which LoadFromFile turns into false.
                return Encoding.UTF8.GetString(aes.DecryptCbc(all[16..], all[..16]));
            }
        }
        #endregion Functions
    }
}
