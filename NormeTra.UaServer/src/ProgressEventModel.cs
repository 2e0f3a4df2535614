/*
 * Models a progress event that carries an application Context and a ushort Progress counter on top
 * of the base event fields. Constructing from a template copies both values and reuses the
 * template's handle holder. UpdateEvent calls the base first and then handles Context and Progress
 * in turn. For each one it creates the handle lazily and sets the field only when it is
 * subscribed.
 */
#region Using Directives

using System;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region ProgressEventModel Class
    /// <summary>
    /// The model of an event reporting the progress of an operation.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 11436)]
    public class ProgressEventModel : BaseEventModel
    {
        #region Models
        /// <summary>
        /// The unique identifier for an application context.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public object Context
        {
            get
            {
                return m_Context;
            }

            set
            {
                SetField(ref m_Context, value, "Context");
            }
        }

        /// <summary>
        /// The progress counter.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ushort Progress
        {
            get
            {
                return m_Progress;
            }

            set
            {
                SetField(ref m_Progress, value, "Progress");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public ProgressEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public ProgressEventModel(ProgressEventModel template) 
        :
            base(template)
        {
            // This shares the template's holder object, not a copy of it. A handle resolved
            // through either instance is then visible to both; a null here just means the holder
            // is created on this instance's first UpdateEvent.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            
            if (template != null)
            {
                Context = template.Context;
                Progress = template.Progress;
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
            
            // 0 marks a handle not yet created. On the first call, Context is looked up by name
            // and stored; on the second call the stored non-zero value is reused with no further
            // lookup.
            if (m_FieldHandles.Context == 0)
            {
                m_FieldHandles.Context = e.Manager.CreateFieldHandle("Context");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.Context))
            {
                // Context is typed as object, so it is wrapped in a Variant before being set.
                e.Set(m_FieldHandles.Context, new Variant(Context));
            }
            
            if (m_FieldHandles.Progress == 0)
            {
                m_FieldHandles.Progress = e.Manager.CreateFieldHandle("Progress");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.Progress))
            {
                // Progress goes in as its plain ushort without a Variant wrapper. Like Context, it
                // is written only when its own handle is subscribed, so an event may carry one
                // field without the other.
                e.Set(m_FieldHandles.Progress, Progress);
            }
            
        }
        #endregion
        
        #region FieldHandle Class
        private class FieldHandle
        {
            /// <summary>
            /// Each int holds the handle for the field of the same name, and its default of 0 means
            /// it is unresolved.
            /// </summary>
            public int Context;
            public int Progress;
        }
        #endregion

        #region Private Fields
        private object m_Context;
        private ushort m_Progress;
        private FieldHandle m_FieldHandles;
        #endregion
    }
#endregion
}
