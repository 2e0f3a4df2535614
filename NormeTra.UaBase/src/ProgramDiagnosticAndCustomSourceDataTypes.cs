using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
namespace NormeTra.UaBase
{
    /// <summary>
    /// The names given here set the XML element names, so renaming the class does not change the
    /// wire format.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfProgramDiagnosticDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ProgramDiagnosticDataType")]
    public class ProgramDiagnosticDataTypeCollection : List<NormeTra.UaBase.ProgramDiagnosticDataType>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ProgramDiagnosticDataTypeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ProgramDiagnosticDataTypeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ProgramDiagnosticDataTypeCollection(IEnumerable<NormeTra.UaBase.ProgramDiagnosticDataType> collection) : base(collection) {}
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count avoids regrowth while the elements are added.
            ProgramDiagnosticDataTypeCollection clone = new ProgramDiagnosticDataTypeCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is cloned, so changes to the copy's items never reach this
                // collection's items; null entries are passed as they are to TypeUtils.Clone.
                clone.Add((NormeTra.UaBase.ProgramDiagnosticDataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion

        #region Personalized Casting Functions
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ProgramDiagnosticDataTypeCollection(NormeTra.UaBase.ProgramDiagnosticDataType[] values)
        {
            // A null array gives an empty collection rather than null, so callers can enumerate
            // the result without a null check.
            if (values != null)
            {
                return new ProgramDiagnosticDataTypeCollection(values);
            }

            return new ProgramDiagnosticDataTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.ProgramDiagnosticDataType[](ProgramDiagnosticDataTypeCollection values)
        {
            if (values != null)
            {
                // ToArray copies the element references into a new array, so resizing the array
                // later leaves the collection unchanged.
                return values.ToArray();
            }

            // This is not symmetric with the implicit operator: a null collection gives a null
            // array, not an empty one.
            return null;
        }
        #endregion
    }
}

namespace NormeTra.UaBase
{
    [System.Runtime.Serialization.DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class PublishedDataSetCustomSourceDataType : PublishedDataSetSourceDataType
    {
        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public PublishedDataSetCustomSourceDataType()
        {
            Initialize();
        }
        #endregion

        #region Fields
        private bool m_cyclicDataSet;
        #endregion

        #region Public Properties
        /// <summary>
        /// If TRUE every field of the PublishedDataSet shall have the same publishing point.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "CyclicDataSet", IsRequired = false, Order = 1)]
        public bool CyclicDataSet
        {
            get { return m_cyclicDataSet; }
            set { m_cyclicDataSet = value; }
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
            // The base clone makes an object of the runtime type, so this cast holds; only the
            // field declared here is copied after it.
            PublishedDataSetCustomSourceDataType clone = (PublishedDataSetCustomSourceDataType)base.Clone();

            clone.m_cyclicDataSet = (bool)NormeTra.UaBase.TypeUtils.Clone(m_cyclicDataSet);

            return clone;
        }
        #endregion

        #region Serialization / Deserialization Callbacks
        /// <summary>
        /// DataContract deserialization does not run constructors, so this hook resets the field to
        /// false before members are read; a message that omits the optional CyclicDataSet member
        /// then keeps false.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // False is the default both for new objects and for deserialized messages that omit
            // the member.
            m_cyclicDataSet = false;
        }
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// Returns the type id used when encoding extension objects.
        /// </summary>
        public override NormeTra.UaBase.ExpandedNodeId TypeId
        {
            get { return NormeTra.UaBase.DataTypeIds.PublishedDataSetCustomSourceDataType; }
        }

        /// <summary>
        /// Returns the binary encoding id used when encoding extension objects.
        /// </summary>
        public override NormeTra.UaBase.ExpandedNodeId BinaryEncodingId
        {
            get { return NormeTra.UaBase.ObjectIds.PublishedDataSetCustomSourceDataType_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// Returns the XML encoding id used when encoding extension objects.
        /// </summary>
        public override NormeTra.UaBase.ExpandedNodeId XmlEncodingId
        {
            get { return NormeTra.UaBase.ObjectIds.PublishedDataSetCustomSourceDataType_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the object in a data encoder.
        /// </summary>
        public override void Encode(NormeTra.UaBase.IEncoder encoder)
        {
            // Base fields are written before CyclicDataSet, and Decode reads them in the same
            // order; in binary encoding the stream has no field names, so a change to either order
            // breaks round trips.
            base.Encode(encoder);

            // The push is matched by the pop below, so the namespace change stays limited to this
            // type's own fields.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteBoolean("CyclicDataSet", CyclicDataSet);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object from a data decoder.
        /// </summary>
        public override void Decode(NormeTra.UaBase.IDecoder decoder)
        {
            // This must mirror Encode exactly: base fields first, then CyclicDataSet inside the
            // same namespace.
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            CyclicDataSet = decoder.ReadBoolean("CyclicDataSet");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks for equality.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            PublishedDataSetCustomSourceDataType value = encodeable as PublishedDataSetCustomSourceDataType;

            if (value == null)
            {
                return false;
            }

            // The base fields are compared only after the type check, so a base-typed object with
            // matching base fields never counts as equal to this derived type.
            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_cyclicDataSet, value.m_cyclicDataSet)) return false;

            return true;
        }
        #endregion
    }
}
