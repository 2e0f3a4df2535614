/*
 * Models an event that carries an array of semantic change entries on top of the base event
 * fields. A template copy gets a cloned array and the template's handle holder. UpdateEvent calls
 * the base first, then resolves the Changes handle once and writes the array only when it is
 * subscribed.
 */
#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region SemanticChangeEventModel Class
    /// <summary>
    /// The model of an event reporting semantic changes.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 2738)]
    public class SemanticChangeEventModel : BaseEventModel
    {
        #region Models
        /// <summary>
        /// The semantic changes that occurred.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public SemanticChangeStructureDataType[] Changes
        {
            get
            {
                return m_Changes;
            }

            set
            {
                SetField(ref m_Changes, value, "Changes");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public SemanticChangeEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public SemanticChangeEventModel(SemanticChangeEventModel template) 
        :
            base(template)
        {
            // Shares the template's holder object by reference, so a handle created through either
            // instance is reused by both. A null leads to a new holder in UpdateEvent.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            
            if (template != null)
            {
                // The ?. keeps a null array null. Otherwise Array.Clone makes a new array of the
                // same elements, so replacing an element in one array leaves the other unchanged.
                // The elements themselves are not cloned here.
                Changes = template.Changes?.Clone() as SemanticChangeStructureDataType[];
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
            
            // 0 means the handle is not yet created. It is made once by name and reused on every
            // later call.
            if (m_FieldHandles.Changes == 0)
            {
                m_FieldHandles.Changes = e.Manager.CreateFieldHandle("Changes");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.Changes))
            {
                // The array is wrapped in a Variant and set only when the manager reports the
                // handle as subscribed.
                e.Set(m_FieldHandles.Changes, new Variant(Changes));
            }
            
        }
        #endregion
        
        #region FieldHandle Class
        private class FieldHandle
        {
            public int Changes;
        }
        #endregion

        #region Private Fields
        private SemanticChangeStructureDataType[] m_Changes;
        private FieldHandle m_FieldHandles;
        #endregion
    }
#endregion
}
