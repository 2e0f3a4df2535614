namespace ReviewerServices.PushServices
{
    /// <summary>
    /// Pushes the files the collection puts in the inbox to the web service, one pass per
    /// PushFiles call.
    /// </summary>
    public interface IPushService
    {
        /// <summary>
        /// Prepares a run; false when pushing cannot start.
        /// </summary>
        bool Start();

        void Stop();

        void PushFiles();

        /// <summary>
        /// True when the web service runs on this machine, so it can take files from the fast
        /// inbox itself.
        /// </summary>
        bool ApiSpaServiceIsLocal();
    }
}
