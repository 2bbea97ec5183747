using System;
using System.Collections.Generic;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Simple encapsulation for any data that we need to store quick searching access for by a Key and an array of
    /// of instances. You will add new functionality here as we need it...
    /// </summary>
    /// <typeparam name="K"></typeparam>
    /// <typeparam name="T"></typeparam>
    public class InstWrapper<K, T>
    {
        List<T> _list;
        Dictionary<K, T> _map;

        Func<T, K> _getKeyFunc;
        Action<T, T> _overwriteFunc;

        /// <summary>
        /// Constructor that builds the list and map from an array, knows
        /// how to generate a key from an instance and overwrite one instance with a new one
        /// </summary>
        /// <param name="arr"></param>
        /// <param name="getKeyFunc"></param>
        public InstWrapper(T[] arr, Func<T, K> getKeyFunc, Action<T, T> overwriteFunc)
        {
            _getKeyFunc = getKeyFunc;
            _overwriteFunc = overwriteFunc;

            _list = new List<T>(arr);
            _map = new Dictionary<K, T>();

            for (int i = 0; i < _list.Count; i++)
            {
                var entry = _list[i];
                var entryKey = _getKeyFunc(entry);

                if (!_map.ContainsKey(entryKey))
                {
                    _map.Add(entryKey, entry);
                }
            }
        }

        /// <summary>
        /// Get the instance stored for a key, or the default if there is none
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public T GetInst(K id)
        {
            // For a missing key this returns default(T), which is null for the class types stored
            // here; callers must check for it.
            var val = default(T);
            _map.TryGetValue(id, out val);

            return val;
        }

        /// <summary>
        /// This returns the entire contents of the instance in a new list that may be iterated upon
        /// </summary>
        /// <returns></returns>
        public List<T> GetList()
        {
            // A copy is returned, so callers can add or remove while iterating without corrupting
            // the wrapper.
            return new List<T>(_list);
        }

        /// <summary>
        /// How many elements
        /// </summary>
        /// <returns></returns>
        public int NumElements()
        {
            return _list.Count;
        }

        /// <summary>
        /// Add an instance, optionally overwriting an existing one with the same key
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="overwrite"></param>
        public void AddInst(T inst, bool overwrite = false)
        {
            K key = _getKeyFunc(inst);
            if (!_map.ContainsKey(key))
            {
                _map.Add(key, inst);
                _list.Add(inst);
            }
            else
            {
                if (overwrite)
                {
                    T existingInst = _map[key];
                    _overwriteFunc(existingInst, inst);
                }
            }
        }

        /// <summary>
        /// Remove an inst
        /// </summary>
        /// <param name="inst"></param>
        public void RemoveInst(T inst)
        {
            K key = _getKeyFunc(inst);
            T stored;
            if (_map.TryGetValue(key, out stored))
            {
                _map.Remove(key);
                // Removes the instance stored for this key from the list, so the list and map stay
                // in step even if inst is a different object with the same key.
                _list.Remove(stored);
            }
        }

        /// <summary>
        /// Remove an instance by looking up its key
        /// </summary>
        /// <param name="key"></param>
        public bool RemoveByKey(K key)
        {
            var inst = default(T);
            if (_map.TryGetValue(key, out inst))
            {
                _map.Remove(key);
                // The stored instance is removed from the list, so the list and map stay in step
                // even when callers only hold the key.
                _list.Remove(inst);

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// See if the wrapper is holding on to a value for the supplied key already
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public bool TryGetValue(K key, out T val)
        {
            return _map.TryGetValue(key, out val);
        }

        /// <summary>
        /// See if this wrapper holds a certain key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(K key)
        {
            return _map.ContainsKey(key);
        }
    }
}
