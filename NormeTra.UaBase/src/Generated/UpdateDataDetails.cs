using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UpdateDataDetails Class
	/// <summary>
	/// The UpdateDataDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class UpdateDataDetails : HistoryUpdateDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UpdateDataDetails()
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
			m_nodeId = null;
			m_performInsertReplace = (PerformUpdateType)0;
			m_updateValues = new DataValueCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NodeId.
		/// </summary>
		[DataMember(Name = "NodeId", IsRequired = false, Order = 1)]
		public NodeId NodeId
		{
			get { return m_nodeId; }
			set { m_nodeId = value; }
		}

		/// <summary>
		/// The PerformInsertReplace.
		/// </summary>
		[DataMember(Name = "PerformInsertReplace", IsRequired = false, Order = 2)]
		public PerformUpdateType PerformInsertReplace
		{
			get { return m_performInsertReplace; }
			set { m_performInsertReplace = value; }
		}

		/// <summary>
		/// The UpdateValues.
		/// </summary>
		[DataMember(Name = "UpdateValues", IsRequired = false, Order = 3)]
		public DataValueCollection UpdateValues
		{
			get { return m_updateValues; }

			set
			{
				m_updateValues = value;

				if (value == null)
				{
					m_updateValues = new DataValueCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for UpdateDataDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.UpdateDataDetails; } }

		/// <summary>
		/// The BinaryEncodingId for UpdateDataDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UpdateDataDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for UpdateDataDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.UpdateDataDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteEnumerated("PerformInsertReplace", PerformInsertReplace);
			encoder.WriteDataValueArray("UpdateValues", UpdateValues);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NodeId = decoder.ReadNodeId("NodeId");
			PerformInsertReplace = (PerformUpdateType)decoder.ReadEnumerated("PerformInsertReplace", typeof(PerformUpdateType));
			UpdateValues = decoder.ReadDataValueArray("UpdateValues");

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

			UpdateDataDetails value = encodeable as UpdateDataDetails;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_performInsertReplace, value.m_performInsertReplace)) return false;
			if (!TypeUtils.IsEqual(m_updateValues, value.m_updateValues)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			UpdateDataDetails clone = (UpdateDataDetails)base.Clone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_performInsertReplace = (PerformUpdateType)TypeUtils.Clone(m_performInsertReplace);
			clone.m_updateValues = (DataValueCollection)TypeUtils.Clone(m_updateValues);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_nodeId;
		private PerformUpdateType m_performInsertReplace;
		private DataValueCollection m_updateValues;
		#endregion
	}
	#endregion
}
