using NormeTra.UaBase;

#pragma warning disable 1591

namespace NormeTra.UaServer
{
	#region DataSetReaderMessageModel Class

#if (!OPCUA_EXCLUDE_DataSetReaderMessageModel)

	/// <summary>
	/// Identifies the main node of the DataSetReaderMessageType type definition.
	/// </summary>
	[UaTypeDefinition(NodeId = 21104, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class DataSetReaderMessageModel : BaseObjectModel
	{
		#region Constructors

		/// <summary>
		/// Initializes an empty instance.
		/// </summary>
		public DataSetReaderMessageModel() : this(null, null)
		{
		}

		/// <summary>
		/// Changes the <see cref="DataSetReaderMessageModel"/> to use the specified type definition.
		/// </summary>
		public DataSetReaderMessageModel(DataSetReaderMessageModel template, DummyArgument dummy = null) : base(template, null)
		{
		}
		#endregion

		#region Custom Methods
	
		/// <summary>
		/// Updates the message type with the parameters from dataSetReader. 
		/// Returns a service fault if this change is not possible at this point in time.
		/// </summary>
		internal virtual StatusCode Update(DataSetReaderMessageDataType messageSettings)
		{
			return StatusCodes.Good;
		}
		
		/// <summary>
		/// Returns the type containing all configuration parameters in its current state
		/// </summary>
		internal virtual DataSetReaderMessageDataType ToDataType()
		{
			return null;
		}
		#endregion
	}

#endif
	#endregion
#pragma warning restore 1591
}
