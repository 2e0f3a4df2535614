using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region JsonWriterGroupMessageModel Class
	#if (!OPCUA_EXCLUDE_JsonWriterGroupMessageModel)
	[UaTypeDefinition(NodeId = 21126u, NamespaceUri="http://opcfoundation.org/UA/")]
	public class JsonWriterGroupMessageModel: WriterGroupMessageModel
	{
		#region Constructors
		internal JsonWriterGroupMessageModel(JsonWriterGroupMessageDataType configuration)
		{
			this.NetworkMessageContentMask = configuration.NetworkMessageContentMask;
		}
		#endregion

		#region Public Methods
		internal override StatusCode Update(WriterGroupMessageDataType messageSettings)
		{
			if (messageSettings is not JsonWriterGroupMessageDataType jsonSettings)
			{
				return StatusCodes.BadInvalidArgument;
			}

			NetworkMessageContentMask = jsonSettings.NetworkMessageContentMask;

			return base.Update(messageSettings);
		}

		internal override WriterGroupMessageDataType ToDataType()
		{
			var dataType = new JsonWriterGroupMessageDataType();
			dataType.NetworkMessageContentMask = this.NetworkMessageContentMask;
			return dataType;
		}
		#endregion
		#region Public Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public JsonWriterGroupMessageModel()
		: this(null, null)
		{
		}

		/// <summary>
		/// Initializes the object as a copy of the specified template.
		/// </summary>
		/// <param name="template"></param>
		/// <param name="dummy"></param>
		public JsonWriterGroupMessageModel(global::NormeTra.UaServer.JsonWriterGroupMessageModel template, NormeTra.UaBase.DummyArgument dummy = null)
		: base(template, null)
		{
			if (template != null)
			{
				this.NetworkMessageContentMask = template.NetworkMessageContentMask;
			}
		}

		#endregion
		#region Public Properties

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
		private NormeTra.UaBase.JsonNetworkMessageContentMask m_NetworkMessageContentMask;
		#endregion
	}

	#endif
	#endregion
}
