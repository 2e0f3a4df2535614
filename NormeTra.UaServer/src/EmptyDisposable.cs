/*
 * A shared do-nothing disposable, handed out where callers must dispose something but nothing
 * needs releasing.
 */
using System;

namespace NormeTra.UaServer
{
    internal class EmptyDisposable : IDisposable
    {
        private EmptyDisposable()
        {

        }

        public void Dispose()
        {

        }

        public static IDisposable Instance { get; } = new EmptyDisposable();
    }
}
