namespace NormeTra.UaServer
{
    #region IKeyCredentialConfigurationFolderMethods Interface
    /// <summary>
    /// An interface to an object that implements the methods used to create credentials from a folder.
    /// </summary>
    public interface IKeyCredentialConfigurationFolderMethods
    {
        /// <summary>
        /// Called when the CreateCredential method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="Name">The Name.</param>
        /// <param name="ResourceUri">The ResourceUri.</param>
        /// <param name="ProfileUri">The ProfileUri.</param>
        /// <param name="EndpointUrls">The EndpointUrls.</param>
        /// <param name="CredentialNodeId">The CredentialNodeId.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode CreateCredential(
            RequestContext context,
            KeyCredentialConfigurationFolderModel model,
            System.String Name,
            System.String ResourceUri,
            System.String ProfileUri,
            System.String[] EndpointUrls,
            out NormeTra.UaBase.NodeId CredentialNodeId);
    }
    #endregion

    #region IKeyCredentialConfigurationMethods Interface
    /// <summary>
    /// An interface to an object that implements the methods used to manage credentials.
    /// </summary>
    public interface IKeyCredentialConfigurationMethods
    {
        /// <summary>
        /// Called when the DeleteCredential method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode DeleteCredential(
            RequestContext context,
            KeyCredentialConfigurationModel model);

        /// <summary>
        /// Called when the GetEncryptingKey method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="CredentialId">The CredentialId.</param>
        /// <param name="RequestedSecurityPolicyUri">The RequestedSecurityPolicyUri.</param>
        /// <param name="PublicKey">The PublicKey.</param>
        /// <param name="RevisedSecurityPolicyUri">The RevisedSecurityPolicyUri.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode GetEncryptingKey(
            RequestContext context,
            KeyCredentialConfigurationModel model,
            System.String CredentialId,
            System.String RequestedSecurityPolicyUri,
            out byte[] PublicKey,
            out System.String RevisedSecurityPolicyUri);

        /// <summary>
        /// Called when the UpdateCredential method is invoked.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="model">The model.</param>
        /// <param name="CredentialId">The CredentialId.</param>
        /// <param name="CredentialSecret">The CredentialSecret.</param>
        /// <param name="CertificateThumbprint">The CertificateThumbprint.</param>
        /// <param name="SecurityPolicyUri">The SecurityPolicyUri.</param>
        /// <returns>Any error.</returns>
        NormeTra.UaBase.StatusCode UpdateCredential(
            RequestContext context,
            KeyCredentialConfigurationModel model,
            System.String CredentialId,
            byte[] CredentialSecret,
            System.String CertificateThumbprint,
            System.String SecurityPolicyUri);
    }
    #endregion




}
