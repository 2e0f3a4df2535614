using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EventFilterResult Class
	/// <summary>
	/// The EventFilterResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EventFilterResult : MonitoringFilterResult
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EventFilterResult()
		{
			// The base constructor has run, and this Initialize sets only the fields of this
			// class.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors. This callback gives these fields
			// their defaults, and the base class's callback handles the base fields.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_selectClauseResults = new StatusCodeCollection();
			m_selectClauseDiagnosticInfos = new DiagnosticInfoCollection();
			// WhereClauseResult starts non-null, but unlike the two collections its setter accepts
			// null.
			m_whereClauseResult = new ContentFilterResult();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SelectClauseResults.
		/// </summary>
		[DataMember(Name = "SelectClauseResults", IsRequired = false, Order = 1)]
		public StatusCodeCollection SelectClauseResults
		{
			get { return m_selectClauseResults; }

			set
			{
				// A null value is replaced with an empty collection, so readers of
				// SelectClauseResults never see null.
				m_selectClauseResults = value;

				if (value == null)
				{
					m_selectClauseResults = new StatusCodeCollection();
				}
			}
		}

		/// <summary>
		/// The SelectClauseDiagnosticInfos.
		/// </summary>
		[DataMember(Name = "SelectClauseDiagnosticInfos", IsRequired = false, Order = 2)]
		public DiagnosticInfoCollection SelectClauseDiagnosticInfos
		{
			get { return m_selectClauseDiagnosticInfos; }

			set
			{
				// The same rule applies to the diagnostic infos: null becomes an empty collection.
				m_selectClauseDiagnosticInfos = value;

				if (value == null)
				{
					m_selectClauseDiagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}

		/// <summary>
		/// The WhereClauseResult.
		/// </summary>
		[DataMember(Name = "WhereClauseResult", IsRequired = false, Order = 3)]
		public ContentFilterResult WhereClauseResult
		{
			get { return m_whereClauseResult; }
			set { m_whereClauseResult = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EventFilterResult.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.EventFilterResult; } }

		/// <summary>
		/// The BinaryEncodingId for EventFilterResult.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EventFilterResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EventFilterResult.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.EventFilterResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// The base fields are written before these three, and Decode reads them in the same
			// order.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCodeArray("SelectClauseResults", SelectClauseResults);
			encoder.WriteDiagnosticInfoArray("SelectClauseDiagnosticInfos", SelectClauseDiagnosticInfos);
			encoder.WriteEncodeable("WhereClauseResult", WhereClauseResult, typeof(ContentFilterResult));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			SelectClauseResults = decoder.ReadStatusCodeArray("SelectClauseResults");
			SelectClauseDiagnosticInfos = decoder.ReadDiagnosticInfoArray("SelectClauseDiagnosticInfos");
			WhereClauseResult = (ContentFilterResult)decoder.ReadEncodeable("WhereClauseResult", typeof(ContentFilterResult));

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

			EventFilterResult value = encodeable as EventFilterResult;

			if (value == null)
			{
				return false;
			}

			// The base comparison runs only after the type check has passed.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_selectClauseResults, value.m_selectClauseResults)) return false;
			if (!TypeUtils.IsEqual(m_selectClauseDiagnosticInfos, value.m_selectClauseDiagnosticInfos)) return false;
			if (!TypeUtils.IsEqual(m_whereClauseResult, value.m_whereClauseResult)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// This relies on base.Clone returning an object of this runtime type. These fields are
			// then replaced so that the clone shares neither collection nor the WhereClauseResult.
			EventFilterResult clone = (EventFilterResult)base.Clone();

			clone.m_selectClauseResults = (StatusCodeCollection)TypeUtils.Clone(m_selectClauseResults);
			clone.m_selectClauseDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_selectClauseDiagnosticInfos);
			clone.m_whereClauseResult = (ContentFilterResult)TypeUtils.Clone(m_whereClauseResult);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCodeCollection m_selectClauseResults;
		private DiagnosticInfoCollection m_selectClauseDiagnosticInfos;
		private ContentFilterResult m_whereClauseResult;
		#endregion
	}
	#endregion
}
