using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ContentFilter Class
	/// <summary>
	/// The ContentFilter structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ContentFilter : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ContentFilter()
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
			m_elements = new ContentFilterElementCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Elements.
		/// </summary>
		[DataMember(Name = "Elements", IsRequired = false, Order = 1)]
		public ContentFilterElementCollection Elements
		{
			get { return m_elements; }

			set
			{
				m_elements = value;

				if (value == null)
				{
					m_elements = new ContentFilterElementCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ContentFilter.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ContentFilter; } }

		/// <summary>
		/// The BinaryEncodingId for ContentFilter.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ContentFilter_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ContentFilter.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ContentFilter_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("Elements", Elements.ToArray(), typeof(ContentFilterElement));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Elements = (ContentFilterElementCollection)(ContentFilterElement[])decoder.ReadEncodeableArray("Elements", typeof(ContentFilterElement));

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

			ContentFilter value = encodeable as ContentFilter;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_elements, value.m_elements)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ContentFilter clone = (ContentFilter)this.MemberwiseClone();

			clone.m_elements = (ContentFilterElementCollection)TypeUtils.Clone(m_elements);

			return clone;
		}
		#endregion

		#region Private Fields
		private ContentFilterElementCollection m_elements;
		#endregion
	}
	#endregion
}
