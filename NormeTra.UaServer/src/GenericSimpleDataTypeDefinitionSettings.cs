using System.Xml.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A structure definition for a data type which contains fields with non-trivial definitions.
    /// </summary>
    public class GenericSimpleDataTypeDefinitionSettings : GenericSimpleDataTypeDefinition
    {
        private NodeId m_superTypeId;

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataTypeId">The data type id.</param>
        /// <param name="builtInType">The built in type.</param>
        public GenericSimpleDataTypeDefinitionSettings(string name, NodeId dataTypeId, BuiltInType builtInType)
            : base(name, dataTypeId, builtInType)
        {
        }

        /// <summary>
        /// The id of the super type for the data type.
        /// </summary>
        /// <value>The super type id.</value>
        public NodeId SuperTypeId
        {
            // When no supertype has been set, the node id is derived from the numeric value of
            // BuiltInType in namespace 0.
            get
            {
                if (m_superTypeId != null)
                {
                    return m_superTypeId;
                }

                // A new NodeId is created on each read, so callers never share an instance through
                // this getter.
                return new NodeId((uint)BuiltInType);
            }

            set
            {
                m_superTypeId = value;
            }
        }
    }
}
