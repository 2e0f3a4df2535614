using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RelativePath Class
	/// <summary>
	/// The RelativePath structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RelativePath : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RelativePath()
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
			m_elements = new RelativePathElementCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Elements.
		/// </summary>
		[DataMember(Name = "Elements", IsRequired = false, Order = 1)]
		public RelativePathElementCollection Elements
		{
			get { return m_elements; }

			set
			{
				m_elements = value;

				if (value == null)
				{
					m_elements = new RelativePathElementCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RelativePath.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RelativePath; } }

		/// <summary>
		/// The BinaryEncodingId for RelativePath.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RelativePath_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RelativePath.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RelativePath_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("Elements", Elements.ToArray(), typeof(RelativePathElement));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Elements = (RelativePathElementCollection)(RelativePathElement[])decoder.ReadEncodeableArray("Elements", typeof(RelativePathElement));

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

			RelativePath value = encodeable as RelativePath;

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
			RelativePath clone = (RelativePath)this.MemberwiseClone();

			clone.m_elements = (RelativePathElementCollection)TypeUtils.Clone(m_elements);

			return clone;
		}
		#endregion

		#region Private Fields
		private RelativePathElementCollection m_elements;
		#endregion
	}
	#endregion
}
