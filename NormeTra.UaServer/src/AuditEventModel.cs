/*
 * Holds the common audit fields: action timestamp, client audit entry id, client user id, server
 * id and a boolean status. It fills them into a GenericEvent for its subclasses. The copy
 * constructor copies value fields directly and clones the strings. UpdateEvent runs the
 * BaseEventModel fill first. It then walks the five fields in a fixed order, creating each handle
 * once and setting a value only for subscribed fields. Subclasses call this method before adding
 * their own fields. Each class keeps its own private handle holder, so these handles never mix
 * with a subclass's.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 2052, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditEventModel : BaseEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditEventModel(AuditEventModel template) : base(template)
        {
            // The template's holder is reused by reference, so handles created through the
            // template or the copy serve both.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;

            if (template != null)
            {
                // DateTime is a value type and is copied by assignment, as is Status below.
                ActionTimeStamp = template.ActionTimeStamp;
                // A null id stays null. Otherwise String.Clone returns the same immutable string,
                // so the text is shared.
                ClientAuditEntryId = (template.ClientAuditEntryId == null)?null:template.ClientAuditEntryId.Clone() as string;
                ClientUserId = (template.ClientUserId == null)?null:template.ClientUserId.Clone() as string;
                ServerId = (template.ServerId == null)?null:template.ServerId.Clone() as string;
                Status = template.Status;
            }
        }
        #endregion
        #region Child Accessors

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.DateTime ActionTimeStamp
        {
            get {return m_ActionTimeStamp;}
            set {SetField(ref m_ActionTimeStamp, value, "ActionTimeStamp");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ClientAuditEntryId
        {
            get {return m_ClientAuditEntryId;}
            set {SetField(ref m_ClientAuditEntryId, value, "ClientAuditEntryId");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ClientUserId
        {
            get {return m_ClientUserId;}
            set {SetField(ref m_ClientUserId, value, "ClientUserId");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ServerId
        {
            get {return m_ServerId;}
            set {SetField(ref m_ServerId, value, "ServerId");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool Status
        {
            get {return m_Status;}
            set {SetField(ref m_Status, value, "Status");}
        }
        #endregion
        #region Public Methods
        
        /// <summary>
        /// Updates the event context.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            // The base class sets its fields before any audit field is touched.
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }
            
            // Zero means this handle was never requested; after the first call the stored number
            // is reused on every update.
            if (m_FieldHandles.ActionTimeStamp == 0)
            {
                m_FieldHandles.ActionTimeStamp = e.Manager.CreateFieldHandle("ActionTimeStamp");
            }
            
            // Every field is checked on its own, so an event can carry, say, only ClientUserId and
            // Status.
            if (e.Manager.IsSubscribed(m_FieldHandles.ActionTimeStamp))
            {
                e.Set(m_FieldHandles.ActionTimeStamp, ActionTimeStamp);
            }
            
            if (m_FieldHandles.ClientAuditEntryId == 0)
            {
                m_FieldHandles.ClientAuditEntryId = e.Manager.CreateFieldHandle("ClientAuditEntryId");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.ClientAuditEntryId))
            {
                e.Set(m_FieldHandles.ClientAuditEntryId, ClientAuditEntryId);
            }
            
            if (m_FieldHandles.ClientUserId == 0)
            {
                m_FieldHandles.ClientUserId = e.Manager.CreateFieldHandle("ClientUserId");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.ClientUserId))
            {
                e.Set(m_FieldHandles.ClientUserId, ClientUserId);
            }
            
            if (m_FieldHandles.ServerId == 0)
            {
                m_FieldHandles.ServerId = e.Manager.CreateFieldHandle("ServerId");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.ServerId))
            {
                e.Set(m_FieldHandles.ServerId, ServerId);
            }
            
            if (m_FieldHandles.Status == 0)
            {
                m_FieldHandles.Status = e.Manager.CreateFieldHandle("Status");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.Status))
            {
                e.Set(m_FieldHandles.Status, Status);
            }
        }
        #endregion

        #region Field Handle Class
        
        /// <summary>
        /// One int per audit field, each starting at zero until its handle is created.
        /// </summary>
        private class FieldHandle
        {
            public int ActionTimeStamp;
            public int ClientAuditEntryId;
            public int ClientUserId;
            public int ServerId;
            public int Status;
        }
        #endregion

        #region Private Members

        private System.DateTime m_ActionTimeStamp;

        private string m_ClientAuditEntryId;

        private string m_ClientUserId;

        private string m_ServerId;

        private bool m_Status;

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
