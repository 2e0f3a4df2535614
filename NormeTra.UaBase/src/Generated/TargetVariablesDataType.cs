using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TargetVariablesDataType Class
	/// <summary>
	/// The TargetVariablesDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class TargetVariablesDataType : SubscribedDataSetDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TargetVariablesDataType()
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
			m_targetVariables = new FieldTargetDataTypeCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The TargetVariables.
		/// </summary>
		[DataMember(Name = "TargetVariables", IsRequired = false, Order = 1)]
		public FieldTargetDataTypeCollection TargetVariables
		{
			get { return m_targetVariables; }

			set
			{
				m_targetVariables = value;

				if (value == null)
				{
					m_targetVariables = new FieldTargetDataTypeCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for TargetVariablesDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.TargetVariablesDataType; } }

		/// <summary>
		/// The BinaryEncodingId for TargetVariablesDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.TargetVariablesDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for TargetVariablesDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.TargetVariablesDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("TargetVariables", TargetVariables.ToArray(), typeof(FieldTargetDataType));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			TargetVariables = (FieldTargetDataTypeCollection)(FieldTargetDataType[])decoder.ReadEncodeableArray("TargetVariables", typeof(FieldTargetDataType));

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

			TargetVariablesDataType value = encodeable as TargetVariablesDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_targetVariables, value.m_targetVariables)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			TargetVariablesDataType clone = (TargetVariablesDataType)base.Clone();

			clone.m_targetVariables = (FieldTargetDataTypeCollection)TypeUtils.Clone(m_targetVariables);

			return clone;
		}
		#endregion

		#region Private Fields
		private FieldTargetDataTypeCollection m_targetVariables;
		#endregion
	}
	#endregion
}
