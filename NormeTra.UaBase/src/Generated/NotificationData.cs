using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NotificationData Class
	/// <summary>
	/// The NotificationData structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class NotificationData : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public NotificationData()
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
		/// The DataType Id for NotificationData.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.NotificationData; } }

		/// <summary>
		/// The BinaryEncodingId for NotificationData.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.NotificationData_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for NotificationData.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.NotificationData_Encoding_DefaultXml; } }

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

			NotificationData value = encodeable as NotificationData;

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
			NotificationData clone = (NotificationData)this.MemberwiseClone();
			return clone;
		}
		#endregion
	}
	#endregion
}
