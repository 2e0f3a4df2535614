using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region Annotation Class
	/// <summary>
	/// The Annotation structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class Annotation : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public Annotation()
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
			m_message = null;
			m_userName = null;
			m_annotationTime = DateTime.MinValue;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Message.
		/// </summary>
		[DataMember(Name = "Message", IsRequired = false, Order = 1)]
		public string Message
		{
			get { return m_message; }
			set { m_message = value; }
		}

		/// <summary>
		/// The UserName.
		/// </summary>
		[DataMember(Name = "UserName", IsRequired = false, Order = 2)]
		public string UserName
		{
			get { return m_userName; }
			set { m_userName = value; }
		}

		/// <summary>
		/// The AnnotationTime.
		/// </summary>
		[DataMember(Name = "AnnotationTime", IsRequired = false, Order = 3)]
		public DateTime AnnotationTime
		{
			get { return m_annotationTime; }
			set { m_annotationTime = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for Annotation.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.Annotation; } }

		/// <summary>
		/// The BinaryEncodingId for Annotation.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.Annotation_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for Annotation.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.Annotation_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Message", Message);
			encoder.WriteString("UserName", UserName);
			encoder.WriteDateTime("AnnotationTime", AnnotationTime);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Message = decoder.ReadString("Message");
			UserName = decoder.ReadString("UserName");
			AnnotationTime = decoder.ReadDateTime("AnnotationTime");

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

			Annotation value = encodeable as Annotation;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_message, value.m_message)) return false;
			if (!TypeUtils.IsEqual(m_userName, value.m_userName)) return false;
			if (!TypeUtils.IsEqual(m_annotationTime, value.m_annotationTime)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			Annotation clone = (Annotation)this.MemberwiseClone();

			clone.m_message = (string)TypeUtils.Clone(m_message);
			clone.m_userName = (string)TypeUtils.Clone(m_userName);
			clone.m_annotationTime = (DateTime)TypeUtils.Clone(m_annotationTime);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_message;
		private string m_userName;
		private DateTime m_annotationTime;
		#endregion
	}
	#endregion
}
