/*
 * Records the result of a method call for an audit event. This covers the method and object node
 * ids, the input and output argument arrays, and a status code. The copy constructor clones every
 * reference value and copies the status code directly. UpdateEvent first lets the
 * AuditClientEventModel chain fill its fields. It then handles the five fields one after another,
 * each with its own lazily created handle and its own subscription check. One field can therefore
 * be written while another is skipped.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 23926, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditClientUpdateMethodResultEventModel : AuditClientEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuditClientUpdateMethodResultEventModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AuditClientUpdateMethodResultEventModel(AuditClientUpdateMethodResultEventModel template) : base(template)
        {
            // Copies and their template share one handle holder, so the five handles are created
            // once for all of them.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;

            if (template != null)
            {
                // Both argument arrays are cloned shallowly, so the Variant elements are copied
                // along with the array.
                InputArguments = (template.InputArguments == null)?null:template.InputArguments.Clone() as Variant[];
                // NodeId.Clone goes through Object, so the as cast turns a non-NodeId result into
                // null.
                MethodId = (template.MethodId == null)?null:template.MethodId.Clone() as NodeId;
                ObjectId = (template.ObjectId == null)?null:template.ObjectId.Clone() as NodeId;
                OutputArguments = (template.OutputArguments == null)?null:template.OutputArguments.Clone() as Variant[];
                // StatusCode is assigned without cloning, unlike the reference-typed members
                // above.
                StatusCodeId = template.StatusCodeId;
            }
        }
        #endregion
        #region Child Accessors

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Variant[] InputArguments
        {
            get {return m_InputArguments;}
            set {SetField(ref m_InputArguments, value, "InputArguments");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId MethodId
        {
            get {return m_MethodId;}
            set {SetField(ref m_MethodId, value, "MethodId");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId ObjectId
        {
            get {return m_ObjectId;}
            set {SetField(ref m_ObjectId, value, "ObjectId");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Variant[] OutputArguments
        {
            get {return m_OutputArguments;}
            set {SetField(ref m_OutputArguments, value, "OutputArguments");}
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public StatusCode StatusCodeId
        {
            get {return m_StatusCodeId;}
            set {SetField(ref m_StatusCodeId, value, "StatusCodeId");}
        }
        #endregion
        #region Public Methods
        
        /// <summary>
        /// Updates the event context.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);

            // The holder is created on the first update of an instance that got none from a
            // template; its five handles all start at zero.
            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }
            
            // A zero handle means it has not been requested yet; the name string must match the
            // instance declaration.
            if (m_FieldHandles.InputArguments == 0)
            {
                m_FieldHandles.InputArguments = e.Manager.CreateFieldHandle("InputArguments");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.InputArguments))
            {
                // The argument array is cast to object and passed with a null second argument,
                // instead of using the single-argument Variant constructor as the other array
                // models do.
                e.Set(m_FieldHandles.InputArguments, new Variant((object)InputArguments, null));
            }
            
            if (m_FieldHandles.MethodId == 0)
            {
                m_FieldHandles.MethodId = e.Manager.CreateFieldHandle("MethodId");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.MethodId))
            {
                e.Set(m_FieldHandles.MethodId, MethodId);
            }
            
            if (m_FieldHandles.ObjectId == 0)
            {
                m_FieldHandles.ObjectId = e.Manager.CreateFieldHandle("ObjectId");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.ObjectId))
            {
                e.Set(m_FieldHandles.ObjectId, ObjectId);
            }
            
            if (m_FieldHandles.OutputArguments == 0)
            {
                m_FieldHandles.OutputArguments = e.Manager.CreateFieldHandle("OutputArguments");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.OutputArguments))
            {
                // Handled the same way as the input arguments; an unsubscribed field is never
                // wrapped.
                e.Set(m_FieldHandles.OutputArguments, new Variant((object)OutputArguments, null));
            }
            
            if (m_FieldHandles.StatusCodeId == 0)
            {
                m_FieldHandles.StatusCodeId = e.Manager.CreateFieldHandle("StatusCodeId");
            }
            
            if (e.Manager.IsSubscribed(m_FieldHandles.StatusCodeId))
            {
                // Each field has its own check, so the status code is set even when none of the
                // fields before it were subscribed.
                e.Set(m_FieldHandles.StatusCodeId, StatusCodeId);
            }
        }
        #endregion

        #region Field Handle Class
        
        private class FieldHandle
        {
            public int InputArguments;
            public int MethodId;
            public int ObjectId;
            public int OutputArguments;
            public int StatusCodeId;
        }
        #endregion

        #region Private Members

        private Variant[] m_InputArguments;

        private NodeId m_MethodId;

        private NodeId m_ObjectId;

        private Variant[] m_OutputArguments;

        private StatusCode m_StatusCodeId;

        private FieldHandle m_FieldHandles;
        #endregion
    }
}
