using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowsePathResult Class
	/// <summary>
	/// The BrowsePathResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BrowsePathResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrowsePathResult()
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
			m_statusCode = StatusCodes.Good;
			m_targets = new BrowsePathTargetCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The StatusCode.
		/// </summary>
		[DataMember(Name = "StatusCode", IsRequired = false, Order = 1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode; }
			set { m_statusCode = value; }
		}

		/// <summary>
		/// The Targets.
		/// </summary>
		[DataMember(Name = "Targets", IsRequired = false, Order = 2)]
		public BrowsePathTargetCollection Targets
		{
			get { return m_targets; }

			set
			{
				m_targets = value;

				if (value == null)
				{
					m_targets = new BrowsePathTargetCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BrowsePathResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.BrowsePathResult; } }

		/// <summary>
		/// The BinaryEncodingId for BrowsePathResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BrowsePathResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BrowsePathResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.BrowsePathResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteEncodeableArray("Targets", Targets.ToArray(), typeof(BrowsePathTarget));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StatusCode = decoder.ReadStatusCode("StatusCode");
			Targets = (BrowsePathTargetCollection)(BrowsePathTarget[])decoder.ReadEncodeableArray("Targets", typeof(BrowsePathTarget));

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

			BrowsePathResult value = encodeable as BrowsePathResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_targets, value.m_targets)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BrowsePathResult clone = (BrowsePathResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_targets = (BrowsePathTargetCollection)TypeUtils.Clone(m_targets);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private BrowsePathTargetCollection m_targets;
		#endregion
	}
	#endregion
}
