/*
 * Declares the connection model's exposed node members, each tagged as an instance declaration in
 * the standard OPC UA namespace. ConnectionProperties and PublisherId have explicit backing fields
 * and assign through the inherited SetField helper. Address, Diagnostics, Status,
 * TransportProfileUri and TransportSettings are plain auto-properties that the constructors and
 * Update assign directly.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    using NormeTra.UaBase;
    using KeyValuePair = NormeTra.UaBase.KeyValuePair;

    #endregion //Using Directives

    public partial class PubSubConnectionModel
    {
        #region Public Fields

        /// <summary>
        /// Backing store for ConnectionProperties; it holds whole arrays that are replaced on each
        /// assignment, and is null when the configuration carried no properties.
        /// </summary>
        private KeyValuePair[] m_ConnectionProperties;

        /// <summary>
        /// Kept as Object so any publisher id value fits; CreateConnection casts it to Variant and
        /// ToDataType wraps it in one.
        /// </summary>
        private Object m_PublisherId;

        #endregion //Public Fields

        #region Public Properties

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NetworkAddressModel Address { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public KeyValuePair[] ConnectionProperties
        {
            get { return m_ConnectionProperties; }
            // Goes through SetField rather than a direct write, so a new array passes through the
            // same base-class path as PublisherId.
            set { SetField<KeyValuePair[]>(ref m_ConnectionProperties, value); }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PubSubDiagnosticsConnectionModel Diagnostics { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Object PublisherId
        {
            get { return m_PublisherId; }
            set { SetField<Object>(ref m_PublisherId, value); }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PubSubStatusModel Status { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public SelectionListModel<string> TransportProfileUri { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ConnectionTransportModel TransportSettings { get; set; }
        #endregion //Public Properties
    }
}
