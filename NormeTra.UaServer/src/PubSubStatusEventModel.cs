/*
 * Describes a PubSub status event with a connection id, a group id and a state, and serves as the
 * base for the communication-failure and transport-limits events. Copying from a template clones
 * the two NodeIds and takes State by value. UpdateEvent calls SystemEventModel's version first,
 * then handles ConnectionId, GroupId and State in that order. Each handle is created lazily on
 * first use, and each field is set only when it is subscribed.
 */
#region Using Directives

using System;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region PubSubStatusEventModel Class
    /// <summary>
    /// The model of an event reporting a PubSub status.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 15535)]
    public class PubSubStatusEventModel : SystemEventModel
    {
        #region Models
        /// <summary>
        /// The identifier of a PubSubConnection.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public NodeId ConnectionId
        {
            get
            {
                return m_ConnectionId;
            }

            set
            {
                SetField(ref m_ConnectionId, value, "ConnectionId");
            }
        }

        /// <summary>
        /// The identifier of a PubSubGroup.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public NodeId GroupId
        {
            get
            {
                return m_GroupId;
            }

            set
            {
                SetField(ref m_GroupId, value, "GroupId");
            }
        }

        /// <summary>
        /// The current PubSub State.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public PubSubState State
        {
            get
            {
                return m_State;
            }

            set
            {
                SetField(ref m_State, value, "State");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public PubSubStatusEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public PubSubStatusEventModel(PubSubStatusEventModel template) 
        :
            base(template)
        {
            // The holder is shared with the template by reference rather than duplicated. A handle
            // resolved later through either instance therefore serves both, and a null means this
            // instance creates its holder on first UpdateEvent.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            
            if (template != null)
            {
                // Clone is called only on a non-null id, so a null id stays null instead of
                // throwing. The copy holds the object Clone returns rather than the template's
                // reference, and the as cast yields null if that object is not a NodeId.
                ConnectionId = template.ConnectionId == null ? null : template.ConnectionId.Clone() as NodeId;
                GroupId = template.GroupId == null ? null : template.GroupId.Clone() as NodeId;
                // State is an enum, so plain assignment copies the value.
                State = template.State;
            }
        }
        #endregion
        
        #region Event Field Handling
        /// <summary>
        /// Updates the fields of the event.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);
            
            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }
            
            // 0 means no handle yet. The first UpdateEvent stores the handle for ConnectionId, and
            // later calls skip the lookup because the field is non-zero.
            if (m_FieldHandles.ConnectionId == 0)
            {
                m_FieldHandles.ConnectionId = e.Manager.CreateFieldHandle("ConnectionId");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.ConnectionId))
            {
                e.Set(m_FieldHandles.ConnectionId, ConnectionId);
            }
            
            if (m_FieldHandles.GroupId == 0)
            {
                m_FieldHandles.GroupId = e.Manager.CreateFieldHandle("GroupId");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.GroupId))
            {
                e.Set(m_FieldHandles.GroupId, GroupId);
            }
            
            if (m_FieldHandles.State == 0)
            {
                m_FieldHandles.State = e.Manager.CreateFieldHandle("State");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.State))
            {
                // The enum is cast to Int32, so the event receives the integer value of the
                // PubSubState rather than the enum type.
                e.Set(m_FieldHandles.State, (Int32)State);
            }
            
        }
        #endregion
        
        #region FieldHandle Class
        /// <summary>
        /// Holds one int handle per field declared by this class; all three start at 0 and are
        /// filled in on the first UpdateEvent.
        /// </summary>
        private class FieldHandle
        {
            public int ConnectionId;
            public int GroupId;
            public int State;
        }
        #endregion

        #region Private Fields
        private NodeId m_ConnectionId;
        private NodeId m_GroupId;
        private PubSubState m_State;
        private FieldHandle m_FieldHandles;
        #endregion
    }
#endregion
}
