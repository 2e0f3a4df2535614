/*
 * Adds no fields of its own to AuditEventModel. UpdateEvent only calls the base fill and allocates
 * an empty handle holder, so the events it fills carry just the inherited audit fields.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 32758, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryConfigurationChangeEventModel : AuditEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditHistoryConfigurationChangeEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditHistoryConfigurationChangeEventModel(AuditHistoryConfigurationChangeEventModel template) : base(template)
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
            // Everything written into the event comes from this call.
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                // The holder class has no members, so creating it changes nothing in the event.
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
