using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ThreeDFrame Class
	/// <summary>
	/// The ThreeDFrame structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ThreeDFrame : Frame
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ThreeDFrame()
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
			m_cartesianCoordinates = new ThreeDCartesianCoordinates();
			m_orientation = new ThreeDOrientation();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The CartesianCoordinates.
		/// </summary>
		[DataMember(Name = "CartesianCoordinates", IsRequired = false, Order = 1)]
		public ThreeDCartesianCoordinates CartesianCoordinates
		{
			get { return m_cartesianCoordinates; }
			set { m_cartesianCoordinates = value; }
		}

		/// <summary>
		/// The Orientation.
		/// </summary>
		[DataMember(Name = "Orientation", IsRequired = false, Order = 2)]
		public ThreeDOrientation Orientation
		{
			get { return m_orientation; }
			set { m_orientation = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ThreeDFrame.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ThreeDFrame; } }

		/// <summary>
		/// The BinaryEncodingId for ThreeDFrame.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ThreeDFrame_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ThreeDFrame.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ThreeDFrame_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("CartesianCoordinates", CartesianCoordinates, typeof(ThreeDCartesianCoordinates));
			encoder.WriteEncodeable("Orientation", Orientation, typeof(ThreeDOrientation));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			CartesianCoordinates = (ThreeDCartesianCoordinates)decoder.ReadEncodeable("CartesianCoordinates", typeof(ThreeDCartesianCoordinates));
			Orientation = (ThreeDOrientation)decoder.ReadEncodeable("Orientation", typeof(ThreeDOrientation));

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

			ThreeDFrame value = encodeable as ThreeDFrame;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_cartesianCoordinates, value.m_cartesianCoordinates)) return false;
			if (!TypeUtils.IsEqual(m_orientation, value.m_orientation)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ThreeDFrame clone = (ThreeDFrame)base.Clone();

			clone.m_cartesianCoordinates = (ThreeDCartesianCoordinates)TypeUtils.Clone(m_cartesianCoordinates);
			clone.m_orientation = (ThreeDOrientation)TypeUtils.Clone(m_orientation);

			return clone;
		}
		#endregion

		#region Private Fields
		private ThreeDCartesianCoordinates m_cartesianCoordinates;
		private ThreeDOrientation m_orientation;
		#endregion
	}
	#endregion
}
