/*
 * Maps keys to disposables under one lock and owns every stored value: a value that is replaced,
 * removed or left in the map at Dispose is disposed. Each Dispose call is made after the lock is
 * released, so a value's Dispose never runs while the lock is held. After Dispose the dictionary
 * field is null, and Set and Remove treat that as the disposed state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeTra.UaServer
{
    internal class DictionaryDisposable<TKey> : IDisposable
    {
        private readonly object m_lock = new object();

        private Dictionary<TKey, IDisposable> m_dictionary = new Dictionary<TKey, IDisposable>();

        public TKey[] Keys
        {
            get
            {
                lock (m_lock)
                {
                    return m_dictionary.Keys.ToArray();
                }
            }
        }

        public void Set(TKey key, IDisposable value)
        {
            IDisposable existingValue;
            lock (m_lock)
            {
                if (m_dictionary != null)
                {
                    m_dictionary.TryGetValue(key, out existingValue);
                    m_dictionary[key] = value;
                    // Setting the very same instance again under the same key throws; the map
                    // still holds that instance, and nothing is disposed.
                    if (value == existingValue)
                    {
                        throw new InvalidOperationException("Disposable was added twice to a DictionaryDisposable");
                    }
                }
                else
                {
                    // Once the map is disposed, an incoming value is disposed at once instead of
                    // being stored.
                    existingValue = value;
                }
            }

            existingValue?.Dispose();
        }

        public bool Remove(TKey key)
        {
            IDisposable disposable;
            bool result;
            lock (m_lock)
            {
                if (m_dictionary != null && m_dictionary.TryGetValue(key, out disposable))
                {
                    result = m_dictionary.Remove(key);
                }
                else
                {
                    disposable = null;
                    result = false;
                }
            }

            disposable?.Dispose();
            return result;
        }

        public void Dispose()
        {
            Dictionary<TKey, IDisposable> dictionary;
            lock (m_lock)
            {
                dictionary = m_dictionary;
                m_dictionary = null;
            }

            if (dictionary != null)
            {
                // The field was cleared under the lock before this loop, so Set or Remove calls
                // running at the same time already see the map as disposed.
                foreach (var item in dictionary.Values)
                {
                    item.Dispose();
                }
            }
        }
    }
}
