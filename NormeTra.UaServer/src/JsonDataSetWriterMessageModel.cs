using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region JsonDataSetWriterMessageModel Class
	#if (!OPCUA_EXCLUDE_JsonDataSetWriterMessageModel)
	[UaTypeDefinition(NodeId = 21128u, NamespaceUri="http://opcfoundation.org/UA/")]
	public class JsonDataSetWriterMessageModel: DataSetWriterMessageModel
	{
		#region Constructors
		internal JsonDataSetWriterMessageModel(JsonDataSetWriterMessageDataType configuration)
		{
			this.DataSetMessageContentMask = configuration.DataSetMessageContentMask;
		}
		#endregion

		#region Public Methods
		internal override StatusCode Update(DataSetWriterMessageDataType messageSettings)
		{
			if (messageSettings is not JsonDataSetWriterMessageDataType jsonSettings)
			{
				return StatusCodes.BadInvalidArgument;
			}

			DataSetMessageContentMask = jsonSettings.DataSetMessageContentMask;

			return StatusCodes.Good;
		}

		internal override DataSetWriterMessageDataType ToDataType()
		{
			var dataType = new JsonDataSetWriterMessageDataType();
			dataType.DataSetMessageContentMask = this.DataSetMessageContentMask;
			return dataType;
		}
		#endregion
		#region Public Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public JsonDataSetWriterMessageModel()
		: this(null, null)
		{
		}

		/// <summary>
		/// Initializes the object as a copy of the specified template.
		/// </summary>
		/// <param name="template"></param>
		/// <param name="dummy"></param>
		public JsonDataSetWriterMessageModel(global::NormeTra.UaServer.JsonDataSetWriterMessageModel template, NormeTra.UaBase.DummyArgument dummy = null)
		: base(template, null)
		{
			if (template != null)
			{
				this.DataSetMessageContentMask = template.DataSetMessageContentMask;
			}
		}

		#endregion
		#region Public Properties

		/// <remarks/>
		[UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
		public NormeTra.UaBase.JsonDataSetMessageContentMask DataSetMessageContentMask
		{
			get
			{
				return this.m_DataSetMessageContentMask;
			}

			set
			{
				this.SetField(ref this.m_DataSetMessageContentMask, value, "DataSetMessageContentMask");
			}
		}
		#endregion
		#region Private Fields
		private NormeTra.UaBase.JsonDataSetMessageContentMask m_DataSetMessageContentMask;
		#endregion
	}

	#endif
	#endregion
}
