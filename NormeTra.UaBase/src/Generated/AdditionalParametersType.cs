using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AdditionalParametersType Class
	/// <summary>
	/// The AdditionalParametersType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AdditionalParametersType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AdditionalParametersType()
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
			m_parameters = new KeyValuePairCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Parameters.
		/// </summary>
		[DataMember(Name = "Parameters", IsRequired = false, Order = 1)]
		public KeyValuePairCollection Parameters
		{
			get { return m_parameters; }

			set
			{
				m_parameters = value;

				if (value == null)
				{
					m_parameters = new KeyValuePairCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AdditionalParametersType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.AdditionalParametersType; } }

		/// <summary>
		/// The BinaryEncodingId for AdditionalParametersType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AdditionalParametersType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AdditionalParametersType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.AdditionalParametersType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("Parameters", Parameters.ToArray(), typeof(KeyValuePair));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Parameters = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("Parameters", typeof(KeyValuePair));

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

			AdditionalParametersType value = encodeable as AdditionalParametersType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_parameters, value.m_parameters)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			AdditionalParametersType clone = (AdditionalParametersType)this.MemberwiseClone();

			clone.m_parameters = (KeyValuePairCollection)TypeUtils.Clone(m_parameters);

			return clone;
		}
		#endregion

		#region Private Fields
		private KeyValuePairCollection m_parameters;
		#endregion
	}
	#endregion
}
