/*
 * Collects disposables in a DictionaryDisposable keyed by the disposables themselves, so adding
 * one twice throws, removing one disposes it, and adding one after Dispose disposes it at once.
 */
using System;

namespace NormeTra.UaServer
{
    internal class CompositeDisposable : IDisposable
    {
        private readonly DictionaryDisposable<IDisposable> m_dictionary = new DictionaryDisposable<IDisposable>();

        public void Add(IDisposable disposable)
        {
            m_dictionary.Set(disposable, disposable);
        }

        public bool Remove(IDisposable disposable)
        {
            return m_dictionary.Remove(disposable);
        }

        public void Dispose()
        {
            m_dictionary.Dispose();
        }
    }
}
