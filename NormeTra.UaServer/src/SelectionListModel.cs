using System;
using NormeTra.UaBase;
using NormeTra.UaServer;
namespace NormeTra.UaServer
{
    #region SelectionList Class
    #if ((!OPCUA_EXCLUDE_SelectionList) && (!OPCUA_EXCLUDE_SelectionList_9999))
    /// <summary>
    /// A variable that offers a list of selectable values.
    /// </summary>
    [UaTypeDefinition(
        NodeId = 16309u,
        NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class SelectionListModel : BaseDataVariableModel
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public SelectionListModel()
        :
            this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of a Model Designer node.
        /// </summary>
        /// <param name="template">A model node with instance declaration information.</param>
        /// <param name="dummy">A dummy argument used to differentiate constructors.</param>
        public SelectionListModel(SelectionListModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            if (template != null)
            {
                if (template.RestrictToList != null)
                {
                    RestrictToList = template.RestrictToList;
                }

                if (template.SelectionDescriptions != null)
                {
                    SelectionDescriptions = template.SelectionDescriptions.Clone() as LocalizedText[];
                }

                Selections = (template.Selections == null) ? null : template.Selections.Clone() as Variant[];
            }
        }
        #region RestrictToList Property
        private bool? m_RestrictToList;
        /// <summary>
        /// A description for the RestrictToList Property.
        /// </summary>
        /// <value>Type: 0:Boolean</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool? RestrictToList
        {
            get
            {
                return m_RestrictToList;
            }

            set
            {
                SetField(ref m_RestrictToList, value, "RestrictToList");
            }
        }
        #endregion
        #region SelectionDescriptions Property
        private LocalizedText[] m_SelectionDescriptions;
        /// <summary>
        /// A description for the SelectionDescriptions Property.
        /// </summary>
        /// <value>Type: 0:LocalizedText</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public LocalizedText[] SelectionDescriptions
        {
            get
            {
                return m_SelectionDescriptions;
            }

            set
            {
                SetField(ref m_SelectionDescriptions, value, "SelectionDescriptions");
            }
        }
        #endregion
        #region Selections Property
        private Variant[] m_Selections;
        /// <summary>
        /// A description for the Selections Property.
        /// </summary>
        /// <value>Type: 0:BaseDataType</value>
        [UaInstanceDeclaration(
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public Variant[] Selections
        {
            get
            {
                return m_Selections;
            }

            set
            {
                SetField(ref m_Selections, value, "Selections");
            }
        }
        #endregion
    }
    #endif
    #endregion
}
