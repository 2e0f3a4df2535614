using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region QueryFirstRequest Class
	/// <summary>
	/// The QueryFirstRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class QueryFirstRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryFirstRequest()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors, so this hook is what gives a deserialized
			// request its header, view, filter and empty NodeTypes.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// Header, view and filter start as fresh instances. Unlike NodeTypes, their setters
			// accept null, so they can become null through assignment.
			m_requestHeader = new RequestHeader();
			m_view = new ViewDescription();
			m_nodeTypes = new NodeTypeDescriptionCollection();
			m_filter = new ContentFilter();
			m_maxDataSetsToReturn = (uint)0;
			m_maxReferencesToReturn = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RequestHeader.
		/// </summary>
		[DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader; }
			set { m_requestHeader = value; }
		}

		/// <summary>
		/// The View.
		/// </summary>
		[DataMember(Name = "View", IsRequired = false, Order = 2)]
		public ViewDescription View
		{
			get { return m_view; }
			set { m_view = value; }
		}

		/// <summary>
		/// The NodeTypes.
		/// </summary>
		[DataMember(Name = "NodeTypes", IsRequired = false, Order = 3)]
		public NodeTypeDescriptionCollection NodeTypes
		{
			get { return m_nodeTypes; }

			set
			{
				m_nodeTypes = value;

				// This keeps NodeTypes non-null. Encode calls NodeTypes.ToArray() and would throw
				// on a null collection.
				if (value == null)
				{
					m_nodeTypes = new NodeTypeDescriptionCollection();
				}
			}
		}

		/// <summary>
		/// The Filter.
		/// </summary>
		[DataMember(Name = "Filter", IsRequired = false, Order = 4)]
		public ContentFilter Filter
		{
			get { return m_filter; }
			set { m_filter = value; }
		}

		/// <summary>
		/// The MaxDataSetsToReturn.
		/// </summary>
		[DataMember(Name = "MaxDataSetsToReturn", IsRequired = false, Order = 5)]
		public uint MaxDataSetsToReturn
		{
			get { return m_maxDataSetsToReturn; }
			set { m_maxDataSetsToReturn = value; }
		}

		/// <summary>
		/// The MaxReferencesToReturn.
		/// </summary>
		[DataMember(Name = "MaxReferencesToReturn", IsRequired = false, Order = 6)]
		public uint MaxReferencesToReturn
		{
			get { return m_maxReferencesToReturn; }
			set { m_maxReferencesToReturn = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for QueryFirstRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.QueryFirstRequest; } }

		/// <summary>
		/// The BinaryEncodingId for QueryFirstRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.QueryFirstRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for QueryFirstRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.QueryFirstRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order must match Decode. RequestHeader, View and Filter are passed as they
			// are, so a null assigned to them reaches the encoder.
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeable("View", View, typeof(ViewDescription));
			// ToArray relies on the setter's guarantee that NodeTypes is never null.
			encoder.WriteEncodeableArray("NodeTypes", NodeTypes.ToArray(), typeof(NodeTypeDescription));
			encoder.WriteEncodeable("Filter", Filter, typeof(ContentFilter));
			encoder.WriteUInt32("MaxDataSetsToReturn", MaxDataSetsToReturn);
			encoder.WriteUInt32("MaxReferencesToReturn", MaxReferencesToReturn);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is read through DecodeHelpers rather than ReadEncodeable, but it still
			// takes the first position to match Encode.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			View = (ViewDescription)decoder.ReadEncodeable("View", typeof(ViewDescription));
			// The decoded array is converted to a collection and assigned through the setter. If
			// the result is null, the setter substitutes an empty collection.
			NodeTypes = (NodeTypeDescriptionCollection)(NodeTypeDescription[])decoder.ReadEncodeableArray("NodeTypes", typeof(NodeTypeDescription));
			Filter = (ContentFilter)decoder.ReadEncodeable("Filter", typeof(ContentFilter));
			MaxDataSetsToReturn = decoder.ReadUInt32("MaxDataSetsToReturn");
			MaxReferencesToReturn = decoder.ReadUInt32("MaxReferencesToReturn");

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

			// A null argument or a different type compares unequal. A subclass passes the as-cast
			// and is compared on these fields alone.
			QueryFirstRequest value = encodeable as QueryFirstRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_view, value.m_view)) return false;
			if (!TypeUtils.IsEqual(m_nodeTypes, value.m_nodeTypes)) return false;
			if (!TypeUtils.IsEqual(m_filter, value.m_filter)) return false;
			if (!TypeUtils.IsEqual(m_maxDataSetsToReturn, value.m_maxDataSetsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_maxReferencesToReturn, value.m_maxReferencesToReturn)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// After MemberwiseClone, each field is replaced by its own clone. A new field must be
			// added here too, or the copy shares it with the original.
			QueryFirstRequest clone = (QueryFirstRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_view = (ViewDescription)TypeUtils.Clone(m_view);
			clone.m_nodeTypes = (NodeTypeDescriptionCollection)TypeUtils.Clone(m_nodeTypes);
			clone.m_filter = (ContentFilter)TypeUtils.Clone(m_filter);
			clone.m_maxDataSetsToReturn = (uint)TypeUtils.Clone(m_maxDataSetsToReturn);
			clone.m_maxReferencesToReturn = (uint)TypeUtils.Clone(m_maxReferencesToReturn);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private ViewDescription m_view;
		private NodeTypeDescriptionCollection m_nodeTypes;
		private ContentFilter m_filter;
		private uint m_maxDataSetsToReturn;
		private uint m_maxReferencesToReturn;
		#endregion
	}
	#endregion
}
