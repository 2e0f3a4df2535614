using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AnonymousIdentityToken Class
	/// <summary>
	/// The AnonymousIdentityToken structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AnonymousIdentityToken : UserIdentityToken
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AnonymousIdentityToken()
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
		/// The DataType Id for AnonymousIdentityToken.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.AnonymousIdentityToken; } }

		/// <summary>
		/// The BinaryEncodingId for AnonymousIdentityToken.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AnonymousIdentityToken_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AnonymousIdentityToken.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.AnonymousIdentityToken_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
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

			AnonymousIdentityToken value = encodeable as AnonymousIdentityToken;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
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
		public override object Clone()
		{
			AnonymousIdentityToken clone = (AnonymousIdentityToken)base.Clone();
			return clone;
		}
		#endregion
	}
	#endregion
}
