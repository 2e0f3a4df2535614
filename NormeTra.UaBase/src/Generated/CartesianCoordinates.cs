using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CartesianCoordinates Class
	/// <summary>
	/// The CartesianCoordinates structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CartesianCoordinates : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CartesianCoordinates()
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
		}
		#endregion

		#region Public Properties
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for CartesianCoordinates.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CartesianCoordinates; } }

		/// <summary>
		/// The BinaryEncodingId for CartesianCoordinates.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CartesianCoordinates_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for CartesianCoordinates.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CartesianCoordinates_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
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

			CartesianCoordinates value = encodeable as CartesianCoordinates;

			if (value == null)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			CartesianCoordinates clone = (CartesianCoordinates)this.MemberwiseClone();
			return clone;
		}
		#endregion
	}
	#endregion
}
