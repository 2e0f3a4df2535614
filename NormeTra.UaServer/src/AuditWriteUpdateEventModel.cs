#pragma warning disable 1591

using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditWriteUpdateEventModel Class

    /// <summary>
    /// The Event model for the AuditWriteUpdateEventType
    /// </summary>
	[UaTypeDefinition(NodeId = 2100, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditWriteUpdateEventModel : AuditUpdateEventModel
    {
        #region Properties

        /// <summary>
        /// The AttributeId field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public UInt32 AttributeId
        {
            get { return m_AttributeId; }
            set { SetField<UInt32>(ref m_AttributeId, value, "AttributeId"); }
        }

        /// <summary>
        /// The IndexRange field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string IndexRange
        {
            get { return m_IndexRange; }
            set { SetField<string>(ref m_IndexRange, value, "IndexRange"); }
        }

        /// <summary>
        /// The NewValue field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public object NewValue
        {
            get { return m_NewValue; }
            set { SetField<object>(ref m_NewValue, value, "NewValue"); }
        }

        /// <summary>
        /// The OldValue field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public object OldValue
        {
            get { return m_OldValue; }
            set { SetField<object>(ref m_OldValue, value, "OldValue"); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public AuditWriteUpdateEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the object with the specified values.
        /// </summary>
        public AuditWriteUpdateEventModel(AuditWriteUpdateEventModel template) : base(template)
        {
            // The handle cache is shared by reference with the template, so the first copy to
            // resolve a name saves the lookup for all others.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            if (template != null)
            {
                AttributeId = template.AttributeId;
                // Strings are immutable, so Clone here returns the same instance; null stays null.
                IndexRange = (template.IndexRange == null)?null:(string)template.IndexRange.Clone();
                // NewValue is an arbitrary object and is copied by reference, so the copy and
                // template share it.
                NewValue = (template.NewValue == null)?null:template.NewValue;
                // OldValue is shared with the template the same way; the null test yields the same
                // result as plain assignment.
                OldValue = (template.OldValue == null)?null:template.OldValue;
            }
        }
        #endregion

        #region Event Administration Methods
        /// <summary>
        /// Updates the specified event.
        /// </summary>
        /// <remarks>
        /// This method initializes the event (if needed) or refreshes it with the latest values.
        /// </remarks>
        public override void UpdateEvent(GenericEvent e)
        {
            // update fields defined by base class.
            base.UpdateEvent(e);

            // initialize field handles if first access.
            if (m_FieldHandles == null)
            {
                // Created on first update when no template supplied a cache.
                m_FieldHandles = new FieldHandle();
            }

            // Update the value of the AttributeId field.
            if (m_FieldHandles.AttributeId == 0)
            {
                // Zero means the handle has not been created; the manager lookup runs only once.
                m_FieldHandles.AttributeId = e.Manager.CreateFieldHandle("AttributeId");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.AttributeId))
            {
                // AttributeId is a UInt32 and is converted directly into a Variant.
                e.Set(m_FieldHandles.AttributeId, (Variant)AttributeId);
            }

            // Update the value of the IndexRange field.
            if (m_FieldHandles.IndexRange == 0)
            {
                m_FieldHandles.IndexRange = e.Manager.CreateFieldHandle("IndexRange");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.IndexRange))
            {
                e.Set(m_FieldHandles.IndexRange, (Variant)IndexRange);
            }

            // Update the value of the NewValue field.
            if (m_FieldHandles.NewValue == 0)
            {
                m_FieldHandles.NewValue = e.Manager.CreateFieldHandle("NewValue");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.NewValue))
            {
                // NewValue may hold any type, so it is wrapped through the general Variant
                // constructor rather than a typed cast.
                e.Set(m_FieldHandles.NewValue, new Variant(NewValue));
            }

            // Update the value of the OldValue field.
            if (m_FieldHandles.OldValue == 0)
            {
                m_FieldHandles.OldValue = e.Manager.CreateFieldHandle("OldValue");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.OldValue))
            {
                e.Set(m_FieldHandles.OldValue, new Variant(OldValue));
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Handles start at zero, read as not yet created.
        /// </summary>
        private class FieldHandle
        {
            public int AttributeId;
            public int IndexRange;
            public int NewValue;
            public int OldValue;
        }
        private UInt32 m_AttributeId;
        private string m_IndexRange;
        private object m_NewValue;
        private object m_OldValue;
        private FieldHandle m_FieldHandles;
	#endregion
    }
	#endregion
}
#pragma warning restore 1591
