using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ContentFilterResult Class
	/// <summary>
	/// The ContentFilterResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ContentFilterResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ContentFilterResult()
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
			m_elementResults = new ContentFilterElementResultCollection();
			m_elementDiagnosticInfos = new DiagnosticInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ElementResults.
		/// </summary>
		[DataMember(Name = "ElementResults", IsRequired = false, Order = 1)]
		public ContentFilterElementResultCollection ElementResults
		{
			get { return m_elementResults; }

			set
			{
				m_elementResults = value;

				if (value == null)
				{
					m_elementResults = new ContentFilterElementResultCollection();
				}
			}
		}

		/// <summary>
		/// The ElementDiagnosticInfos.
		/// </summary>
		[DataMember(Name = "ElementDiagnosticInfos", IsRequired = false, Order = 2)]
		public DiagnosticInfoCollection ElementDiagnosticInfos
		{
			get { return m_elementDiagnosticInfos; }

			set
			{
				m_elementDiagnosticInfos = value;

				if (value == null)
				{
					m_elementDiagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ContentFilterResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ContentFilterResult; } }

		/// <summary>
		/// The BinaryEncodingId for ContentFilterResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ContentFilterResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ContentFilterResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ContentFilterResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("ElementResults", ElementResults.ToArray(), typeof(ContentFilterElementResult));
			encoder.WriteDiagnosticInfoArray("ElementDiagnosticInfos", ElementDiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ElementResults = (ContentFilterElementResultCollection)(ContentFilterElementResult[])decoder.ReadEncodeableArray("ElementResults", typeof(ContentFilterElementResult));
			ElementDiagnosticInfos = decoder.ReadDiagnosticInfoArray("ElementDiagnosticInfos");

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

			ContentFilterResult value = encodeable as ContentFilterResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_elementResults, value.m_elementResults)) return false;
			if (!TypeUtils.IsEqual(m_elementDiagnosticInfos, value.m_elementDiagnosticInfos)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ContentFilterResult clone = (ContentFilterResult)this.MemberwiseClone();

			clone.m_elementResults = (ContentFilterElementResultCollection)TypeUtils.Clone(m_elementResults);
			clone.m_elementDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_elementDiagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private ContentFilterElementResultCollection m_elementResults;
		private DiagnosticInfoCollection m_elementDiagnosticInfos;
		#endregion
	}
	#endregion
}
