/*
 * A shared base for the node and reference add/delete audit models. It adds nothing beyond
 * AuditEventModel: UpdateEvent calls the base fill and creates an empty handle holder. Its
 * subclasses then place their own item arrays on top.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 2090, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditNodeManagementEventModel : AuditEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditNodeManagementEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditNodeManagementEventModel(AuditNodeManagementEventModel template) : base(template)
        {
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
        }
        #endregion
        #region Public Methods
        
        /// <summary>
        /// Updates the event context.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);

            // With an empty holder, this instance writes no extra fields and leaves the event as
            // the base filled it.
            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }
        }
        #endregion

        #region Field Handle Class
        
        private class FieldHandle
        {
        }
        #endregion

        #region Private Members

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
