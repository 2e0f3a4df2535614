using NormeTra.UaBase;
using NormeTra.UaServer;
namespace NormeTra.UaServer
{
    #region SamplingIntervalDiagnosticsArray Class
    #if ((!OPCUA_EXCLUDE_SamplingIntervalDiagnosticsArray) && (!OPCUA_EXCLUDE_SamplingIntervalDiagnosticsArray_9999))
    /// <summary>
    /// A variable that holds a list of sampling interval diagnostics.
    /// </summary>
    [UaTypeDefinition(
        NodeId = 2164u,
        NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class SamplingIntervalDiagnosticsArrayModel : BaseDataVariableModel
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public SamplingIntervalDiagnosticsArrayModel()
        :
            this(null)
        {
        }
        /// <summary>
        /// Initializes a new instance of a Model Designer node.
        /// </summary>
        /// <param name="template">A model node with instance declaration information.</param>
        /// <param name="dummy">A dummy argument used to differentiate constructors.</param>
        public SamplingIntervalDiagnosticsArrayModel(SamplingIntervalDiagnosticsArrayModel template, DummyArgument dummy = null)
        :
            base(template)
        {
        }
        /// <summary>
        /// Gets or sets the data type encoded by the Value attribute
        /// of the variable.
        /// </summary>
        [UaInstanceDeclaration(
            IsValue = true,
            NamespaceUri = "http://opcfoundation.org/UA/")]
        public new SamplingIntervalDiagnosticsDataTypeCollection Value
        {
            get
            {
                return (SamplingIntervalDiagnosticsDataTypeCollection)base.Value;
            }
        
            set
            {
                base.Value = value;
            }
        }
    }
    #endif
    #endregion
}
