/*
 * Stores named flags, strings, positions and rotations in one asset, each type in its own pair of
 * lists, so a key saved as a bool is separate from the same key saved as a string. Save adds a key
 * or replaces its value, Load copies a value out only when the key exists, and Reset empties all
 * four stores. Every lookup is a linear scan of one type's key list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// Keyed values per type, kept as parallel key and value lists so Unity can serialize them.
    /// </summary>
    [CreateAssetMenu(fileName = "SaveData", menuName = "Calnoro/VME/SaveData")]
    public class SaveData : ResettableScriptableObject
    {
        [Serializable]
        public class KeyValuePairLists<T>
        {
            /// <summary>
            /// keys[i] names values[i]; Set and Clear both keep the two lists the same length.
            /// </summary>
            public List<string> keys = new List<string>();
            public List<T> values = new List<T>();

            public void Clear()
            {
                keys.Clear();
                values.Clear();
            }

            /// <summary>
            /// A key that is already there gets its value replaced.
            /// </summary>
            public void Set(string key, T value)
            {
                // Linear search with string equality, so the cost grows with the number of keys;
                // because Set replaces rather than adds, a key is never stored twice.
                int index = keys.IndexOf(key);
                if (index >= 0)
                {
                    values[index] = value;
                }
                else
                {
                    keys.Add(key);
                    values.Add(value);
                }
            }

            /// <summary>
            /// Leaves value as it is and returns false when the key is absent.
            /// </summary>
            public bool TryGet(string key, ref T value)
            {
                int index = keys.IndexOf(key);
                if (index < 0)
                {
                    // The caller's value stays as it was, so it can be preset as a default: with v
                    // = true and no key "x", Load("x", ref v) leaves v true.
                    return false;
                }

                value = values[index];
                return true;
            }
        }

        public KeyValuePairLists<bool> boolKeyValuePairLists = new KeyValuePairLists<bool>();
        public KeyValuePairLists<string> stringKeyValuePairLists = new KeyValuePairLists<string>();
        public KeyValuePairLists<Vector3> vector3KeyValuePairLists = new KeyValuePairLists<Vector3>();
        public KeyValuePairLists<Quaternion> quaternionKeyValuePairLists = new KeyValuePairLists<Quaternion>();

        public override void Reset()
        {
            // After Reset, every Load returns false until a value is saved again.
            boolKeyValuePairLists.Clear();
            stringKeyValuePairLists.Clear();
            vector3KeyValuePairLists.Clear();
            quaternionKeyValuePairLists.Clear();
        }

        /// <summary>
        /// For example, Save("door", true) then Save("door", false) leaves one bool entry holding
        /// false.
        /// </summary>
        public void Save(string key, bool value)
        {
            boolKeyValuePairLists.Set(key, value);
        }

        public void Save(string key, string value)
        {
            stringKeyValuePairLists.Set(key, value);
        }

        public void Save(string key, Vector3 value)
        {
            vector3KeyValuePairLists.Set(key, value);
        }

        public void Save(string key, Quaternion value)
        {
            quaternionKeyValuePairLists.Set(key, value);
        }

        /// <summary>
        /// True with value filled in when the key was saved as a bool; a key saved only as another
        /// type is not found here.
        /// </summary>
        public bool Load(string key, ref bool value)
        {
            return boolKeyValuePairLists.TryGet(key, ref value);
        }

        public bool Load(string key, ref string value)
        {
            return stringKeyValuePairLists.TryGet(key, ref value);
        }

        public bool Load(string key, ref Vector3 value)
        {
            return vector3KeyValuePairLists.TryGet(key, ref value);
        }

        public bool Load(string key, ref Quaternion value)
        {
            return quaternionKeyValuePairLists.TryGet(key, ref value);
        }
    }
}
