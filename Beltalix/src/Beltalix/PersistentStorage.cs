/*
 * Keeps string key-value pairs in memory for one named storage and, when persistence is on,
 * mirrors them into Unity PlayerPrefs. The constructor loads earlier entries, then hooks
 * Fuga.Instance pause and quit events so Save runs at those moments. Each value is written with a
 * digest in front, and Load keeps only entries whose recomputed digest matches. A separate index
 * entry, written only by Save, lists the keys that Load will look for.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Beltalix
{
    public class PersistentStorage
    {
        private string _storageKey;
        private bool _keepBetweenSessions;
        /// <summary>
        /// All values are held as text from ToString, and the typed getters parse them back on each
        /// call.
        /// </summary>
        private Dictionary<string, string> _variables;

        public PersistentStorage(string pStorageKey) : this(pStorageKey, false)
        {
        }

        /// <summary>
        /// Part of every digest input, so changing it makes all previously saved entries fail the
        /// check in Load and be dropped.
        /// </summary>
        string secretKey = "YOUR_SECRET_KEY";

        /// <summary>
        /// Fields must be assigned before Load, which reads _storageKey and _keepBetweenSessions
        /// and fills _variables.
        /// </summary>
        public PersistentStorage(string pStorageKey, bool pKeepBetweenSessions)
        {
            if (secretKey == "secret")
            {
                uDebug.Log(uDebug.Level.WARNING, "Warning, please change the secret key of the persistent storage (PersistentStorage.cs)");
            }

            _storageKey = pStorageKey;
            _keepBetweenSessions = pKeepBetweenSessions;
            _variables = new Dictionary<string, string>();
            Load();

            Fuga.Instance.onApplicationPause += OnApplicationPause;
            Fuga.Instance.onApplicationQuit += OnApplicationQuit;
        }

        public string StorageKey
        {
            get { return _storageKey; }
        }

        public bool Has(string id)
        {
            return _variables.ContainsKey(id);
        }

        /// <summary>
        /// value must not be null, since ToString is called on it. With persistence on, the entry
        /// is written even when overwrite is false and the key exists, re-saving the old value. The
        /// key index is not touched here, so a new key reaches later sessions only after Save runs.
        /// </summary>
        public void Set(string id, object value, bool overwrite)
        {
            if (!Has(id) || overwrite)
            {
                _variables[id] = value.ToString();
            }

            if (_keepBetweenSessions)
            {
                SaveValue(id);
            }
        }

        public void Set(string id, object value)
        {
            Set(id, value, true);
        }

        public string GetString(string id)
        {
            if (Has(id))
            {
                return _variables[id];
            }
            return string.Empty;
        }

        public int GetInt(string id)
        {
            string value = GetString(id);
            if (value == string.Empty) return 0;
            // int.Parse throws a FormatException for stored text that is not an integer, such as
            // "1.5".
            return int.Parse(value);
        }

        public float GetFloat(string id)
        {
            string value = GetString(id);
            if (value == string.Empty) return 0f;
            return float.Parse(value);
        }

        public bool GetBool(string id)
        {
            // Example: Set("muted", true) stores "True", which lowercases to "true". A missing key
            // gives an empty string and so false.
            return GetString(id).ToLower() == "true";
        }

        /// <summary>
        /// Removes each persisted value from PlayerPrefs, then replaces the dictionary. The index
        /// under _fps_allkeys_ stays as the last Save wrote it.
        /// </summary>
        public void Delete()
        {
            if (_keepBetweenSessions)
            {
                foreach (KeyValuePair<string, string> item in _variables)
                {
                    Debug.Log("DELETED: " + item.Key);
                    PlayerPrefs.DeleteKey(GetSaveKey(item.Key));
                }
            }

            _variables = new Dictionary<string, string>();
        }

        public void Delete(string id)
        {
            if (!Has(id))
            {
                return;
            }

            if (_keepBetweenSessions)
            {
                Debug.Log("DELETED: " + id);
                PlayerPrefs.DeleteKey(GetSaveKey(id));
            }

            _variables.Remove(id);
        }

        public void Save()
        {
            if (!_keepBetweenSessions)
            {
                return;
            }

            // Each key is followed by %, so keys coins and lives give "coins%lives%".
            string saveKeys = string.Empty;

            foreach (KeyValuePair<string, string> item in _variables)
            {
                SaveValue(item.Key);
                saveKeys += item.Key + "%";
            }

            PlayerPrefs.SetString("_fps_allkeys_" + _storageKey, saveKeys);
        }

        private void SaveValue(string pKey)
        {
            // The digest covers secretKey, the key and the value together, so a changed value on
            // disk no longer matches in Load.
            var generalHash = String.Format("{0}{1}{2}", secretKey, pKey, _variables[pKey]);
            var fullHash = MD5.Md5Sum(generalHash);

            // Stored form is the digest, a bar, then the value, for example "<digest>|42".
            PlayerPrefs.SetString(GetSaveKey(pKey), fullHash + "|" + _variables[pKey]);
        }

        private void Load()
        {
            if (!_keepBetweenSessions)
            {
                return;
            }

            string allKeysVarName = "_fps_allkeys_" + _storageKey;

            if (PlayerPrefs.HasKey(allKeysVarName))
            {
                string allKeys = PlayerPrefs.GetString(allKeysVarName);
                // The trailing % leaves an empty last element, which is looked up like any other
                // key.
                string[] separateK = allKeys.Split('%');

                foreach (string s in separateK)
                {
                    if (PlayerPrefs.HasKey(GetSaveKey(s)))
                    {
                        var fullHash = PlayerPrefs.GetString(GetSaveKey(s));
                        string stored;
                        string value;
                        string val;

                        // A bar at index 0 or no bar at all means no digest, and such entries fall
                        // to the warning branch. Splitting into at most two parts keeps any |
                        // inside the value.
                        if (fullHash.IndexOf('|') > 0)
                        {
                            stored = fullHash.Split(new char[] { '|' }, 2)[0];
                            value = fullHash.Split(new char[] { '|' }, 2)[1];
                            var generalHash = String.Format("{0}{1}{2}", secretKey, s, value);
                            val = MD5.Md5Sum(generalHash);
                        }
                        else
                        {
                            stored = string.Empty;
                            val = string.Empty;
                            value = fullHash;
                        }

                        // Entries that fail the check are skipped, not removed, so they stay in
                        // PlayerPrefs.
                        if (!string.IsNullOrEmpty(stored) && val == stored)
                        {
                            _variables.Add(s, value);
                        }
                        else
                        {
                            Debug.LogWarning("Saved and generated hash did not match for: " + s + ". Could be the result of cheat");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Storage "player" and id "coins" give "fps_player_coins".
        /// </summary>
        private string GetSaveKey (string id)
        {
            return "fps_" + _storageKey + "_" + id;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so caller changes alter this storage without
        /// writing to PlayerPrefs.
        /// </summary>
        public Dictionary<string, string> GetAll()
        {
            return _variables;
        }

        /// <summary>
        /// Saves only when the app is paused, not when it resumes.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                Save();
            }
        }

        private void OnApplicationQuit()
        {
            Save();
        }
    }
}
