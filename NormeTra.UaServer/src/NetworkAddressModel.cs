using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region NetworkAddressModel Class
	#if (!OPCUA_EXCLUDE_NetworkAddressModel)
	[UaTypeDefinition(NodeId = 21145u, NamespaceUri="http://opcfoundation.org/UA/")]
	public class NetworkAddressModel: BaseObjectModel
	{
		#region Constructors
		internal static NetworkAddressModel Create(NetworkAddressDataType networkAddress)
		{
			switch (networkAddress)
			{
				case NetworkAddressUrlDataType urlDataType:
				{
					var type = new NetworkAddressUrlModel();
					type.Url = urlDataType.Url;
					type.NetworkInterface.Value = networkAddress.NetworkInterface;
					return type;
				}

				case not null:
				{
					var type = new NetworkAddressModel();
					type.NetworkInterface.Value = networkAddress.NetworkInterface;
					return type;
				}
			}

			return null;
		}
		#endregion

		#region Public Methods
		internal virtual StatusCode Update(NetworkAddressDataType networkAddress)
		{
			this.NetworkInterface.Value = networkAddress.NetworkInterface;
			return StatusCodes.Good;
		}

		internal virtual NetworkAddressDataType ToDataType()
		{
			return null;
		}
		#endregion
		#region Public Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public NetworkAddressModel()
		: this(null, null)
		{
		}

		/// <summary>
		/// Initializes the object as a copy of the specified template.
		/// </summary>
		/// <param name="template"></param>
		/// <param name="dummy"></param>
		public NetworkAddressModel(global::NormeTra.UaServer.NetworkAddressModel template, NormeTra.UaBase.DummyArgument dummy = null)
		: base(template, null)
		{
			if (template == null)
			{
				this.NetworkInterface = new SelectionListModel<string>();
			}
			else
			{
				this.NetworkInterface = new SelectionListModel<string>(template.NetworkInterface);
			}
		}

		#endregion
		#region Public Properties

		/// <remarks/>
		[UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
		public SelectionListModel<string> NetworkInterface
		{
			get; set;
		}
		#endregion
	}

	#endif
	#endregion
}
