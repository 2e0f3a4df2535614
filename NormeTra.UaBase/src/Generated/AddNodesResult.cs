using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AddNodesResult Class
	/// <summary>
	/// The AddNodesResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AddNodesResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AddNodesResult()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_statusCode = StatusCodes.Good;
			m_addedNodeId = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The StatusCode.
		/// </summary>
		[DataMember(Name = "StatusCode", IsRequired = false, Order = 1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode; }
			set { m_statusCode = value; }
		}

		/// <summary>
		/// The AddedNodeId.
		/// </summary>
		[DataMember(Name = "AddedNodeId", IsRequired = false, Order = 2)]
		public NodeId AddedNodeId
		{
			get { return m_addedNodeId; }
			set { m_addedNodeId = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AddNodesResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.AddNodesResult; } }

		/// <summary>
		/// The BinaryEncodingId for AddNodesResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AddNodesResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AddNodesResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.AddNodesResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteNodeId("AddedNodeId", AddedNodeId);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StatusCode = decoder.ReadStatusCode("StatusCode");
			AddedNodeId = decoder.ReadNodeId("AddedNodeId");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AddNodesResult value = encodeable as AddNodesResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_addedNodeId, value.m_addedNodeId)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AddNodesResult clone = (AddNodesResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_addedNodeId = (NodeId)TypeUtils.Clone(m_addedNodeId);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private NodeId m_addedNodeId;
		#endregion
	}
	#endregion
}
