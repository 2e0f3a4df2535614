using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryModifiedEvent Class
	/// <summary>
	/// The HistoryModifiedEvent structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryModifiedEvent : HistoryEvent
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryModifiedEvent()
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
			m_modificationInfos = new ModificationInfoCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ModificationInfos.
		/// </summary>
		[DataMember(Name = "ModificationInfos", IsRequired = false, Order = 1)]
		public ModificationInfoCollection ModificationInfos
		{
			get { return m_modificationInfos; }

			set
			{
				m_modificationInfos = value;

				if (value == null)
				{
					m_modificationInfos = new ModificationInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for HistoryModifiedEvent.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.HistoryModifiedEvent; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryModifiedEvent.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryModifiedEvent_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryModifiedEvent.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryModifiedEvent_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("ModificationInfos", ModificationInfos.ToArray(), typeof(ModificationInfo));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ModificationInfos = (ModificationInfoCollection)(ModificationInfo[])decoder.ReadEncodeableArray("ModificationInfos", typeof(ModificationInfo));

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

			HistoryModifiedEvent value = encodeable as HistoryModifiedEvent;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_modificationInfos, value.m_modificationInfos)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			HistoryModifiedEvent clone = (HistoryModifiedEvent)base.Clone();

			clone.m_modificationInfos = (ModificationInfoCollection)TypeUtils.Clone(m_modificationInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private ModificationInfoCollection m_modificationInfos;
		#endregion
	}
	#endregion
}
