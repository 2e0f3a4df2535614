using NormeTra.UaBase;


namespace NormeTra.UaServer
{
	/// <summary>
	/// The model for a ConnectionTransportDataType instance
	/// </summary>
	[UaTypeDefinition(NodeId = 17721, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class ConnectionTransportModel : BaseObjectModel
	{
		#region Public Methods
		/// <summary>
		/// The base accepts any record and changes nothing; subclasses override it to check the
		/// record kind and copy their own fields.
		/// </summary>
		internal virtual StatusCode Update(ConnectionTransportDataType transportSettings)
		{
			return StatusCodes.Good;
		}

		/// <summary>
		/// The base has no record form, so callers must be ready for null unless a subclass
		/// overrides this.
		/// </summary>
		internal virtual ConnectionTransportDataType ToDataType()
		{
			return null;
		}
		#endregion

		#region Copy Constructors
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public ConnectionTransportModel()
		:
			this(null)
		{
		}

		/// <summary>
		/// Initializes the object as a copy of the specified source.
		/// </summary>
		public ConnectionTransportModel(ConnectionTransportModel template, DummyArgument dummy = null)
		:
			base(template)
		{
		}
		#endregion
	}
}
