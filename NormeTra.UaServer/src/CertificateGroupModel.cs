/*
 * Models a server certificate group as an object node, with a copy constructor that clones its
 * settings from a template. Method calls on the node go from GetMethodDispatcher to
 * DispatchMethod. DispatchMethod hands them to the ICertificateGroupMethods found in
 * CertificateGroupMethods or, failing that, on the model itself. Only GetRejectedList is served,
 * and its certificates come back as the first output argument.
 */
using System.Collections.Generic;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A certificate group in the server.
    /// </summary>
    /// <exclude/>
    [NormeTra.UaBase.UaTypeDefinitionAttribute(NodeId=12555u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class CertificateGroupModel : BaseObjectModel, IMethodDispatcher
    {
        public NormeTra.UaBase.CertificateGroup Group { get; set; }

        public CertificateGroupModel()
        :
            this(null, null)
        {
            // Intentionally left blank.
        }

        public CertificateGroupModel(CertificateGroupModel template, NormeTra.UaBase.DummyArgument dummy = null)
        :
            base(template, null)
        {
            // Without a template only TrustList is created, so the alarms and CertificateTypes
            // stay null.
            if (template == null)
            {
                TrustList = new TrustListModel();
                return;
            }

			// Alarms are copied only when the template has them, so an absent alarm stays absent
			// in the copy.
			if (template.CertificateExpired != null) { CertificateExpired = new CertificateExpirationAlarmModel(template.CertificateExpired); }
            // Clone gives the copy its own array, so later changes to one array do not show in the
            // other; the NodeId entries themselves are shared.
            CertificateTypes = template.CertificateTypes == null ? null : template.CertificateTypes.Clone() as NormeTra.UaBase.NodeId[];
            TrustList = new TrustListModel(template.TrustList, null);
			if (template.TrustListOutOfDate != null) { TrustListOutOfDate = new TrustListOutOfDateAlarmModel(template.TrustListOutOfDate); }
        }

        #region Public Properties

        /// <summary>
        /// An alarm which indicates that a certificase has expired.
        /// </summary>
        /// <exclude/>
        [NormeTra.UaBase.UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
        public CertificateExpirationAlarmModel CertificateExpired { get; set; }

        /// <summary>
        /// A list of certificate types supported used by server.
        /// </summary>
        /// <exclude/>
        [NormeTra.UaBase.UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
        public NormeTra.UaBase.NodeId[] CertificateTypes { get { return m_CertificateTypes; } set { SetField(ref m_CertificateTypes, value, "CertificateTypes"); } }
        
        /// <summary>
        /// Access to the certificates managed by a server.
        /// </summary>
        /// <exclude/>
        [NormeTra.UaBase.UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
        public TrustListModel TrustList { get; set; }

        /// <summary>
        /// An alarm which indicates that the Trust List requires updating.
        /// </summary>
        /// <exclude/>
        [NormeTra.UaBase.UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
        public TrustListOutOfDateAlarmModel TrustListOutOfDate { get; set; }
        #endregion
        #region Private Fields
        /// <summary>
        /// Backing store for CertificateTypes, written only through SetField with the property
        /// name.
        /// </summary>
        private NormeTra.UaBase.NodeId[] m_CertificateTypes;
        #endregion
        #region IMethodDispatcher Members

        /// <remarks />
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NormeTra.UaBase.NodeId objectId, NormeTra.UaBase.NodeId methodId)
        {
            // Every object and method id gets the same handler, and DispatchMethod picks the
            // method by its declaration id.
            return this.DispatchMethod;
        }

        /// <remarks />
        public virtual NormeTra.UaBase.StatusCode DispatchMethod(
            RequestContext context, 
            MethodHandle methodHandle,
            IList<NormeTra.UaBase.Variant> inputArguments,
            List<NormeTra.UaBase.StatusCode> inputArgumentResults, 
            List<NormeTra.UaBase.Variant> outputArguments)
        {
            // An assigned CertificateGroupMethods wins; otherwise the model itself is used if a
            // subclass implements ICertificateGroupMethods.
            var methods = this.CertificateGroupMethods ?? this as ICertificateGroupMethods;

            if (methods == null)
            {
                // Having no implementation at all is reported as access denied rather than as an
                // unknown method.
                return NormeTra.UaBase.StatusCodes.BadUserAccessDenied;
            }
            
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.CertificateGroupType_GetRejectedList)
            {
                byte[][] certificates;
                // outputArguments[0] is written only on a good status. It must already exist in
                // the list, because a List indexer cannot add an entry.
                var error = methods.GetRejectedList(context, this, out certificates);
                if (error.IsGood())
                {
                    outputArguments[0] = new NormeTra.UaBase.Variant((IEnumerable<byte[]>)certificates);
                }
                return error;
            }

            // Any other method id on this object is rejected.
            return NormeTra.UaBase.StatusCodes.BadMethodInvalid;
        }
        #endregion
        #region ICertificateGroup Members

        /// <remarks />
        public ICertificateGroupMethods CertificateGroupMethods { get; set; }
        #endregion
    }
}
