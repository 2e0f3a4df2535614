using System;
using Microsoft.Win32;
using System.Threading;

namespace JaldeMex.SutBrick
{
    /// <summary>
    /// handles reading the correct value of Improvement Program registry settings 
    /// and documenting it to clients via static property and informing via event on change
    /// </summary>
    public static class ImprovementProgramWatcher
    {
        /// <summary>
        /// Backing delegate for the event; the add and remove accessors swap it atomically instead
        /// of taking a lock.
        /// </summary>
        private static EventHandler<SutUploadAllowedChangedEventArgs> m_sutUploadAllowedChanged = null;

        /// <summary>
        /// registry setting for Improvement Program determines whether SUT uploads are allowed
        /// modified only from within this class but publicly visible
        /// </summary>
        public static bool IsSutUploadAllowed { get; private set; } 

        /// <summary>
        /// for clients to register to event of changed value of IsSutUploadAllowed
        /// </summary>
        public static event EventHandler<SutUploadAllowedChangedEventArgs> SutUploadAllowedChanged
        {
            add
            {
                EventHandler<SutUploadAllowedChangedEventArgs> prevHandler;
                EventHandler<SutUploadAllowedChangedEventArgs> newHandler = value;
                // Lock-free update: combine with the delegate read in this pass, and retry if
                // another thread replaced the field before the swap.
                do
                {
                    prevHandler = m_sutUploadAllowedChanged;
                    newHandler = (EventHandler<SutUploadAllowedChangedEventArgs>)Delegate.Combine(prevHandler, value);
                } 
                while (Interlocked.CompareExchange(ref m_sutUploadAllowedChanged, newHandler, prevHandler) != prevHandler);
            }
            remove
            {
                EventHandler<SutUploadAllowedChangedEventArgs> prevHandler;
                EventHandler<SutUploadAllowedChangedEventArgs> newHandler = value;
                // Same compare-and-swap loop as add; removing a handler that is not registered
                // leaves the list unchanged.
                do
                {
                    prevHandler = m_sutUploadAllowedChanged;
                    newHandler = (EventHandler<SutUploadAllowedChangedEventArgs>)Delegate.Remove(prevHandler, value);
                } 
                while (Interlocked.CompareExchange(ref m_sutUploadAllowedChanged, newHandler, prevHandler) != prevHandler);
            }
        }

        /// <summary>
        /// The first read runs without raising the event, because no client can have subscribed
        /// before the type is initialised.
        /// </summary>
        static ImprovementProgramWatcher()
        {
            RefreshSutUploadAllowed(false);
        }

        /// <summary>
        /// Clients are only notified when the value actually flips, so calling this every 20
        /// seconds raises no repeated events.
        /// </summary>
        internal static void RefreshSutUploadAllowed(bool informClientsOnChange = true)
        {
            bool oldValue = IsSutUploadAllowed;
            IsSutUploadAllowed = IsSutUploadAllowedInternal();
            if (informClientsOnChange && IsSutUploadAllowed != oldValue)
            {
                // copy to a temporary variable to be thread-safe
                var handler = m_sutUploadAllowedChanged;
                // An exception from any handler is logged and swallowed so it cannot stop the
                // background queue thread that calls this method.
                try
                {
                    if (handler != null)
                    {
                        // The sender is null because the event is static.
                        handler(null, new SutUploadAllowedChangedEventArgs(IsSutUploadAllowed));
                    }
                }
                catch (Exception ex)
                {
                    SutBrick.Logger.Error("RefreshSutUploadAllowed: exception when calling handler: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Public only so tests can force a re-read; production code refreshes from the queue
        /// thread.
        /// </summary>
        public static void RefreshSutUploadAllowedForUnitTestsOnly(bool informClientsOnChange = true)
        {
            RefreshSutUploadAllowed(informClientsOnChange);
        }

        /// <summary>
        /// must only be called periodically e.g. by a thread !
        /// </summary>
        private static bool IsSutUploadAllowedInternal()
        {
            bool retVal = false;
            string valueInRegistry = "false";
            // Per-user setting, so each Windows user's opt-out applies only to that user's
            // processes.
            const string regKey = @"HKEY_CURRENT_USER\Software\JaldeMex\Software Update\Persistent";
            const string regValue = "ImprovementProgram";
            try
            {
                // value is not present always - default to true value
                // value 'false' means that the user has disabled the Improvement program.
                // Internet access allowed for SUT data upload is restricted in this case.
                valueInRegistry = (string)Registry.GetValue(regKey, regValue, "true");
                // GetValue returns null when the key itself is missing, and the default only
                // applies when the value is missing, so both cases mean the user has not opted
                // out.
                if(valueInRegistry == null)
                {
                    valueInRegistry = "true";
                }
            }
            catch (Exception ex)
            {
                Logger.Error("IsSutUploadAllowedInternal: exception when reading registry: " + ex.Message);
                // A failed registry read is treated as an opt-out, so uploads stop rather than go
                // ahead on an unknown setting.
                valueInRegistry = "false";
            }
            bool localResult;
            // Any text that is not "true" or "false" (case-insensitive) leaves retVal false, so an
            // unparseable value also blocks uploads.
            if (bool.TryParse(valueInRegistry, out localResult))
            {
                retVal = localResult;
            }
            return retVal;
        }
    }
}
