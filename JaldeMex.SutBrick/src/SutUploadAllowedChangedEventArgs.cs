using System;

namespace JaldeMex.SutBrick
{
    /// <summary>
    /// provides information about the state of Improvement program in personal settings
    /// </summary>
    public class SutUploadAllowedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// User preferences for participating in the improvement program
        /// </summary>
        public bool UploadAllowed { get; private set; }
        /// <summary>
        /// Holds the new value of IsSutUploadAllowed as read when the event was raised.
        /// </summary>
        public SutUploadAllowedChangedEventArgs(bool uploadAllowed)
        {
            UploadAllowed = uploadAllowed;
        }
    }
}
