using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryUpdateDetails Class
	/// <summary>
	/// The HistoryUpdateDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryUpdateDetails : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryUpdateDetails()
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
		/// The DataType Id for HistoryUpdateDetails.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.HistoryUpdateDetails; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryUpdateDetails.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryUpdateDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryUpdateDetails.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryUpdateDetails_Encoding_DefaultXml; } }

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

			HistoryUpdateDetails value = encodeable as HistoryUpdateDetails;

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
			HistoryUpdateDetails clone = (HistoryUpdateDetails)this.MemberwiseClone();
			return clone;
		}
		#endregion
	}
	#endregion
}
