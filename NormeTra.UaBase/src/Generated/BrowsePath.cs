using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowsePath Class
	/// <summary>
	/// The BrowsePath structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BrowsePath : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowsePath()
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
			m_startingNode = null;
			m_relativePath = new RelativePath();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The StartingNode.
		/// </summary>
		[DataMember(Name = "StartingNode", IsRequired = false, Order = 1)]
		public NodeId StartingNode
		{
			get { return m_startingNode; }
			set { m_startingNode = value; }
		}

		/// <summary>
		/// The RelativePath.
		/// </summary>
		[DataMember(Name = "RelativePath", IsRequired = false, Order = 2)]
		public RelativePath RelativePath
		{
			get { return m_relativePath; }
			set { m_relativePath = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BrowsePath.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.BrowsePath; } }

		/// <summary>
		/// The BinaryEncodingId for BrowsePath.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BrowsePath_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BrowsePath.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.BrowsePath_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("StartingNode", StartingNode);
			encoder.WriteEncodeable("RelativePath", RelativePath, typeof(RelativePath));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StartingNode = decoder.ReadNodeId("StartingNode");
			RelativePath = (RelativePath)decoder.ReadEncodeable("RelativePath", typeof(RelativePath));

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

			BrowsePath value = encodeable as BrowsePath;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_startingNode, value.m_startingNode)) return false;
			if (!TypeUtils.IsEqual(m_relativePath, value.m_relativePath)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowsePath clone = (BrowsePath)this.MemberwiseClone();

			clone.m_startingNode = (NodeId)TypeUtils.Clone(m_startingNode);
			clone.m_relativePath = (RelativePath)TypeUtils.Clone(m_relativePath);

			return clone;
		}
		#endregion

		#region Application Data
		/// <summary>
		/// Data that the application attaches to the object; it is neither encoded nor compared.
		/// </summary>
		public object UserData { get; set; }
		#endregion

		#region Private Fields
		private NodeId m_startingNode;
		private RelativePath m_relativePath;
		#endregion
	}
	#endregion
}
