using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ProgramDiagnosticDataType Class
	/// <summary>
	/// The ProgramDiagnosticDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ProgramDiagnosticDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ProgramDiagnosticDataType()
		{
			// Every field gets its default here, so a new instance already has empty argument
			// collections and a non-null return status before any property is set.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer builds the object without running a constructor, so this hook
			// is what applies the defaults on that path; without it the collections would stay
			// null and the ToArray calls in Encode would fail.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_createSessionId = null;
			m_createClientName = null;
			// DateTime cannot be null, so MinValue is the default for all three timestamps.
			m_invocationCreationTime = DateTime.MinValue;
			m_lastTransitionTime = DateTime.MinValue;
			m_lastMethodCall = null;
			m_lastMethodSessionId = null;
			m_lastMethodInputArguments = new ArgumentCollection();
			m_lastMethodOutputArguments = new ArgumentCollection();
			m_lastMethodCallTime = DateTime.MinValue;
			m_lastMethodReturnStatus = new StatusResult();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The CreateSessionId.
		/// </summary>
		[DataMember(Name = "CreateSessionId", IsRequired = false, Order = 1)]
		public NodeId CreateSessionId
		{
			get { return m_createSessionId; }
			set { m_createSessionId = value; }
		}

		/// <summary>
		/// The CreateClientName.
		/// </summary>
		[DataMember(Name = "CreateClientName", IsRequired = false, Order = 2)]
		public string CreateClientName
		{
			get { return m_createClientName; }
			set { m_createClientName = value; }
		}

		/// <summary>
		/// The InvocationCreationTime.
		/// </summary>
		[DataMember(Name = "InvocationCreationTime", IsRequired = false, Order = 3)]
		public DateTime InvocationCreationTime
		{
			get { return m_invocationCreationTime; }
			set { m_invocationCreationTime = value; }
		}

		/// <summary>
		/// The LastTransitionTime.
		/// </summary>
		[DataMember(Name = "LastTransitionTime", IsRequired = false, Order = 4)]
		public DateTime LastTransitionTime
		{
			get { return m_lastTransitionTime; }
			set { m_lastTransitionTime = value; }
		}

		/// <summary>
		/// The LastMethodCall.
		/// </summary>
		[DataMember(Name = "LastMethodCall", IsRequired = false, Order = 5)]
		public string LastMethodCall
		{
			get { return m_lastMethodCall; }
			set { m_lastMethodCall = value; }
		}

		/// <summary>
		/// The LastMethodSessionId.
		/// </summary>
		[DataMember(Name = "LastMethodSessionId", IsRequired = false, Order = 6)]
		public NodeId LastMethodSessionId
		{
			get { return m_lastMethodSessionId; }
			set { m_lastMethodSessionId = value; }
		}

		/// <summary>
		/// The LastMethodInputArguments.
		/// </summary>
		[DataMember(Name = "LastMethodInputArguments", IsRequired = false, Order = 7)]
		public ArgumentCollection LastMethodInputArguments
		{
			get { return m_lastMethodInputArguments; }

			set
			{
				m_lastMethodInputArguments = value;

				// A null is replaced with an empty collection, so the field is never null and
				// Encode can call ToArray without a check.
				if (value == null)
				{
					m_lastMethodInputArguments = new ArgumentCollection();
				}
			}
		}

		/// <summary>
		/// The LastMethodOutputArguments.
		/// </summary>
		[DataMember(Name = "LastMethodOutputArguments", IsRequired = false, Order = 8)]
		public ArgumentCollection LastMethodOutputArguments
		{
			get { return m_lastMethodOutputArguments; }

			set
			{
				m_lastMethodOutputArguments = value;

				// Same rule as the input arguments: null becomes an empty collection.
				if (value == null)
				{
					m_lastMethodOutputArguments = new ArgumentCollection();
				}
			}
		}

		/// <summary>
		/// The LastMethodCallTime.
		/// </summary>
		[DataMember(Name = "LastMethodCallTime", IsRequired = false, Order = 9)]
		public DateTime LastMethodCallTime
		{
			get { return m_lastMethodCallTime; }
			set { m_lastMethodCallTime = value; }
		}

		/// <summary>
		/// The LastMethodReturnStatus.
		/// </summary>
		[DataMember(Name = "LastMethodReturnStatus", IsRequired = false, Order = 10)]
		public StatusResult LastMethodReturnStatus
		{
			get { return m_lastMethodReturnStatus; }
			set { m_lastMethodReturnStatus = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ProgramDiagnosticDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ProgramDiagnosticDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ProgramDiagnosticDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ProgramDiagnosticDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ProgramDiagnosticDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ProgramDiagnosticDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Must stay paired with the PopNamespace at the end of this method so the encoder's
			// namespace returns to what the caller had.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Fields are written in the same order Decode reads them and in DataMember Order; the
			// binary encoding carries no field names, so changing the order on one side misaligns
			// every later field.
			encoder.WriteNodeId("CreateSessionId", CreateSessionId);
			encoder.WriteString("CreateClientName", CreateClientName);
			encoder.WriteDateTime("InvocationCreationTime", InvocationCreationTime);
			encoder.WriteDateTime("LastTransitionTime", LastTransitionTime);
			encoder.WriteString("LastMethodCall", LastMethodCall);
			encoder.WriteNodeId("LastMethodSessionId", LastMethodSessionId);
			// ToArray relies on the setter and Initialize keeping both argument collections
			// non-null.
			encoder.WriteEncodeableArray("LastMethodInputArguments", LastMethodInputArguments.ToArray(), typeof(Argument));
			encoder.WriteEncodeableArray("LastMethodOutputArguments", LastMethodOutputArguments.ToArray(), typeof(Argument));
			encoder.WriteDateTime("LastMethodCallTime", LastMethodCallTime);
			encoder.WriteEncodeable("LastMethodReturnStatus", LastMethodReturnStatus, typeof(StatusResult));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			// The read order below must mirror Encode exactly.
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			CreateSessionId = decoder.ReadNodeId("CreateSessionId");
			CreateClientName = decoder.ReadString("CreateClientName");
			InvocationCreationTime = decoder.ReadDateTime("InvocationCreationTime");
			LastTransitionTime = decoder.ReadDateTime("LastTransitionTime");
			LastMethodCall = decoder.ReadString("LastMethodCall");
			LastMethodSessionId = decoder.ReadNodeId("LastMethodSessionId");
			// Assigning through the property means a null result is stored as an empty collection,
			// so a null array and an empty one decode to the same value.
			LastMethodInputArguments = (ArgumentCollection)(Argument[])decoder.ReadEncodeableArray("LastMethodInputArguments", typeof(Argument));
			LastMethodOutputArguments = (ArgumentCollection)(Argument[])decoder.ReadEncodeableArray("LastMethodOutputArguments", typeof(Argument));
			LastMethodCallTime = decoder.ReadDateTime("LastMethodCallTime");
			LastMethodReturnStatus = (StatusResult)decoder.ReadEncodeable("LastMethodReturnStatus", typeof(StatusResult));

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same reference is equal without comparing fields.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// The as cast yields null both for a null argument and for another type, so both
			// return false; a derived instance passes and is compared on these fields only.
			ProgramDiagnosticDataType value = encodeable as ProgramDiagnosticDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_createSessionId, value.m_createSessionId)) return false;
			if (!TypeUtils.IsEqual(m_createClientName, value.m_createClientName)) return false;
			if (!TypeUtils.IsEqual(m_invocationCreationTime, value.m_invocationCreationTime)) return false;
			if (!TypeUtils.IsEqual(m_lastTransitionTime, value.m_lastTransitionTime)) return false;
			if (!TypeUtils.IsEqual(m_lastMethodCall, value.m_lastMethodCall)) return false;
			if (!TypeUtils.IsEqual(m_lastMethodSessionId, value.m_lastMethodSessionId)) return false;
			if (!TypeUtils.IsEqual(m_lastMethodInputArguments, value.m_lastMethodInputArguments)) return false;
			if (!TypeUtils.IsEqual(m_lastMethodOutputArguments, value.m_lastMethodOutputArguments)) return false;
			if (!TypeUtils.IsEqual(m_lastMethodCallTime, value.m_lastMethodCallTime)) return false;
			if (!TypeUtils.IsEqual(m_lastMethodReturnStatus, value.m_lastMethodReturnStatus)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone shares every reference field, so each one is replaced below by its
			// own copy; otherwise the clone and this instance would share collections and ids.
			ProgramDiagnosticDataType clone = (ProgramDiagnosticDataType)this.MemberwiseClone();

			clone.m_createSessionId = (NodeId)TypeUtils.Clone(m_createSessionId);
			clone.m_createClientName = (string)TypeUtils.Clone(m_createClientName);
			clone.m_invocationCreationTime = (DateTime)TypeUtils.Clone(m_invocationCreationTime);
			clone.m_lastTransitionTime = (DateTime)TypeUtils.Clone(m_lastTransitionTime);
			clone.m_lastMethodCall = (string)TypeUtils.Clone(m_lastMethodCall);
			clone.m_lastMethodSessionId = (NodeId)TypeUtils.Clone(m_lastMethodSessionId);
			clone.m_lastMethodInputArguments = (ArgumentCollection)TypeUtils.Clone(m_lastMethodInputArguments);
			clone.m_lastMethodOutputArguments = (ArgumentCollection)TypeUtils.Clone(m_lastMethodOutputArguments);
			clone.m_lastMethodCallTime = (DateTime)TypeUtils.Clone(m_lastMethodCallTime);
			clone.m_lastMethodReturnStatus = (StatusResult)TypeUtils.Clone(m_lastMethodReturnStatus);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_createSessionId;
		private string m_createClientName;
		private DateTime m_invocationCreationTime;
		private DateTime m_lastTransitionTime;
		private string m_lastMethodCall;
		private NodeId m_lastMethodSessionId;
		private ArgumentCollection m_lastMethodInputArguments;
		private ArgumentCollection m_lastMethodOutputArguments;
		private DateTime m_lastMethodCallTime;
		private StatusResult m_lastMethodReturnStatus;
		#endregion
	}
	#endregion
}
