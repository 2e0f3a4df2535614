using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReferenceTypeAttributes Class
	/// <summary>
	/// The ReferenceTypeAttributes structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReferenceTypeAttributes : NodeAttributes
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReferenceTypeAttributes()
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
			m_isAbstract = false;
			m_symmetric = false;
			m_inverseName = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The IsAbstract.
		/// </summary>
		[DataMember(Name = "IsAbstract", IsRequired = false, Order = 1)]
		public bool IsAbstract
		{
			get { return m_isAbstract; }
			set { m_isAbstract = value; }
		}

		/// <summary>
		/// The Symmetric.
		/// </summary>
		[DataMember(Name = "Symmetric", IsRequired = false, Order = 2)]
		public bool Symmetric
		{
			get { return m_symmetric; }
			set { m_symmetric = value; }
		}

		/// <summary>
		/// The InverseName.
		/// </summary>
		[DataMember(Name = "InverseName", IsRequired = false, Order = 3)]
		public LocalizedText InverseName
		{
			get { return m_inverseName; }
			set { m_inverseName = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ReferenceTypeAttributes.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ReferenceTypeAttributes; } }

		/// <summary>
		/// The BinaryEncodingId for ReferenceTypeAttributes.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReferenceTypeAttributes_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReferenceTypeAttributes.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReferenceTypeAttributes_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteBoolean("IsAbstract", IsAbstract);
			encoder.WriteBoolean("Symmetric", Symmetric);
			encoder.WriteLocalizedText("InverseName", InverseName);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			IsAbstract = decoder.ReadBoolean("IsAbstract");
			Symmetric = decoder.ReadBoolean("Symmetric");
			InverseName = decoder.ReadLocalizedText("InverseName");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReferenceTypeAttributes value = encodeable as ReferenceTypeAttributes;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_isAbstract, value.m_isAbstract)) return false;
			if (!TypeUtils.IsEqual(m_symmetric, value.m_symmetric)) return false;
			if (!TypeUtils.IsEqual(m_inverseName, value.m_inverseName)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReferenceTypeAttributes clone = (ReferenceTypeAttributes)base.Clone();

			clone.m_isAbstract = (bool)TypeUtils.Clone(m_isAbstract);
			clone.m_symmetric = (bool)TypeUtils.Clone(m_symmetric);
			clone.m_inverseName = (LocalizedText)TypeUtils.Clone(m_inverseName);

			return clone;
		}
		#endregion

		#region Private Fields
		private bool m_isAbstract;
		private bool m_symmetric;
		private LocalizedText m_inverseName;
		#endregion
	}
	#endregion
}
