using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region ReceiveQosPriorityDataType Class
    /// <summary>
    /// A receive quality of service setting based on a priority label.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class ReceiveQosPriorityDataType : ReceiveQosDataType
    {
        #region Private Variables
        private string m_priorityLabel;
        #endregion

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ReceiveQosPriorityDataType()
        {
            Initialize();
        }

        /// <summary>
        /// The data contract serializer does not run constructors. This hook resets the fields
        /// before the members are filled in, so an absent PriorityLabel stays null rather than
        /// undefined.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_priorityLabel = null;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The priority label.
        /// </summary>
        [DataMember(Name = "PriorityLabel", IsRequired = false, Order = 1)]
        public string PriorityLabel
        {
            get { return m_priorityLabel; }
            set { m_priorityLabel = value; }
        }

        /// <summary>
        /// The type id the instance.
        /// </summary>
        public override ExpandedNodeId TypeId => DataTypeIds.ReceiveQosPriorityDataType;

        /// <summary>
        /// The binary encoding id for the instance.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.ReceiveQosPriorityDataType_Encoding_DefaultBinary;

        /// <summary>
        /// The XML encoding id for the instance.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId => ObjectIds.ReceiveQosPriorityDataType_Encoding_DefaultXml;
        #endregion

        #region IEncodeable Members

        /// <summary>
        /// Encodes the object.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            // Base fields are written before this class's fields, and Decode reads them back in
            // the same order. The binary encoding carries no field names, so reordering either
            // side shifts every later value.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteString("PriorityLabel", PriorityLabel);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public override void Decode(IDecoder decoder)
        {
            // The base type's fields come first in the stream, so they have to be read before the
            // label. This order must stay the same as the order used in Encode.
            base.Decode(decoder);

            // Each push has a matching pop below, so the base class's namespace scope is left as
            // it was. If a read throws, the pop is skipped and the scope is not restored.
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            // A label that is absent or null decodes to null, which is the same state the
            // constructor leaves. Round-tripping a null label therefore keeps it null.
            PriorityLabel = decoder.ReadString("PriorityLabel");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the objects contain identical property values.
        /// </summary>
        /// <param name="encodeable">The encodeable.</param>
        /// <returns>
        ///   <c>true</c> if the specified encodeable is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // The "as" cast rejects any type that is not this type or derived from it. A plain
            // ReceiveQosDataType with matching base fields therefore never compares equal to this
            // type.
            ReceiveQosPriorityDataType value = encodeable as ReceiveQosPriorityDataType;

            if (value == null)
            {
                return false;
            }

            // Base fields are compared only after the type check passes. The label alone is not
            // enough for equality.
            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_priorityLabel, value.m_priorityLabel))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
            // base.Clone is expected to return an instance of the runtime type, so the cast holds
            // for this class and anything derived from it. Cloning only the label here relies on
            // the base to copy its own fields.
            ReceiveQosPriorityDataType clone = (ReceiveQosPriorityDataType)base.Clone();

            clone.m_priorityLabel = (string)TypeUtils.Clone(this.m_priorityLabel);

            return clone;
        }
        #endregion
    }
    #endregion


    #region TransmitQosPriorityDataType Class
    /// <summary>
    /// A transmit quality of service setting based on a priority label.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class TransmitQosPriorityDataType : TransmitQosDataType
    {
        #region Private Variables
        private string m_priorityLabel;
        #endregion

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public TransmitQosPriorityDataType()
        {
            Initialize();
        }

        /// <summary>
        /// This resets the label to null before deserialization, since the serializer does not call
        /// the constructor.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_priorityLabel = null;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The priority label.
        /// </summary>
        [DataMember(Name = "PriorityLabel", IsRequired = false, Order = 1)]
        public string PriorityLabel
        {
            get { return m_priorityLabel; }
            set { m_priorityLabel = value; }
        }

        /// <summary>
        /// The type id the instance.
        /// </summary>
        public override ExpandedNodeId TypeId => DataTypeIds.TransmitQosPriorityDataType;

        /// <summary>
        /// The binary encoding id for the instance.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.TransmitQosPriorityDataType_Encoding_DefaultBinary;

        /// <summary>
        /// The XML encoding id for the instance.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId => ObjectIds.TransmitQosPriorityDataType_Encoding_DefaultXml;
        #endregion

        #region IEncodeable Members

        /// <summary>
        /// Encodes the object.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            // The field order matches Decode below, base fields first and then the label. Changing
            // the order on one side only would break round-tripping.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteString("PriorityLabel", PriorityLabel);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public override void Decode(IDecoder decoder)
        {
            // The base fields are read first, because Encode writes them before the label.
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            PriorityLabel = decoder.ReadString("PriorityLabel");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the objects contain identical property values.
        /// </summary>
        /// <param name="encodeable">The encodeable.</param>
        /// <returns>
        ///   <c>true</c> if the specified encodeable is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // The exact type, or a type derived from it, is required. A TransmitQosDataType that
            // is only the base type is never equal to this one.
            TransmitQosPriorityDataType value = encodeable as TransmitQosPriorityDataType;

            if (value == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_priorityLabel, value.m_priorityLabel))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
            // The base clone has to produce the runtime type for this cast to succeed. Only the
            // label is copied here.
            TransmitQosPriorityDataType clone = (TransmitQosPriorityDataType)base.Clone();

            clone.m_priorityLabel = (string)TypeUtils.Clone(this.m_priorityLabel);

            return clone;
        }
        #endregion
    }
    #endregion


    #region QuantityDimension Class
    /// <summary>
    /// A physical dimension of a quantity or unit.
    /// Each dimension corresponds to a base physical quantity. The dimension value represents the power of the corresponding
    /// quantity raised to the numerical value of the dimension value.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class QuantityDimension : IEncodeable, ICloneable
    {
        #region Private Variables
        private sbyte m_massExponent;
        private sbyte m_lengthExponent;
        private sbyte m_timeExponent;
        private sbyte m_electricCurrentExponent;
        private sbyte m_amountOfSubstanceExponent;
        private sbyte m_luminousIntensityExponent;
        private sbyte m_absoluteTemperatureExponent;
        private sbyte m_dimensionlessExponent;
        #endregion

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public QuantityDimension()
        {
            Initialize();
        }

        /// <summary>
        /// The serializer bypasses the constructor, so every exponent is reset to 0 here. A member
        /// missing from the input then reads as 0, not as leftover state.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// All exponents start at 0, which describes a dimensionless quantity. For example,
        /// velocity would set LengthExponent = 1 and TimeExponent = -1, with the rest left at 0.
        /// </summary>
        private void Initialize()
        {
            m_massExponent = 0;
            m_lengthExponent = 0;
            m_timeExponent = 0;
            m_electricCurrentExponent = 0;
            m_amountOfSubstanceExponent = 0;
            m_luminousIntensityExponent = 0;
            m_absoluteTemperatureExponent = 0;
            m_dimensionlessExponent = 0;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The exponent of the "mass" physical quantity for the dimension of the quantity or unit.
        /// </summary>
        [DataMember(Name = "MassExponent", IsRequired = false, Order = 1)]
        public sbyte MassExponent
        {
            get { return m_massExponent; }
            set { m_massExponent = value; }
        }

        /// <summary>
        /// The exponent of the "length" physical quantity for the dimension of the quantity or unit.
        /// </summary>
        [DataMember(Name = "LengthExponent", IsRequired = false, Order = 2)]
        public sbyte LengthExponent
        {
            get { return m_lengthExponent; }
            set { m_lengthExponent = value; }
        }

        /// <summary>
        /// The exponent of the "time" physical quantity for the dimension of the quantity or unit.
        /// </summary>
        [DataMember(Name = "TimeExponent", IsRequired = false, Order = 3)]
        public sbyte TimeExponent
        {
            get { return m_timeExponent; }
            set { m_timeExponent = value; }
        }

        /// <summary>
        /// The exponent of the "electric current" physical quantity for the dimension of the quantity or unit.
        /// </summary>
        [DataMember(Name = "ElectricCurrentExponent", IsRequired = false, Order = 4)]
        public sbyte ElectricCurrentExponent
        {
            get { return m_electricCurrentExponent; }
            set { m_electricCurrentExponent = value; }
        }

        /// <summary>
        /// The exponent of the "amount of substance" physical quantity for the dimension of the quantity or unit.
        /// </summary>
        [DataMember(Name = "AmountOfSubstanceExponent", IsRequired = false, Order = 5)]
        public sbyte AmountOfSubstanceExponent
        {
            get { return m_amountOfSubstanceExponent; }
            set { m_amountOfSubstanceExponent = value; }
        }

        /// <summary>
        /// The exponent of the "luminous intensity" physical quantity for the dimension of the quantity or unit.
        /// </summary>
        [DataMember(Name = "LuminousIntensityExponent", IsRequired = false, Order = 6)]
        public sbyte LuminousIntensityExponent
        {
            get { return m_luminousIntensityExponent; }
            set { m_luminousIntensityExponent = value; }
        }

        /// <summary>
        /// The exponent of the "absolute temperature" physical quantity for the dimension of the quantity or unit.
        /// </summary>
        [DataMember(Name = "AbsoluteTemperatureExponent", IsRequired = false, Order = 7)]
        public sbyte AbsoluteTemperatureExponent
        {
            get { return m_absoluteTemperatureExponent; }
            set { m_absoluteTemperatureExponent = value; }
        }

        /// <summary>
        /// The exponent of the "dimensionless" physical quantity for the dimension of the quantity or unit.
        /// </summary>
        [DataMember(Name = "DimensionlessExponent", IsRequired = false, Order = 8)]
        public sbyte DimensionlessExponent
        {
            get { return m_dimensionlessExponent; }
            set { m_dimensionlessExponent = value; }
        }

        /// <summary>
        /// The type id the instance.
        /// </summary>
        public virtual ExpandedNodeId TypeId => DataTypeIds.QuantityDimension;

        /// <summary>
        /// The binary encoding id for the instance.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.QuantityDimension_Encoding_DefaultBinary;

        /// <summary>
        /// The XML encoding id for the instance.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.QuantityDimension_Encoding_DefaultXml;
        #endregion

        #region IEncodeable Members

        /// <summary>
        /// Encodes the object.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public virtual void Encode(IEncoder encoder)
        {
            // The eight exponents are written in a fixed order that Decode mirrors exactly. Each
            // one is a single signed byte, so a value must fit in -128..127.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteSByte("MassExponent", MassExponent);
            encoder.WriteSByte("LengthExponent", LengthExponent);
            encoder.WriteSByte("TimeExponent", TimeExponent);
            encoder.WriteSByte("ElectricCurrentExponent", ElectricCurrentExponent);
            encoder.WriteSByte("AmountOfSubstanceExponent", AmountOfSubstanceExponent);
            encoder.WriteSByte("LuminousIntensityExponent", LuminousIntensityExponent);
            encoder.WriteSByte("AbsoluteTemperatureExponent", AbsoluteTemperatureExponent);
            encoder.WriteSByte("DimensionlessExponent", DimensionlessExponent);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public virtual void Decode(IDecoder decoder)
        {
            // The reads must follow the same order as the writes in Encode. In the binary form,
            // swapping any two of them silently exchanges those exponents.
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            MassExponent = decoder.ReadSByte("MassExponent");
            LengthExponent = decoder.ReadSByte("LengthExponent");
            TimeExponent = decoder.ReadSByte("TimeExponent");
            ElectricCurrentExponent = decoder.ReadSByte("ElectricCurrentExponent");
            AmountOfSubstanceExponent = decoder.ReadSByte("AmountOfSubstanceExponent");
            LuminousIntensityExponent = decoder.ReadSByte("LuminousIntensityExponent");
            AbsoluteTemperatureExponent = decoder.ReadSByte("AbsoluteTemperatureExponent");
            DimensionlessExponent = decoder.ReadSByte("DimensionlessExponent");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the objects contain identical property values.
        /// </summary>
        /// <param name="encodeable">The encodeable.</param>
        /// <returns>
        ///   <c>true</c> if the specified encodeable is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // Only a QuantityDimension or a subclass of it can be equal. Null or any other type
            // returns false.
            QuantityDimension value = encodeable as QuantityDimension;

            if (value == null)
            {
                return false;
            }

            // All eight exponents must match for equality. For example, force (mass 1, length 1,
            // time -2) differs from energy (mass 1, length 2, time -2) only in LengthExponent, and
            // that is enough to make them unequal.
            if (!TypeUtils.IsEqual(m_massExponent, value.m_massExponent)) return false;
            if (!TypeUtils.IsEqual(m_lengthExponent, value.m_lengthExponent)) return false;
            if (!TypeUtils.IsEqual(m_timeExponent, value.m_timeExponent)) return false;
            if (!TypeUtils.IsEqual(m_electricCurrentExponent, value.m_electricCurrentExponent)) return false;
            if (!TypeUtils.IsEqual(m_amountOfSubstanceExponent, value.m_amountOfSubstanceExponent)) return false;
            if (!TypeUtils.IsEqual(m_luminousIntensityExponent, value.m_luminousIntensityExponent)) return false;
            if (!TypeUtils.IsEqual(m_absoluteTemperatureExponent, value.m_absoluteTemperatureExponent)) return false;
            if (!TypeUtils.IsEqual(m_dimensionlessExponent, value.m_dimensionlessExponent)) return false;

            return true;
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        public virtual object Clone()
        {
            // The fields are all value types, so MemberwiseClone already copies them in full. The
            // assignments that follow produce the same values again.
            var clone = (QuantityDimension)this.MemberwiseClone();

            clone.m_massExponent = (sbyte)TypeUtils.Clone(this.m_massExponent);
            clone.m_lengthExponent = (sbyte)TypeUtils.Clone(this.m_lengthExponent);
            clone.m_timeExponent = (sbyte)TypeUtils.Clone(this.m_timeExponent);
            clone.m_electricCurrentExponent = (sbyte)TypeUtils.Clone(this.m_electricCurrentExponent);
            clone.m_amountOfSubstanceExponent = (sbyte)TypeUtils.Clone(this.m_amountOfSubstanceExponent);
            clone.m_luminousIntensityExponent = (sbyte)TypeUtils.Clone(this.m_luminousIntensityExponent);
            clone.m_absoluteTemperatureExponent = (sbyte)TypeUtils.Clone(this.m_absoluteTemperatureExponent);
            clone.m_dimensionlessExponent = (sbyte)TypeUtils.Clone(this.m_dimensionlessExponent);

            return clone;
        }
        #endregion
    }
    #endregion


    #region QuantityDimensionCollection Class
    /// <summary>
    /// A collection of QuantityDimension objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfQuantityDimension", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "QuantityDimension")]
    public class QuantityDimensionCollection : List<QuantityDimension>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public QuantityDimensionCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public QuantityDimensionCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public QuantityDimensionCollection(IEnumerable<QuantityDimension> collection) : base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator QuantityDimensionCollection(QuantityDimension[] values)
        {
            // A null array becomes an empty collection rather than null. Converting back with the
            // explicit operator then gives an empty array, not null.
            if (values != null)
            {
                return new QuantityDimensionCollection(values);
            }

            return new QuantityDimensionCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator QuantityDimension[](QuantityDimensionCollection values)
        {
            // Only a null collection maps to null. An empty collection gives an empty array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The capacity is set to the source count so the copy never reallocates while it
            // fills.
            var clone = new QuantityDimensionCollection(this.Count);

            foreach (var value in this)
            {
                // Each element is cloned on its own, so changes to the copy do not reach the
                // source. Null elements are passed to TypeUtils.Clone as they are.
                clone.Add((QuantityDimension)TypeUtils.Clone(value));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region QueryDataDescriptionCollection Class
    /// <summary>
    /// A collection of QueryDataDescription objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfQueryDataDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "QueryDataDescription")]
    public class QueryDataDescriptionCollection : List<QueryDataDescription>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public QueryDataDescriptionCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public QueryDataDescriptionCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public QueryDataDescriptionCollection(IEnumerable<QueryDataDescription> collection) : base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator QueryDataDescriptionCollection(QueryDataDescription[] values)
        {
            // A null array yields an empty collection, not null.
            if (values != null)
            {
                return new QueryDataDescriptionCollection(values);
            }

            return new QueryDataDescriptionCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator QueryDataDescription[](QueryDataDescriptionCollection values)
        {
            // A null collection returns null, and an empty one returns an empty array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new QueryDataDescriptionCollection(this.Count);

            foreach (var value in this)
            {
                // Each element is cloned individually so the copy shares no element instances with
                // the source.
                clone.Add((QueryDataDescription)TypeUtils.Clone(value));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region QueryDataSetCollection Class
    /// <summary>
    /// A collection of QueryDataSet objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfQueryDataSet", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "QueryDataSet")]
    public class QueryDataSetCollection : List<QueryDataSet>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public QueryDataSetCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public QueryDataSetCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public QueryDataSetCollection(IEnumerable<QueryDataSet> collection) : base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator QueryDataSetCollection(QueryDataSet[] values)
        {
            // A null array yields an empty collection, not null.
            if (values != null)
            {
                return new QueryDataSetCollection(values);
            }

            return new QueryDataSetCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator QueryDataSet[](QueryDataSetCollection values)
        {
            // A null collection returns null, and an empty one returns an empty array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new QueryDataSetCollection(this.Count);

            foreach (var value in this)
            {
                // Each element is cloned individually, which keeps the copy independent of the
                // source list.
                clone.Add((QueryDataSet)TypeUtils.Clone(value));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
