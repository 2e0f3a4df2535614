using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ThreeDOrientation Class
	/// <summary>
	/// The ThreeDOrientation structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ThreeDOrientation : Orientation
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ThreeDOrientation()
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
			m_a = (double)0;
			m_b = (double)0;
			m_c = (double)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The A.
		/// </summary>
		[DataMember(Name = "A", IsRequired = false, Order = 1)]
		public double A
		{
			get { return m_a; }
			set { m_a = value; }
		}

		/// <summary>
		/// The B.
		/// </summary>
		[DataMember(Name = "B", IsRequired = false, Order = 2)]
		public double B
		{
			get { return m_b; }
			set { m_b = value; }
		}

		/// <summary>
		/// The C.
		/// </summary>
		[DataMember(Name = "C", IsRequired = false, Order = 3)]
		public double C
		{
			get { return m_c; }
			set { m_c = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ThreeDOrientation.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ThreeDOrientation; } }

		/// <summary>
		/// The BinaryEncodingId for ThreeDOrientation.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ThreeDOrientation_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ThreeDOrientation.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ThreeDOrientation_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDouble("A", A);
			encoder.WriteDouble("B", B);
			encoder.WriteDouble("C", C);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			A = decoder.ReadDouble("A");
			B = decoder.ReadDouble("B");
			C = decoder.ReadDouble("C");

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

			ThreeDOrientation value = encodeable as ThreeDOrientation;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_a, value.m_a)) return false;
			if (!TypeUtils.IsEqual(m_b, value.m_b)) return false;
			if (!TypeUtils.IsEqual(m_c, value.m_c)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ThreeDOrientation clone = (ThreeDOrientation)base.Clone();

			clone.m_a = (double)TypeUtils.Clone(m_a);
			clone.m_b = (double)TypeUtils.Clone(m_b);
			clone.m_c = (double)TypeUtils.Clone(m_c);

			return clone;
		}
		#endregion

		#region Private Fields
		private double m_a;
		private double m_b;
		private double m_c;
		#endregion
	}
	#endregion
}
