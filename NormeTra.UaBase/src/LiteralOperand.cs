using System;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
  #region LiteralOperand Class
  /// <summary>
  /// A filter operand that holds a literal value.
  /// </summary>
  [DataContract(Namespace = Namespaces.OpcUaXsd)]
  public class LiteralOperand : FilterOperand, IFormattable
  {
    #region Constructor
    /// <summary>
    /// Initializes the object with default values.
    /// </summary>
    public LiteralOperand()
    {
      // A new operand starts with Variant.Null as its value.
      Initialize();
    }

    /// <summary>
    /// Initializes the object before deserialization.
    /// </summary>
    [OnDeserializing]
    private void Initialize(StreamingContext context)
    {
      // DataContractSerializer does not run constructors, so this hook is what resets m_value
      // before members are read.
      Initialize();
    }

    /// <summary>
    /// Sets the fields to their default values.
    /// </summary>
    private void Initialize()
    {
      m_value = Variant.Null;
    }
    #endregion

    #region Public Properties
    /// <summary>
      /// The value of the literal.
    /// </summary>
    [DataMember(Name = "Value", IsRequired = false, Order = 1)]
    public Variant Value
    {
      get { return m_value;  }
      set { m_value = value; }
    }
    #endregion
    
    #region IEncodeable Members
    /// <summary cref="FilterOperand.TypeId" />
    public override ExpandedNodeId TypeId { get { return NormeTra.UaBase.DataTypeIds.LiteralOperand; } }
    /// <summary cref="FilterOperand.BinaryEncodingId" />
    public override ExpandedNodeId BinaryEncodingId { get { return NormeTra.UaBase.ObjectIds.LiteralOperand_Encoding_DefaultBinary; } }
    /// <summary cref="FilterOperand.XmlEncodingId" />
    public override ExpandedNodeId XmlEncodingId { get { return NormeTra.UaBase.ObjectIds.LiteralOperand_Encoding_DefaultXml; } }

    /// <summary cref="FilterOperand.Encode(IEncoder)" />
    public override void Encode(IEncoder encoder)
    {
      // Base fields are written first; Decode must read them in the same order.
      base.Encode(encoder);

      // Must stay paired with the PopNamespace below.
      encoder.PushNamespace(NormeTra.UaBase.Namespaces.OpcUaXsd);

      // The field name matches the DataMember name "Value".
      encoder.WriteVariant("Value", Value);

      encoder.PopNamespace();
    }

    /// <summary cref="FilterOperand.Decode(IDecoder)" />
    public override void Decode(IDecoder decoder)
    {
      // Reads in the order Encode writes: base fields, then Value.
      base.Decode(decoder);

      decoder.PushNamespace(NormeTra.UaBase.Namespaces.OpcUaXsd);

      Value = decoder.ReadVariant("Value");

      decoder.PopNamespace();
    }

    /// <summary cref="FilterOperand.IsEqual(IEncodeable)" />
    public override bool IsEqual(IEncodeable encodeable)
    {
      if (Object.ReferenceEquals(this, encodeable))
      {
        return true;
      }

      // Null or any other type fails this cast and compares unequal.
      LiteralOperand value = encodeable as LiteralOperand;

      if (value == null)
      {
        return false;
      }

      // Base fields are compared before the value.
      if (!base.IsEqual(encodeable))
      {
          return false;
      }

      if (!TypeUtils.IsEqual(m_value, value.m_value))
      {
          return false;
      }

      return true;
    }

    /// <summary cref="FilterOperand.Clone()" />
    public override object Clone()
    {
      // The cast assumes base.Clone returns an object of this runtime type; otherwise it throws
      // InvalidCastException.
      var clone = (LiteralOperand)base.Clone();

      // The value is assigned through TypeUtils.Clone rather than sharing this operand's m_value.
      clone.m_value = (Variant)TypeUtils.Clone(m_value);

      return clone;
    }
    #endregion
    
    #region Public Methods

    /// <summary>
      ///  The value of the literal.
    /// </summary>
    public override string ToString()
    {
      // A null format takes the only supported path, so the check below passes.
      return ToString((string)null, null);
    }

    /// <summary>
    /// Returns the value of the literal as text.
    /// </summary>
    public string ToString(
      string format,
      IFormatProvider formatProvider)
    {
      // check for return as a scalar.
      if (!String.IsNullOrEmpty(format))
      {
        // Any non-empty format is rejected; formatProvider is ignored in every case.
        throw new FormatException(
          "The format string is not supported. '" + format + "'");
      }

      // return value as a scalar.
      return m_value.ToString();
    }
    #endregion
    
    #region Private Fields
    private Variant m_value;
    #endregion
  }
  #endregion
}
