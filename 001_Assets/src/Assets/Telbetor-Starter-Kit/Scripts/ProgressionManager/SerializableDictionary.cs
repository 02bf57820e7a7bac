/*
 * Keeps its pairs in a Dictionary made on first use, while Unity serializes only the two parallel
 * lists; the callbacks rebuild the lists from the pairs and read the pairs back from them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A dictionary that JsonUtility can save: before serializing, its pairs are copied into two serialized
    /// lists; after deserializing, they are read back from them. Both steps may run more than once.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : ISerializationCallbackReceiver
    {
        [SerializeField] private List<TKey> _keys = new List<TKey>();
        [SerializeField] private List<TValue> _values = new List<TValue>();

        private Dictionary<TKey, TValue> _dictionary;

        private Dictionary<TKey, TValue> dictionary
        {
            get { return _dictionary ?? (_dictionary = new Dictionary<TKey, TValue>()); }
        }

        public TValue this[TKey key]
        {
            get { return dictionary[key]; }
            set { dictionary[key] = value; }
        }

        public void Add(TKey key, TValue value)
        {
            // Add throws on a duplicate key, whereas the indexer setter overwrites it and the
            // indexer getter throws on a missing key.
            dictionary.Add(key, value);
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public void OnBeforeSerialize()
        {
            // Null lists are replaced, and both lists are cleared, so a repeated save leaves no
            // stale pairs.
            _keys = _keys ?? new List<TKey>();
            _values = _values ?? new List<TValue>();
            _keys.Clear();
            _values.Clear();
            foreach (KeyValuePair<TKey, TValue> pair in dictionary)
            {
                _keys.Add(pair.Key);
                _values.Add(pair.Value);
            }
        }

        public void OnAfterDeserialize()
        {
            // Clearing first means a repeated load replaces the pairs rather than merging with
            // them.
            dictionary.Clear();
            if (_keys == null || _values == null)
            {
                return;
            }

            // Keys and values pair by position, and the longer list's extra items are dropped: 3
            // keys and 2 values give 2 pairs.
            int count = Math.Min(_keys.Count, _values.Count);
            for (int i = 0; i < count; i++)
            {
                if (_keys[i] != null)
                {
                    // Null keys are skipped, and a key listed twice keeps its last value.
                    dictionary[_keys[i]] = _values[i];
                }
            }
        }
    }
}
