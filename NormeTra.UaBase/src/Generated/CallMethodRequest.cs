using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CallMethodRequest Class
	/// <summary>
	/// The CallMethodRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CallMethodRequest : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CallMethodRequest()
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
			m_objectId = null;
			m_methodId = null;
			m_inputArguments = new VariantCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ObjectId.
		/// </summary>
		[DataMember(Name = "ObjectId", IsRequired = false, Order = 1)]
		public NodeId ObjectId
		{
			get { return m_objectId; }
			set { m_objectId = value; }
		}

		/// <summary>
		/// The MethodId.
		/// </summary>
		[DataMember(Name = "MethodId", IsRequired = false, Order = 2)]
		public NodeId MethodId
		{
			get { return m_methodId; }
			set { m_methodId = value; }
		}

		/// <summary>
		/// The InputArguments.
		/// </summary>
		[DataMember(Name = "InputArguments", IsRequired = false, Order = 3)]
		public VariantCollection InputArguments
		{
			get { return m_inputArguments; }

			set
			{
				m_inputArguments = value;

				if (value == null)
				{
					m_inputArguments = new VariantCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for CallMethodRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CallMethodRequest; } }

		/// <summary>
		/// The BinaryEncodingId for CallMethodRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CallMethodRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for CallMethodRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CallMethodRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("ObjectId", ObjectId);
			encoder.WriteNodeId("MethodId", MethodId);
			encoder.WriteVariantArray("InputArguments", InputArguments);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ObjectId = decoder.ReadNodeId("ObjectId");
			MethodId = decoder.ReadNodeId("MethodId");
			InputArguments = decoder.ReadVariantArray("InputArguments");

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

			CallMethodRequest value = encodeable as CallMethodRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_objectId, value.m_objectId)) return false;
			if (!TypeUtils.IsEqual(m_methodId, value.m_methodId)) return false;
			if (!TypeUtils.IsEqual(m_inputArguments, value.m_inputArguments)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CallMethodRequest clone = (CallMethodRequest)this.MemberwiseClone();

			clone.m_objectId = (NodeId)TypeUtils.Clone(m_objectId);
			clone.m_methodId = (NodeId)TypeUtils.Clone(m_methodId);
			clone.m_inputArguments = (VariantCollection)TypeUtils.Clone(m_inputArguments);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_objectId;
		private NodeId m_methodId;
		private VariantCollection m_inputArguments;
		#endregion
	}
	#endregion
}
