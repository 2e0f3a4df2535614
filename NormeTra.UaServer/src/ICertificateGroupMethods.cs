namespace NormeTra.UaServer
{
    #region ICertificateGroupMethods Interface
    /// <summary>
    /// An interface to an object that implements the standard certificate group methods.
    /// </summary>
    public interface ICertificateGroupMethods
    {
        /// <summary>
        /// Called when the GetRejectedList method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Certificates">The Certificates.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode GetRejectedList(
            RequestContext context,
            CertificateGroupModel model,
            out byte[][] Certificates);
    }
    #endregion

}
