using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowseRequest Class
	/// <summary>
	/// The BrowseRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BrowseRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowseRequest()
		{
			// The constructor and the OnDeserializing hook both call Initialize, so an instance
			// starts from the same defaults however it was created.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization does not run the constructor. This hook sets the
			// defaults before members are read, so any member absent from the data keeps its
			// default value.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_requestHeader = new RequestHeader();
			m_view = new ViewDescription();
			m_requestedMaxReferencesPerNode = (uint)0;
			// The collection starts empty rather than null, which lets Encode call ToArray on it
			// without a null check.
			m_nodesToBrowse = new BrowseDescriptionCollection();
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
		/// The RequestedMaxReferencesPerNode.
		/// </summary>
		[DataMember(Name = "RequestedMaxReferencesPerNode", IsRequired = false, Order = 3)]
		public uint RequestedMaxReferencesPerNode
		{
			get { return m_requestedMaxReferencesPerNode; }
			set { m_requestedMaxReferencesPerNode = value; }
		}

		/// <summary>
		/// The NodesToBrowse.
		/// </summary>
		[DataMember(Name = "NodesToBrowse", IsRequired = false, Order = 4)]
		public BrowseDescriptionCollection NodesToBrowse
		{
			get { return m_nodesToBrowse; }

			set
			{
				m_nodesToBrowse = value;

				// A null assignment is replaced by an empty collection, so no assignment through
				// this property leaves the field null.
				if (value == null)
				{
					m_nodesToBrowse = new BrowseDescriptionCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BrowseRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.BrowseRequest; } }

		/// <summary>
		/// The BinaryEncodingId for BrowseRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BrowseRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BrowseRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.BrowseRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Every field is written under the Types.xsd namespace. PopNamespace at the end
			// restores the caller's namespace, so the two calls must stay paired.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Write order follows the DataMember Order values and the reads in Decode. Reordering
			// only one side breaks a round trip.
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeable("View", View, typeof(ViewDescription));
			encoder.WriteUInt32("RequestedMaxReferencesPerNode", RequestedMaxReferencesPerNode);
			encoder.WriteEncodeableArray("NodesToBrowse", NodesToBrowse.ToArray(), typeof(BrowseDescription));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads mirror Encode in both names and order. Each value goes through its property
			// setter.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			View = (ViewDescription)decoder.ReadEncodeable("View", typeof(ViewDescription));
			RequestedMaxReferencesPerNode = decoder.ReadUInt32("RequestedMaxReferencesPerNode");
			// The decoded array is converted to the collection type. If that conversion yields
			// null, the setter stores an empty collection instead.
			NodesToBrowse = (BrowseDescriptionCollection)(BrowseDescription[])decoder.ReadEncodeableArray("NodesToBrowse", typeof(BrowseDescription));

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance is equal without any field checks. For null input or another type,
			// `as` yields null and the method returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrowseRequest value = encodeable as BrowseRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_view, value.m_view)) return false;
			if (!TypeUtils.IsEqual(m_requestedMaxReferencesPerNode, value.m_requestedMaxReferencesPerNode)) return false;
			if (!TypeUtils.IsEqual(m_nodesToBrowse, value.m_nodesToBrowse)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies every field shallowly. Each field is then overwritten with
			// the TypeUtils.Clone result instead of keeping the original reference.
			BrowseRequest clone = (BrowseRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_view = (ViewDescription)TypeUtils.Clone(m_view);
			clone.m_requestedMaxReferencesPerNode = (uint)TypeUtils.Clone(m_requestedMaxReferencesPerNode);
			clone.m_nodesToBrowse = (BrowseDescriptionCollection)TypeUtils.Clone(m_nodesToBrowse);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private ViewDescription m_view;
		private uint m_requestedMaxReferencesPerNode;
		private BrowseDescriptionCollection m_nodesToBrowse;
		#endregion
	}
	#endregion
}
