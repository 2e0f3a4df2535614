using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CallMethodResult Class
	/// <summary>
	/// The CallMethodResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CallMethodResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CallMethodResult()
		{
			// The constructor and the OnDeserializing hook both run Initialize, giving one set of
			// defaults for both creation paths.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// The constructor is not run by DataContract deserialization. This hook sets defaults
			// before members are read, and absent members keep them.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// StatusCode starts as Good, so a default result reads as success until it is set
			// otherwise.
			m_statusCode = StatusCodes.Good;
			// The three collections start empty, not null. Encode passes them to the array writers
			// directly.
			m_inputArgumentResults = new StatusCodeCollection();
			m_inputArgumentDiagnosticInfos = new DiagnosticInfoCollection();
			m_outputArguments = new VariantCollection();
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
		/// The InputArgumentResults.
		/// </summary>
		[DataMember(Name = "InputArgumentResults", IsRequired = false, Order = 2)]
		public StatusCodeCollection InputArgumentResults
		{
			get { return m_inputArgumentResults; }

			set
			{
				m_inputArgumentResults = value;

				// Null is replaced by an empty collection here and in the two collection setters
				// below. The getters therefore never return null after an assignment through the
				// property.
				if (value == null)
				{
					m_inputArgumentResults = new StatusCodeCollection();
				}
			}
		}

		/// <summary>
		/// The InputArgumentDiagnosticInfos.
		/// </summary>
		[DataMember(Name = "InputArgumentDiagnosticInfos", IsRequired = false, Order = 3)]
		public DiagnosticInfoCollection InputArgumentDiagnosticInfos
		{
			get { return m_inputArgumentDiagnosticInfos; }

			set
			{
				m_inputArgumentDiagnosticInfos = value;

				if (value == null)
				{
					m_inputArgumentDiagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}

		/// <summary>
		/// The OutputArguments.
		/// </summary>
		[DataMember(Name = "OutputArguments", IsRequired = false, Order = 4)]
		public VariantCollection OutputArguments
		{
			get { return m_outputArguments; }

			set
			{
				m_outputArguments = value;

				if (value == null)
				{
					m_outputArguments = new VariantCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for CallMethodResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CallMethodResult; } }

		/// <summary>
		/// The BinaryEncodingId for CallMethodResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CallMethodResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for CallMethodResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CallMethodResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Writes happen under the Types.xsd namespace. PopNamespace restores the caller's
			// namespace and must stay paired with this call.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Write order follows DataMember Order 1 to 4 and the reads in Decode. Both sides must
			// change together.
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteStatusCodeArray("InputArgumentResults", InputArgumentResults);
			encoder.WriteDiagnosticInfoArray("InputArgumentDiagnosticInfos", InputArgumentDiagnosticInfos);
			encoder.WriteVariantArray("OutputArguments", OutputArguments);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads mirror Encode. The array results are assigned through the setters, so a null
			// array becomes an empty collection.
			StatusCode = decoder.ReadStatusCode("StatusCode");
			InputArgumentResults = decoder.ReadStatusCodeArray("InputArgumentResults");
			InputArgumentDiagnosticInfos = decoder.ReadDiagnosticInfoArray("InputArgumentDiagnosticInfos");
			OutputArguments = decoder.ReadVariantArray("OutputArguments");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Identical references are equal at once. `as` gives null for a null argument or
			// another type, which returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CallMethodResult value = encodeable as CallMethodResult;

			if (value == null)
			{
				return false;
			}

			// All four fields must match. The collections are compared by TypeUtils.IsEqual, not
			// by reference identity.
			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_inputArgumentResults, value.m_inputArgumentResults)) return false;
			if (!TypeUtils.IsEqual(m_inputArgumentDiagnosticInfos, value.m_inputArgumentDiagnosticInfos)) return false;
			if (!TypeUtils.IsEqual(m_outputArguments, value.m_outputArguments)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone makes a shallow copy. The status code and each collection are then
			// replaced with TypeUtils.Clone results.
			CallMethodResult clone = (CallMethodResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_inputArgumentResults = (StatusCodeCollection)TypeUtils.Clone(m_inputArgumentResults);
			clone.m_inputArgumentDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_inputArgumentDiagnosticInfos);
			clone.m_outputArguments = (VariantCollection)TypeUtils.Clone(m_outputArguments);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private StatusCodeCollection m_inputArgumentResults;
		private DiagnosticInfoCollection m_inputArgumentDiagnosticInfos;
		private VariantCollection m_outputArguments;
		#endregion
	}
	#endregion
}
