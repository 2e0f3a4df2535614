using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region JsonDataSetReaderMessageModel Class
	#if (!OPCUA_EXCLUDE_JsonDataSetReaderMessageModel)
	[UaTypeDefinition(NodeId = 21130u, NamespaceUri="http://opcfoundation.org/UA/")]
	public class JsonDataSetReaderMessageModel: DataSetReaderMessageModel
	{
		#region Constructors
		internal JsonDataSetReaderMessageModel(JsonDataSetReaderMessageDataType configuration)
		{
			this.DataSetMessageContentMask = configuration.DataSetMessageContentMask;
			this.NetworkMessageContentMask = configuration.NetworkMessageContentMask;
		}
		#endregion

		#region Public Methods
		internal override StatusCode Update(DataSetReaderMessageDataType messageSettings)
		{
			if (messageSettings is not JsonDataSetReaderMessageDataType jsonSettings)
			{
				return StatusCodes.BadInvalidArgument;
			}

			DataSetMessageContentMask = jsonSettings.DataSetMessageContentMask;
			NetworkMessageContentMask = jsonSettings.NetworkMessageContentMask;

			return StatusCodes.Good;
		}

		internal override DataSetReaderMessageDataType ToDataType()
		{
			var dataType = new JsonDataSetReaderMessageDataType();
			dataType.DataSetMessageContentMask = this.DataSetMessageContentMask;
			dataType.NetworkMessageContentMask = this.NetworkMessageContentMask;
			return dataType;
		}
		#endregion
		#region Public Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public JsonDataSetReaderMessageModel()
		: this(null, null)
		{
		}

		/// <summary>
		/// Initializes the object as a copy of the specified template.
		/// </summary>
		/// <param name="template"></param>
		/// <param name="dummy"></param>
		public JsonDataSetReaderMessageModel(global::NormeTra.UaServer.JsonDataSetReaderMessageModel template, NormeTra.UaBase.DummyArgument dummy = null)
		: base(template, null)
		{
			if (template != null)
			{
				this.DataSetMessageContentMask = template.DataSetMessageContentMask;
				this.NetworkMessageContentMask = template.NetworkMessageContentMask;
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

		/// <remarks/>
		[UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
		public NormeTra.UaBase.JsonNetworkMessageContentMask NetworkMessageContentMask
		{
			get
			{
				return this.m_NetworkMessageContentMask;
			}

			set
			{
				this.SetField(ref this.m_NetworkMessageContentMask, value, "NetworkMessageContentMask");
			}
		}
		#endregion
		#region Private Fields
		private NormeTra.UaBase.JsonDataSetMessageContentMask m_DataSetMessageContentMask;
		private NormeTra.UaBase.JsonNetworkMessageContentMask m_NetworkMessageContentMask;
		#endregion
	}

	#endif
	#endregion
}
