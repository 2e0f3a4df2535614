using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ThreeDVector Class
	/// <summary>
	/// The ThreeDVector structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ThreeDVector : Vector
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ThreeDVector()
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
			m_x = (double)0;
			m_y = (double)0;
			m_z = (double)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The X.
		/// </summary>
		[DataMember(Name = "X", IsRequired = false, Order = 1)]
		public double X
		{
			get { return m_x; }
			set { m_x = value; }
		}

		/// <summary>
		/// The Y.
		/// </summary>
		[DataMember(Name = "Y", IsRequired = false, Order = 2)]
		public double Y
		{
			get { return m_y; }
			set { m_y = value; }
		}

		/// <summary>
		/// The Z.
		/// </summary>
		[DataMember(Name = "Z", IsRequired = false, Order = 3)]
		public double Z
		{
			get { return m_z; }
			set { m_z = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ThreeDVector.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ThreeDVector; } }

		/// <summary>
		/// The BinaryEncodingId for ThreeDVector.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ThreeDVector_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ThreeDVector.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ThreeDVector_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDouble("X", X);
			encoder.WriteDouble("Y", Y);
			encoder.WriteDouble("Z", Z);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			X = decoder.ReadDouble("X");
			Y = decoder.ReadDouble("Y");
			Z = decoder.ReadDouble("Z");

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

			ThreeDVector value = encodeable as ThreeDVector;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_x, value.m_x)) return false;
			if (!TypeUtils.IsEqual(m_y, value.m_y)) return false;
			if (!TypeUtils.IsEqual(m_z, value.m_z)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ThreeDVector clone = (ThreeDVector)base.Clone();

			clone.m_x = (double)TypeUtils.Clone(m_x);
			clone.m_y = (double)TypeUtils.Clone(m_y);
			clone.m_z = (double)TypeUtils.Clone(m_z);

			return clone;
		}
		#endregion

		#region Private Fields
		private double m_x;
		private double m_y;
		private double m_z;
		#endregion
	}
	#endregion
}
