/*
 * Describes a bulk insert into a node's history as an audit event, with a start time, an end time
 * and the node id that was updated. The copy constructor copies the two timestamps and clones the
 * node id. UpdateEvent runs the AuditEventModel fill first, then goes through EndTime, StartTime
 * and UpdatedNode in that order. For each one it creates the handle the first time and writes the
 * value only when subscribed. The handle holder is private to this class and shared with any
 * template.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 32803, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryBulkInsertEventModel : AuditEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditHistoryBulkInsertEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditHistoryBulkInsertEventModel(AuditHistoryBulkInsertEventModel template) : base(template)
        {
            // A shared reference: handles cached through the template are reused here, and the
            // other way round.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;

            if (template != null)
            {
                // Both timestamps are value copies; they are not checked against each other, so
                // EndTime can come before StartTime.
                EndTime = template.EndTime;
                StartTime = template.StartTime;
                // A null node id stays null; a Clone result that is not a NodeId also becomes null
                // through the as cast.
                UpdatedNode = (template.UpdatedNode == null)?null:template.UpdatedNode.Clone() as NodeId;
            }
        }
        #endregion
        #region Child Accessors

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.DateTime EndTime
        {
            get {return m_EndTime;}
            set {SetField(ref m_EndTime, value, "EndTime");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public System.DateTime StartTime
        {
            get {return m_StartTime;}
            set {SetField(ref m_StartTime, value, "StartTime");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId UpdatedNode
        {
            get {return m_UpdatedNode;}
            set {SetField(ref m_UpdatedNode, value, "UpdatedNode");}
        }
        #endregion
        #region Public Methods
        
        /// <summary>
        /// Updates the event context.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            // The whole audit field set is filled before the three history fields below.
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }
            
            // A zero handle triggers a single CreateFieldHandle call for that field name; later
            // updates skip it.
            if (m_FieldHandles.EndTime == 0)
            {
                m_FieldHandles.EndTime = e.Manager.CreateFieldHandle("EndTime");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.EndTime))
            {
                e.Set(m_FieldHandles.EndTime, EndTime);
            }
            
            if (m_FieldHandles.StartTime == 0)
            {
                m_FieldHandles.StartTime = e.Manager.CreateFieldHandle("StartTime");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.StartTime))
            {
                e.Set(m_FieldHandles.StartTime, StartTime);
            }
            
            if (m_FieldHandles.UpdatedNode == 0)
            {
                m_FieldHandles.UpdatedNode = e.Manager.CreateFieldHandle("UpdatedNode");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.UpdatedNode))
            {
                e.Set(m_FieldHandles.UpdatedNode, UpdatedNode);
            }
        }
        #endregion

        #region Field Handle Class
        
        /// <summary>
        /// Three handles, one per history field, each zero until first requested.
        /// </summary>
        private class FieldHandle
        {
            public int EndTime;
            public int StartTime;
            public int UpdatedNode;
        }
        #endregion

        #region Private Members

        private System.DateTime m_EndTime;

        private System.DateTime m_StartTime;

        private NodeId m_UpdatedNode;

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
