// ReSharper disable All

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <remarks/>
	[UaTypeDefinition(NodeId = 15155u, NamespaceUri = Namespaces.OpcUa)]
	public class BrokerConnectionTransportModel : ConnectionTransportModel
	{
		#region #region Private State Variables
		private string m_AuthenticationProfileUri;
		private string m_ResourceUri;
		#endregion
		
		#region #region Protected Operations

		internal BrokerConnectionTransportModel(BrokerConnectionTransportDataType configuration)
		{
			// The configuration must be non-null, since its members are read without a check; both
			// values go through the property setters rather than straight into the fields.
			AuthenticationProfileUri = configuration.AuthenticationProfileUri;
			ResourceUri = configuration.ResourceUri;
		}

		/// <summary>
		/// Updates the object.
		/// </summary>
		internal override StatusCode Update(ConnectionTransportDataType transportSettings)
		{
			// A null argument and settings of another connection transport subtype both make the
			// cast yield null, which leads to the rejection below.
			BrokerConnectionTransportDataType configuration = transportSettings as BrokerConnectionTransportDataType;

			if (configuration != null)
			{
				AuthenticationProfileUri = configuration.AuthenticationProfileUri;
				ResourceUri = configuration.ResourceUri;
				// Both properties are assigned before Good is returned, so a null string in the
				// configuration clears the current value.
				return StatusCodes.Good;
			}

			// Returned for null or mismatched settings, with both properties left as they were.
			return StatusCodes.BadRequestNotAllowed;
		}

		/// <summary>
		/// Converts the object to a data type.
		/// </summary>
		internal override ConnectionTransportDataType ToDataType()
		{
			// A new data type object is built on each call, so changing the result does not alter
			// this model.
			BrokerConnectionTransportDataType value = new BrokerConnectionTransportDataType();
			value.AuthenticationProfileUri = this.AuthenticationProfileUri;
			value.ResourceUri = this.ResourceUri;
			return value;
		}
		#endregion
		#region Constructors
		/// <remarks />
		public BrokerConnectionTransportModel() : this(null, null)
		{
		}
		
		/// <remarks />
		public BrokerConnectionTransportModel(BrokerConnectionTransportModel template, DummyArgument dummy = null) : base(template)
		{
			// With a null template, as from the default constructor, only the base constructor
			// runs and both fields stay null.
			if (template != null)
			{
				// String.Clone returns the same instance, so the template's string is shared
				// rather than duplicated; strings are immutable, so this has the same effect as a
				// copy, and a null source stays null.
				AuthenticationProfileUri = (string)((template.AuthenticationProfileUri == null) ? null : (template.AuthenticationProfileUri.Clone() as string));
				ResourceUri = (string)((template.ResourceUri == null) ? null : (template.ResourceUri.Clone() as string));
			}
		}
		#endregion
		
		#region Public Properties

		/// <remarks />
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string AuthenticationProfileUri
		{
			get { return m_AuthenticationProfileUri; }
			set { SetField(ref m_AuthenticationProfileUri, value, nameof(AuthenticationProfileUri)); }
		}

		/// <remarks />
		[UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
		public string ResourceUri
		{
			get { return m_ResourceUri; }
			set { SetField(ref m_ResourceUri, value, nameof(ResourceUri)); }
		}
		#endregion
	}
}
