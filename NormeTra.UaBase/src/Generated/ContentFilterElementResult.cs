/*
 * Holds the outcome of one content filter element: an overall status code plus a collection of
 * per-operand status codes and a collection of per-operand diagnostic infos. Encode and Decode
 * move the three fields in one fixed order inside the pushed types namespace. Decode assigns
 * through the property setters, which replace null collections with empty ones. IsEqual compares
 * the fields one by one with TypeUtils, and Clone starts from a memberwise copy and then replaces
 * each field with TypeUtils.Clone's result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ContentFilterElementResult Class
	/// <summary>
	/// The ContentFilterElementResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ContentFilterElementResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ContentFilterElementResult()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization does not run the public constructor, so this hook is
			// what sets the defaults before members are read; fields absent from the input keep
			// these values.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// A fresh result starts as Good with both operand collections empty and non-null.
			m_statusCode = StatusCodes.Good;
			m_operandStatusCodes = new StatusCodeCollection();
			m_operandDiagnosticInfos = new DiagnosticInfoCollection();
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
		/// The OperandStatusCodes.
		/// </summary>
		[DataMember(Name = "OperandStatusCodes", IsRequired = false, Order = 2)]
		public StatusCodeCollection OperandStatusCodes
		{
			get { return m_operandStatusCodes; }

			set
			{
				// Assigning null does not leave the field null: the check below swaps in an empty
				// collection, so the getter never returns null.
				m_operandStatusCodes = value;

				if (value == null)
				{
					m_operandStatusCodes = new StatusCodeCollection();
				}
			}
		}

		/// <summary>
		/// The OperandDiagnosticInfos.
		/// </summary>
		[DataMember(Name = "OperandDiagnosticInfos", IsRequired = false, Order = 3)]
		public DiagnosticInfoCollection OperandDiagnosticInfos
		{
			get { return m_operandDiagnosticInfos; }

			set
			{
				m_operandDiagnosticInfos = value;

				// Same null-to-empty rule as OperandStatusCodes, applied to the diagnostic infos.
				if (value == null)
				{
					m_operandDiagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ContentFilterElementResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ContentFilterElementResult; } }

		/// <summary>
		/// The BinaryEncodingId for ContentFilterElementResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ContentFilterElementResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ContentFilterElementResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ContentFilterElementResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order must match the read order in Decode, because a reader that goes by
			// position would otherwise put each value into the wrong field.
			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteStatusCodeArray("OperandStatusCodes", OperandStatusCodes);
			encoder.WriteDiagnosticInfoArray("OperandDiagnosticInfos", OperandDiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// These assignments go through the setters, so a null array from the decoder becomes
			// an empty collection.
			StatusCode = decoder.ReadStatusCode("StatusCode");
			OperandStatusCodes = decoder.ReadStatusCodeArray("OperandStatusCodes");
			OperandDiagnosticInfos = decoder.ReadDiagnosticInfoArray("OperandDiagnosticInfos");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Identity short-circuit: the same instance is equal without any field being compared.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ContentFilterElementResult value = encodeable as ContentFilterElementResult;

			// A null argument, or one that is not a ContentFilterElementResult or derived type, is
			// never equal.
			if (value == null)
			{
				return false;
			}

			// Comparison stops at the first field that differs, in declaration order.
			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_operandStatusCodes, value.m_operandStatusCodes)) return false;
			if (!TypeUtils.IsEqual(m_operandDiagnosticInfos, value.m_operandDiagnosticInfos)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ContentFilterElementResult clone = (ContentFilterElementResult)this.MemberwiseClone();

			// MemberwiseClone left the clone sharing the original's collection references; these
			// lines replace each field with the result of TypeUtils.Clone.
			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_operandStatusCodes = (StatusCodeCollection)TypeUtils.Clone(m_operandStatusCodes);
			clone.m_operandDiagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_operandDiagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private StatusCodeCollection m_operandStatusCodes;
		private DiagnosticInfoCollection m_operandDiagnosticInfos;
		#endregion
	}
	#endregion
}
