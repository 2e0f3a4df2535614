using System;
using NormeTra.UaBase;
using NormeTra.UaServer;
namespace NormeTra.UaServer
{
    #region ReferenceDescription Class
    #if ((!OPCUA_EXCLUDE_ReferenceDescription) && (!OPCUA_EXCLUDE_ReferenceDescription_9999))
    /// <summary>
    /// A variable that holds a reference description.
    /// </summary>
    [UaTypeDefinition(
        NodeId = 32657u,
        NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class ReferenceDescriptionVariableModel : BaseDataVariableModel
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ReferenceDescriptionVariableModel()
        :
            this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of a Model Designer node.
        /// </summary>
        /// <param name="template">A model node with instance declaration information.</param>
        /// <param name="dummy">A dummy argument used to differentiate constructors.</param>
        public ReferenceDescriptionVariableModel(ReferenceDescriptionVariableModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            if (template != null && template.ReferenceRefinement != null)
            {
                ReferenceRefinement = template.ReferenceRefinement.Clone() as ReferenceListEntryDataType[];
            }
        }
        /// <summary>
        /// Gets or sets the data type encoded by the Value attribute
        /// of the variable.
        /// </summary>
        [UaInstanceDeclaration(
            IsValue = true,
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public new ReferenceDescriptionDataType Value
        {
            get
            {
                return (ReferenceDescriptionDataType)base.Value;
            }
        
            set
            {
                base.Value = value;
            }
        }
        #region ReferenceRefinement Property
        private ReferenceListEntryDataType[] m_ReferenceRefinement;
        /// <summary>
        /// A description for the ReferenceRefinement Property.
        /// </summary>
        /// <value>Type: 0:ReferenceListEntry</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public ReferenceListEntryDataType[] ReferenceRefinement
        {
            get
            {
                return m_ReferenceRefinement;
            }

            set
            {
                SetField(ref m_ReferenceRefinement, value, "ReferenceRefinement");
            }
        }
        #endregion
    }
    #endif
    #endregion
}
