using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
	/// <summary>
	/// Describes an annotation for an audit entry in the Server's auditing logs.
	/// </summary>
	[DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AnnotationDataType : IEncodeable, System.ICloneable
	{
		#region Private Fields
		private string m_annotation;
		private string m_discipline;
		private string m_uri;
		#endregion
		
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AnnotationDataType()
		{
			Initialize();
		}
		
		/// <summary>
		/// Called when the object is created during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// The serializer does not run the default constructor, so fields are reset here before
			// member values are read in.
			Initialize();
		}
		
		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{			
			// All three fields start as null, not empty strings, so an unset value stays distinct
			// from an empty one.
			m_annotation = null;			
			m_discipline = null;			
			m_uri = null;			
		}
		#endregion
		
		#region Public Properties
		/// <summary>
		/// A user specified annotation for the associated audit entry.
		/// </summary>
		[DataMember(Name="Annotation", IsRequired=false, Order=1)]
		public string Annotation
		{
			get { return m_annotation;  }
			set { m_annotation = value; }
		}

		/// <summary>
		/// The type of discipline that defines the annotation.
		/// </summary>
		[DataMember(Name="Discipline", IsRequired=false, Order=2)]
		public string Discipline
		{
			get { return m_discipline;  }
			set { m_discipline = value; }
		}

		/// <summary>
		/// The URI for the discipline that defines the annotation.
		/// </summary>
		[DataMember(Name="Uri", IsRequired=false, Order=3)]
		public string Uri
		{
			get { return m_uri;  }
			set { m_uri = value; }
		}
		#endregion
		
		#region IEncodeable Members

		/// <summary cref="IEncodeable.TypeId" />
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.AnnotationDataType; }
		}
		
		/// <summary cref="IEncodeable.BinaryEncodingId" />
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.AnnotationDataType_Encoding_DefaultBinary; }
		}

		/// <summary cref="IEncodeable.XmlEncodingId" />
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.AnnotationDataType_Encoding_DefaultXml; }
		}
		
		/// <summary cref="IEncodeable.Encode" />
		public virtual void Encode(IEncoder encoder)
		{
			// Field names are resolved against the standard Types namespace; PopNamespace must
			// follow so the encoder's namespace stack stays balanced for the caller.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Fields are written in the same order as the DataMember Order values and must match
			// the order Decode reads them, or the binary stream falls out of step.
			encoder.WriteString("Annotation", this.Annotation);
			encoder.WriteString("Discipline", Discipline);
			encoder.WriteString("Uri", Uri);
			encoder.PopNamespace();
		}
		
		/// <summary cref="IEncodeable.Decode" />
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads must mirror the write order in Encode: Annotation, then Discipline, then Uri.
			this.Annotation = decoder.ReadString("Annotation");
			Discipline = decoder.ReadString("Discipline");
			Uri = decoder.ReadString("Uri");
			decoder.PopNamespace();
		}

		/// <summary cref="IEncodeable.IsEqual(IEncodeable)" />
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance is equal to itself without comparing fields.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// Any object that is not an AnnotationDataType, including null, compares unequal.
			AnnotationDataType value = encodeable as AnnotationDataType;
		
			if (value == null)
			{
				return false;
			}

			// Comparison stops at the first differing field; TypeUtils.IsEqual handles the string
			// values, including null.
			if (!TypeUtils.IsEqual(m_annotation, value.m_annotation)) return false;
			if (!TypeUtils.IsEqual(m_discipline, value.m_discipline)) return false;
			if (!TypeUtils.IsEqual(m_uri, value.m_uri)) return false;

			return true;
		}

		/// <summary cref="IEncodeable.Clone" />
		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type, so a subclass calling base Clone still gets
			// an instance of its own type.
			AnnotationDataType clone = (AnnotationDataType)base.MemberwiseClone();

			// Each field is then replaced by a copy from TypeUtils.Clone so the clone shares no
			// references with the source.
			clone.Annotation = (string)TypeUtils.Clone(this.m_annotation);
			clone.Discipline = (string)TypeUtils.Clone(this.m_discipline);
			clone.Uri = (string)TypeUtils.Clone(this.m_uri);

			return clone;
		}
		#endregion
	}

	#region AnnotationDataTypeCollection Class
	/// <summary>
	/// A collection of AnnotationDataType objects.
	/// </summary>
	[CollectionDataContract(Name="ListOfAnnotationDataType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="AnnotationDataType")]
	public class AnnotationDataTypeCollection : List<AnnotationDataType>, ICloneable
	{
		#region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public AnnotationDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection the specified initial capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public AnnotationDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes with the specified collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public AnnotationDataTypeCollection(IEnumerable<AnnotationDataType> collection) : base(collection) {}
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator AnnotationDataTypeCollection(AnnotationDataType[] values)
        {
            // A null array yields an empty collection rather than null.
            if (values != null)
            {
                return new AnnotationDataTypeCollection(values);
            }

            return new AnnotationDataTypeCollection();
        }

        /// <summary>
        /// Converts the collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>A AnnotationDataType array.</returns>
        public static explicit operator AnnotationDataType[](AnnotationDataTypeCollection values)
        {
            // Converting a null collection yields a null array, so callers must handle null here.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
			AnnotationDataTypeCollection clone = new AnnotationDataTypeCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Elements are cloned one by one, giving a deep copy; a null element is passed
				// straight to TypeUtils.Clone.
				clone.Add((AnnotationDataType)TypeUtils.Clone(this[ii]));
			}
			
            return clone;
        }
        #endregion
	}
	#endregion
}
