using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region NetworkAddressUrlModel Class
	#if (!OPCUA_EXCLUDE_NetworkAddressUrlModel)
	[UaTypeDefinition(NodeId = 21147u, NamespaceUri="http://opcfoundation.org/UA/")]
	public class NetworkAddressUrlModel: NetworkAddressModel
	{
		#region Public Methods
		internal override StatusCode Update(NetworkAddressDataType networkAddress)
		{
			if (networkAddress is NetworkAddressUrlDataType urlDataType)
			{
				this.NetworkInterface.Value = urlDataType.NetworkInterface;
				this.Url = urlDataType.Url;
				return StatusCodes.Good;
			}

			return StatusCodes.BadInvalidArgument;
		}

		internal override NetworkAddressDataType ToDataType()
		{
			var dataType = new NetworkAddressUrlDataType();
			dataType.Url = this.Url;
			dataType.NetworkInterface = this.NetworkInterface.Value;
			return dataType;
		}
		#endregion
		#region Public Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public NetworkAddressUrlModel()
		: this(null, null)
		{
		}

		/// <summary>
		/// Initializes the object as a copy of the specified template.
		/// </summary>
		/// <param name="template"></param>
		/// <param name="dummy"></param>
		public NetworkAddressUrlModel(NetworkAddressUrlModel template, NormeTra.UaBase.DummyArgument dummy = null)
		: base(template, null)
		{
			if (template != null)
			{
				this.Url = (string)((template.Url == null)?null:template.Url.Clone());
			}
		}

		#endregion
		#region Public Properties

		/// <remarks/>
		[UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
		public string Url
		{
			get
			{
				return this.m_Url;
			}

			set
			{
				this.SetField(ref this.m_Url, value, "Url");
			}
		}
		#endregion
		#region Private Fields
		private string m_Url;
		#endregion
	}

	#endif
	#endregion
}
