using System;
using NormeTra.UaBase;
using Range = NormeTra.UaBase.Range;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The <see cref="AlarmStateVariableModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=32244, NamespaceUri="http://opcfoundation.org/UA/")]
    public class AlarmStateVariableModel : BaseDataVariableModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public AlarmStateVariableModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public AlarmStateVariableModel(AlarmStateVariableModel template, DummyArgument dummy = null) : base(template, null)
        {
            // A null template leaves every field at its default: zero for the counters and
            // severities, null for Filter.
            if (template != null)
            {
                // Counters and severities are value types, so plain assignment gives the new
                // instance its own copy.
                ActiveCount = template.ActiveCount;
                // Array.Clone-style copies aside, Clone here must return a ContentFilter or the
                // `as` cast leaves Filter null. The copy goes through the property setter, so
                // SetField runs just as it would for a later assignment.
                Filter = template.Filter == null ? null : template.Filter.Clone() as ContentFilter;
                HighestActiveSeverity = template.HighestActiveSeverity;
                HighestUnackSeverity = template.HighestUnackSeverity;
                UnacknowledgedCount = template.UnacknowledgedCount;
                UnconfirmedCount = template.UnconfirmedCount;
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// An local cache for the ActiveCount instance declaration.
        /// </summary>
        private uint m_ActiveCount;
        
        /// <summary>
        /// The value of the AlarmMask instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public AlarmMask Value
        {
            get
            {
                // An unset value reads as 0, the enum value with no flags set, instead of throwing
                // on the unboxing cast.
                if (base.Value == null)
                {
                    return 0;
                }

                // The unboxing cast needs the stored object to be an AlarmMask, or its underlying
                // type boxed exactly. Any other boxed type throws InvalidCastException.
                return (AlarmMask)base.Value;
            }
            
            set
            {
                // Assigning the enum boxes it into the untyped base value. The getter above relies
                // on that boxed type.
                base.Value = value;
            }
        }
        
        /// <summary>
        /// The value of the ActiveCount instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public uint ActiveCount
        {
            get
            {
                return m_ActiveCount;
            }

            set
            {
                SetField(ref m_ActiveCount, value, "ActiveCount");
            }
        }
        
        /// <summary>
        /// An local cache for the Filter instance declaration.
        /// </summary>
        private ContentFilter m_Filter;
        
        /// <summary>
        /// The value of the Filter instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ContentFilter Filter
        {
            get
            {
                return m_Filter;
            }

            set
            {
                SetField(ref m_Filter, value, "Filter");
            }
        }
        
        /// <summary>
        /// An local cache for the HighestActiveSeverity instance declaration.
        /// </summary>
        private ushort m_HighestActiveSeverity;
        
        /// <summary>
        /// The value of the HighestActiveSeverity instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ushort HighestActiveSeverity
        {
            get
            {
                return m_HighestActiveSeverity;
            }

            set
            {
                SetField(ref m_HighestActiveSeverity, value, "HighestActiveSeverity");
            }
        }
        
        /// <summary>
        /// An local cache for the HighestUnackSeverity instance declaration.
        /// </summary>
        private ushort m_HighestUnackSeverity;
        
        /// <summary>
        /// The value of the HighestUnackSeverity instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public ushort HighestUnackSeverity
        {
            get
            {
                return m_HighestUnackSeverity;
            }

            set
            {
                SetField(ref m_HighestUnackSeverity, value, "HighestUnackSeverity");
            }
        }
        
        /// <summary>
        /// An local cache for the UnacknowledgedCount instance declaration.
        /// </summary>
        private uint m_UnacknowledgedCount;
        
        /// <summary>
        /// The value of the UnacknowledgedCount instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public uint UnacknowledgedCount
        {
            get
            {
                return m_UnacknowledgedCount;
            }

            set
            {
                SetField(ref m_UnacknowledgedCount, value, "UnacknowledgedCount");
            }
        }
        
        /// <summary>
        /// An local cache for the UnconfirmedCount instance declaration.
        /// </summary>
        private uint m_UnconfirmedCount;
        
        /// <summary>
        /// The value of the UnconfirmedCount instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public uint UnconfirmedCount
        {
            get
            {
                return m_UnconfirmedCount;
            }

            set
            {
                SetField(ref m_UnconfirmedCount, value, "UnconfirmedCount");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="AudioVariableModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=17986, NamespaceUri="http://opcfoundation.org/UA/")]
    public class AudioVariableModel : BaseDataVariableModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public AudioVariableModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public AudioVariableModel(AudioVariableModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With a null template all three identifiers stay null.
            if (template != null)
            {
                // Skipping a null source leaves the field at its initial null, the same result as
                // assigning null.
                if (template.AgencyId != null)
                {
                    // string.Clone returns the same instance. Strings are immutable, so sharing it
                    // with the template is harmless.
                    AgencyId = template.AgencyId.Clone() as string;
                }
                if (template.ListId != null)
                {
                    ListId = template.ListId.Clone() as string;
                }
                if (template.VersionId != null)
                {
                    VersionId = template.VersionId.Clone() as string;
                }
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public byte[] Value
        {
            get
            {
                // This is a reference cast, so an unset value comes back as null, not as an empty
                // array. A stored value of another type throws InvalidCastException.
                return (byte[])base.Value;
            }
            
            set
            {
                // The array is stored by reference. A caller that later mutates it also changes
                // what this variable holds.
                base.Value = value;
            }
        }
        
        /// <summary>
        /// An local cache for the AgencyId instance declaration.
        /// </summary>
        private string m_AgencyId;
        
        /// <summary>
        /// The value of the AgencyId instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string AgencyId
        {
            get
            {
                return m_AgencyId;
            }

            set
            {
                SetField(ref m_AgencyId, value, "AgencyId");
            }
        }
        
        /// <summary>
        /// An local cache for the ListId instance declaration.
        /// </summary>
        private string m_ListId;
        
        /// <summary>
        /// The value of the ListId instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string ListId
        {
            get
            {
                return m_ListId;
            }

            set
            {
                SetField(ref m_ListId, value, "ListId");
            }
        }
        
        /// <summary>
        /// An local cache for the VersionId instance declaration.
        /// </summary>
        private string m_VersionId;
        
        /// <summary>
        /// The value of the VersionId instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string VersionId
        {
            get
            {
                return m_VersionId;
            }

            set
            {
                SetField(ref m_VersionId, value, "VersionId");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="BitFieldModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=32431, NamespaceUri="http://opcfoundation.org/UA/")]
    public class BitFieldModel : BaseDataVariableModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public BitFieldModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public BitFieldModel(BitFieldModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With a null template BitFieldsDefinitions stays null.
            if (template != null)
            {
                // Array.Clone is shallow. The new array is independent, but each
                // BitFieldDefinition element is shared with the template.
                BitFieldsDefinitions = template.BitFieldsDefinitions == null ? null : template.BitFieldsDefinitions.Clone() as BitFieldDefinition[];
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// An local cache for the BitFieldsDefinitions instance declaration.
        /// </summary>
        private BitFieldDefinition[] m_BitFieldsDefinitions;
        
        /// <summary>
        /// The value of the BitFieldsDefinitions instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public BitFieldDefinition[] BitFieldsDefinitions
        {
            get
            {
                return m_BitFieldsDefinitions;
            }

            set
            {
                SetField(ref m_BitFieldsDefinitions, value, "BitFieldsDefinitions");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="BitFieldModel{T}"/> data variable.
    /// </summary>
    public class BitFieldModel<T> : BitFieldModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public BitFieldModel() : this(null)
        {
            /* empty */
        }

        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public BitFieldModel(BitFieldModel<T> template) : base(template)
        {
            // The base constructor has already copied BitFieldsDefinitions at this point, so only
            // the value is taken here.
            if (template != null)
            {
                // The template's getter has already turned a null into default(T). A template with
                // no value therefore gives this instance default(T) stored explicitly, not null.
                Value = template.Value;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new T Value
        {
            // `new` hides the base Value; it does not override it. Reads through a base-typed
            // reference skip this getter and its default(T) fallback.
            get
            {
                object value = base.Value;

                if (value == null)
                {
                    // For a value-type T, default(T) is zero or its equivalent. For a reference T
                    // it stays null, and the cast below then passes.
                    value = default(T);
                }

                // An unboxing cast needs an exact type match. For example, a boxed int read with T
                // = long throws InvalidCastException.
                return (T)value;
            }

            set
            {
                // A value-type T is boxed here, so later reads unbox this same type.
                base.Value = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="BuildInfoModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=3051, NamespaceUri="http://opcfoundation.org/UA/")]
    public class BuildInfoModel : BaseDataVariableModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public BuildInfoModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public BuildInfoModel(BuildInfoModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With a null template every field keeps its default: DateTime.MinValue for BuildDate
            // and null for the strings.
            if (template != null)
            {
                // DateTime is a value type, so plain assignment copies it.
                BuildDate = template.BuildDate;
                // The ternary keeps a null source as null. The non-null branch returns the same
                // immutable string instance.
                BuildNumber = template.BuildNumber == null ? null : template.BuildNumber.Clone() as string;
                ManufacturerName = template.ManufacturerName == null ? null : template.ManufacturerName.Clone() as string;
                ProductName = template.ProductName == null ? null : template.ProductName.Clone() as string;
                ProductUri = template.ProductUri == null ? null : template.ProductUri.Clone() as string;
                SoftwareVersion = template.SoftwareVersion == null ? null : template.SoftwareVersion.Clone() as string;
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public BuildInfo Value
        {
            get
            {
                // A null base value gives null. A stored object of any other type makes the cast
                // throw.
                return (BuildInfo)base.Value;
            }
            
            set
            {
                base.Value = value;
            }
        }
        
        /// <summary>
        /// An local cache for the BuildDate instance declaration.
        /// </summary>
        private DateTime m_BuildDate;
        
        /// <summary>
        /// The value of the BuildDate instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public DateTime BuildDate
        {
            get
            {
                return m_BuildDate;
            }

            set
            {
                SetField(ref m_BuildDate, value, "BuildDate");
            }
        }
        
        /// <summary>
        /// An local cache for the BuildNumber instance declaration.
        /// </summary>
        private string m_BuildNumber;
        
        /// <summary>
        /// The value of the BuildNumber instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string BuildNumber
        {
            get
            {
                return m_BuildNumber;
            }

            set
            {
                SetField(ref m_BuildNumber, value, "BuildNumber");
            }
        }
        
        /// <summary>
        /// An local cache for the ManufacturerName instance declaration.
        /// </summary>
        private string m_ManufacturerName;
        
        /// <summary>
        /// The value of the ManufacturerName instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string ManufacturerName
        {
            get
            {
                return m_ManufacturerName;
            }

            set
            {
                SetField(ref m_ManufacturerName, value, "ManufacturerName");
            }
        }
        
        /// <summary>
        /// An local cache for the ProductName instance declaration.
        /// </summary>
        private string m_ProductName;
        
        /// <summary>
        /// The value of the ProductName instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string ProductName
        {
            get
            {
                return m_ProductName;
            }

            set
            {
                SetField(ref m_ProductName, value, "ProductName");
            }
        }
        
        /// <summary>
        /// An local cache for the ProductUri instance declaration.
        /// </summary>
        private string m_ProductUri;
        
        /// <summary>
        /// The value of the ProductUri instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string ProductUri
        {
            get
            {
                return m_ProductUri;
            }

            set
            {
                SetField(ref m_ProductUri, value, "ProductUri");
            }
        }
        
        /// <summary>
        /// An local cache for the SoftwareVersion instance declaration.
        /// </summary>
        private string m_SoftwareVersion;
        
        /// <summary>
        /// The value of the SoftwareVersion instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string SoftwareVersion
        {
            get
            {
                return m_SoftwareVersion;
            }

            set
            {
                SetField(ref m_SoftwareVersion, value, "SoftwareVersion");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="CartesianCoordinatesModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=18772, NamespaceUri="http://opcfoundation.org/UA/")]
    public class CartesianCoordinatesModel : BaseDataVariableModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public CartesianCoordinatesModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public CartesianCoordinatesModel(CartesianCoordinatesModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With a null template LengthUnit stays null.
            if (template != null)
            {
                if (template.LengthUnit != null)
                {
                    // This relies on Clone returning an EUInformation. Any other result becomes
                    // null through `as`.
                    LengthUnit = template.LengthUnit.Clone() as EUInformation;
                }
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public CartesianCoordinates Value
        {
            get
            {
                return (CartesianCoordinates)base.Value;
            }
            
            set
            {
                base.Value = value;
            }
        }
        
        /// <summary>
        /// An local cache for the LengthUnit instance declaration.
        /// </summary>
        private EUInformation m_LengthUnit;
        
        /// <summary>
        /// The value of the LengthUnit instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public EUInformation LengthUnit
        {
            get
            {
                return m_LengthUnit;
            }

            set
            {
                SetField(ref m_LengthUnit, value, "LengthUnit");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="ThreeDCartesianCoordinatesModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=18774, NamespaceUri="http://opcfoundation.org/UA/")]
    public class ThreeDCartesianCoordinatesModel : CartesianCoordinatesModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public ThreeDCartesianCoordinatesModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public ThreeDCartesianCoordinatesModel(ThreeDCartesianCoordinatesModel template, DummyArgument dummy = null) : base(template, null)
        {
            // The base constructor has already copied LengthUnit before the coordinates are set
            // here.
            if (template != null)
            {
                // Doubles copy by value, so later edits on either instance stay separate.
                X = template.X;
                Y = template.Y;
                Z = template.Z;
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public ThreeDCartesianCoordinates Value
        {
            get
            {
                // This hides CartesianCoordinatesModel.Value. The cast needs the stored object to
                // be a ThreeDCartesianCoordinates, otherwise it throws.
                return (ThreeDCartesianCoordinates)base.Value;
            }
            
            set
            {
                base.Value = value;
            }
        }
        
        /// <summary>
        /// An local cache for the X instance declaration.
        /// </summary>
        private double m_X;
        
        /// <summary>
        /// The value of the X instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public double X
        {
            get
            {
                return m_X;
            }

            set
            {
                SetField(ref m_X, value, "X");
            }
        }
        
        /// <summary>
        /// An local cache for the Y instance declaration.
        /// </summary>
        private double m_Y;
        
        /// <summary>
        /// The value of the Y instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public double Y
        {
            get
            {
                return m_Y;
            }

            set
            {
                SetField(ref m_Y, value, "Y");
            }
        }
        
        /// <summary>
        /// An local cache for the Z instance declaration.
        /// </summary>
        private double m_Z;
        
        /// <summary>
        /// The value of the Z instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public double Z
        {
            get
            {
                return m_Z;
            }

            set
            {
                SetField(ref m_Z, value, "Z");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="ConditionVariableModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=9002, NamespaceUri="http://opcfoundation.org/UA/")]
    public class ConditionVariableModel : BaseDataVariableModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public ConditionVariableModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public ConditionVariableModel(ConditionVariableModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With a null template SourceTimestamp stays DateTime.MinValue.
            if (template != null)
            {
                // DateTime copies by value.
                SourceTimestamp = template.SourceTimestamp;
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// An local cache for the SourceTimestamp instance declaration.
        /// </summary>
        private DateTime m_SourceTimestamp;
        
        /// <summary>
        /// The value of the SourceTimestamp instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public DateTime SourceTimestamp
        {
            get
            {
                return m_SourceTimestamp;
            }

            set
            {
                SetField(ref m_SourceTimestamp, value, "SourceTimestamp");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="DataItemModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=2365, NamespaceUri="http://opcfoundation.org/UA/")]
    public class DataItemModel : BaseDataVariableModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public DataItemModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public DataItemModel(DataItemModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With a null template Definition and ValuePrecision both stay null.
            if (template != null)
            {
                if (template.Definition != null)
                {
                    // The same immutable string instance is shared with the template.
                    Definition = template.Definition.Clone() as string;
                }
                // An absent precision is not copied, so the field keeps its initial null. That is
                // the same outcome as copying the null.
                if (template.ValuePrecision != null)
                {
                    // A double? with a value copies by value, not by reference.
                    ValuePrecision = template.ValuePrecision;
                }
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// An local cache for the Definition instance declaration.
        /// </summary>
        private string m_Definition;
        
        /// <summary>
        /// The value of the Definition instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public string Definition
        {
            get
            {
                return m_Definition;
            }

            set
            {
                SetField(ref m_Definition, value, "Definition");
            }
        }
        
        /// <summary>
        /// An local cache for the ValuePrecision instance declaration.
        /// </summary>
        private double? m_ValuePrecision;
        
        /// <summary>
        /// The value of the ValuePrecision instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public double? ValuePrecision
        {
            get
            {
                return m_ValuePrecision;
            }

            set
            {
                SetField(ref m_ValuePrecision, value, "ValuePrecision");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="DataItemModel{T}"/> data variable.
    /// </summary>
    public class DataItemModel<T> : DataItemModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public DataItemModel() : this(null)
        {
            /* empty */
        }

        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public DataItemModel(DataItemModel<T> template) : base(template)
        {
            // DataItemModel's constructor has already copied Definition and ValuePrecision, so
            // only Value remains.
            if (template != null)
            {
                // A template with no value stores default(T) here, because its getter substitutes
                // that value for null.
                Value = template.Value;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new T Value
        {
            // This hides the base Value, so reads through a DataItemModel reference bypass the
            // default(T) fallback.
            get
            {
                object value = base.Value;

                if (value == null)
                {
                    // For value types this gives zero. For reference types it stays null, and the
                    // cast below still succeeds.
                    value = default(T);
                }

                // The unboxing cast needs the exact stored type. For example, a boxed float with T
                // = double throws.
                return (T)value;
            }

            set
            {
                base.Value = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="BaseAnalogModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=15318, NamespaceUri="http://opcfoundation.org/UA/")]
    public class BaseAnalogModel : DataItemModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public BaseAnalogModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public BaseAnalogModel(BaseAnalogModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With a null template all three properties stay null. DataItemModel has already
            // copied its own fields.
            if (template != null)
            {
                if (template.EngineeringUnits != null)
                {
                    // A non-EUInformation result from Clone would turn into null here through
                    // `as`.
                    EngineeringUnits = template.EngineeringUnits.Clone() as EUInformation;
                }
                if (template.EURange != null)
                {
                    // EURange and InstrumentRange each get their own clone, so they never share an
                    // instance with the template.
                    EURange = template.EURange.Clone() as Range;
                }
                if (template.InstrumentRange != null)
                {
                    InstrumentRange = template.InstrumentRange.Clone() as Range;
                }
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// An local cache for the EngineeringUnits instance declaration.
        /// </summary>
        private EUInformation m_EngineeringUnits;
        
        /// <summary>
        /// The value of the EngineeringUnits instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public EUInformation EngineeringUnits
        {
            get
            {
                return m_EngineeringUnits;
            }

            set
            {
                SetField(ref m_EngineeringUnits, value, "EngineeringUnits");
            }
        }
        
        /// <summary>
        /// An local cache for the EURange instance declaration.
        /// </summary>
        private Range m_EURange;
        
        /// <summary>
        /// The value of the EURange instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public Range EURange
        {
            get
            {
                return m_EURange;
            }

            set
            {
                SetField(ref m_EURange, value, "EURange");
            }
        }
        
        /// <summary>
        /// An local cache for the InstrumentRange instance declaration.
        /// </summary>
        private Range m_InstrumentRange;
        
        /// <summary>
        /// The value of the InstrumentRange instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public Range InstrumentRange
        {
            get
            {
                return m_InstrumentRange;
            }

            set
            {
                SetField(ref m_InstrumentRange, value, "InstrumentRange");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="BaseAnalogModel{T}"/> data variable.
    /// </summary>
    public class BaseAnalogModel<T> : BaseAnalogModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public BaseAnalogModel() : this(null)
        {
            /* empty */
        }

        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public BaseAnalogModel(BaseAnalogModel<T> template) : base(template)
        {
            // BaseAnalogModel has already copied the units and ranges, so only Value is taken
            // here.
            if (template != null)
            {
                // A template with no value stores default(T), because the getter converts null
                // before this copy happens.
                Value = template.Value;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new T Value
        {
            get
            {
                // This hides the base Value. A base-typed reference returns the raw, possibly null
                // value instead.
                object value = base.Value;

                if (value == null)
                {
                    // Null becomes default(T), zero for numeric T, so the unboxing below does not
                    // fail on null.
                    value = default(T);
                }

                // An exact type match is needed. For example, a boxed short read as int throws
                // InvalidCastException.
                return (T)value;
            }

            set
            {
                base.Value = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="AnalogItemModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=2368, NamespaceUri="http://opcfoundation.org/UA/")]
    public class AnalogItemModel : BaseAnalogModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public AnalogItemModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public AnalogItemModel(AnalogItemModel template, DummyArgument dummy = null) : base(template, null)
        {
            // BaseAnalogModel's constructor has already cloned EURange. This assignment replaces
            // that clone with a fresh clone of the same source.
            if (template != null)
            {
                // A null source assigns null, which matches the field's initial state.
                EURange = template.EURange == null ? null : template.EURange.Clone() as Range;
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// The value of the EURange instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public new Range EURange
        {
            get
            {
                // The `new` property forwards to the base storage, so EURange and base.EURange are
                // always the same field.
                return base.EURange;
            }

            set
            {
                // Writing goes through the base setter, so SetField's change reporting runs under
                // the name "EURange".
                base.EURange = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="AnalogUnitRangeModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=17570, NamespaceUri="http://opcfoundation.org/UA/")]
    public class AnalogUnitRangeModel : AnalogItemModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public AnalogUnitRangeModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public AnalogUnitRangeModel(AnalogUnitRangeModel template, DummyArgument dummy = null) : base(template, null)
        {
            // AnalogItemModel has already copied the ranges, and EngineeringUnits is cloned again
            // here from the same source.
            if (template != null)
            {
                // Null stays null. Otherwise this instance gets a separate EUInformation from the
                // template's.
                EngineeringUnits = template.EngineeringUnits == null ? null : template.EngineeringUnits.Clone() as EUInformation;
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// The value of the EngineeringUnits instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public new EUInformation EngineeringUnits
        {
            get
            {
                // The hiding property shares base storage, so reads through either type agree.
                return base.EngineeringUnits;
            }

            set
            {
                // Writes land in the base field and are reported under "EngineeringUnits".
                base.EngineeringUnits = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="AnalogUnitRangeModel{T}"/> data variable.
    /// </summary>
    public class AnalogUnitRangeModel<T> : AnalogUnitRangeModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public AnalogUnitRangeModel() : this(null)
        {
            /* empty */
        }

        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public AnalogUnitRangeModel(AnalogUnitRangeModel<T> template) : base(template)
        {
            // AnalogUnitRangeModel has already copied the ranges and units, so only Value is taken
            // here.
            if (template != null)
            {
                // A template with no value stores default(T) instead of null.
                Value = template.Value;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new T Value
        {
            get
            {
                // This hides the base Value. Base-typed access returns the raw value without the
                // default(T) substitution.
                object value = base.Value;

                if (value == null)
                {
                    // Null maps to default(T), zero for numeric T.
                    value = default(T);
                }

                // The stored boxed type must equal T, or the cast throws InvalidCastException.
                return (T)value;
            }

            set
            {
                base.Value = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="AnalogUnitModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=17497, NamespaceUri="http://opcfoundation.org/UA/")]
    public class AnalogUnitModel : BaseAnalogModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public AnalogUnitModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public AnalogUnitModel(AnalogUnitModel template, DummyArgument dummy = null) : base(template, null)
        {
            // BaseAnalogModel has already cloned EngineeringUnits, so this assignment replaces it
            // with another clone of the same source.
            if (template != null)
            {
                // A null source assigns null, which matches the initial state.
                EngineeringUnits = template.EngineeringUnits == null ? null : template.EngineeringUnits.Clone() as EUInformation;
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// The value of the EngineeringUnits instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public new EUInformation EngineeringUnits
        {
            get
            {
                // This forwards to base storage, so both property names read the same field.
                return base.EngineeringUnits;
            }

            set
            {
                // The write is reported through the base setter under "EngineeringUnits".
                base.EngineeringUnits = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="DiscreteItemModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=2372, NamespaceUri="http://opcfoundation.org/UA/")]
    public class DiscreteItemModel : DataItemModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public DiscreteItemModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public DiscreteItemModel(DiscreteItemModel template, DummyArgument dummy = null) : base(template, null)
        {
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="DiscreteItemModel{T}"/> data variable.
    /// </summary>
    public class DiscreteItemModel<T> : DiscreteItemModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public DiscreteItemModel() : this(null)
        {
            /* empty */
        }

        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public DiscreteItemModel(DiscreteItemModel<T> template) : base(template)
        {
            // DataItemModel has already copied Definition and ValuePrecision, so only Value is
            // taken here.
            if (template != null)
            {
                // A template with no value stores default(T) instead of null.
                Value = template.Value;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new T Value
        {
            get
            {
                // This hides the base Value, so the default(T) fallback only applies through a
                // DiscreteItemModel<T> reference.
                object value = base.Value;

                if (value == null)
                {
                    // For value types null becomes zero. For reference types it stays null.
                    value = default(T);
                }

                // The unboxing cast needs an exact type match, or it throws.
                return (T)value;
            }

            set
            {
                base.Value = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="MultiStateDiscreteModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=2376, NamespaceUri="http://opcfoundation.org/UA/")]
    public class MultiStateDiscreteModel : DiscreteItemModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public MultiStateDiscreteModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public MultiStateDiscreteModel(MultiStateDiscreteModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With a null template EnumStrings stays null.
            if (template != null)
            {
                // Array.Clone is shallow. The array is new, but each LocalizedText element is
                // shared with the template.
                EnumStrings = template.EnumStrings == null ? null : template.EnumStrings.Clone() as LocalizedText[];
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// An local cache for the EnumStrings instance declaration.
        /// </summary>
        private LocalizedText[] m_EnumStrings;
        
        /// <summary>
        /// The value of the EnumStrings instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public LocalizedText[] EnumStrings
        {
            get
            {
                return m_EnumStrings;
            }

            set
            {
                SetField(ref m_EnumStrings, value, "EnumStrings");
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="MultiStateDiscreteModel{T}"/> data variable.
    /// </summary>
    public class MultiStateDiscreteModel<T> : MultiStateDiscreteModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public MultiStateDiscreteModel() : this(null)
        {
            /* empty */
        }

        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public MultiStateDiscreteModel(MultiStateDiscreteModel<T> template) : base(template)
        {
            // MultiStateDiscreteModel has already copied EnumStrings, so only Value is taken here.
            if (template != null)
            {
                // A template with no value stores default(T) instead of null.
                Value = template.Value;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The value of the Value instance declaration.
        /// </summary>
        [UaInstanceDeclaration(IsValue=true, NamespaceUri="http://opcfoundation.org/UA/")]
        public new T Value
        {
            get
            {
                // This hides the base Value, so base-typed reads see null where this getter
                // returns default(T).
                object value = base.Value;

                if (value == null)
                {
                    // Null becomes default(T), which is zero for the numeric types.
                    value = default(T);
                }

                // An exact boxed type match is required. For example, a boxed byte read as uint
                // throws.
                return (T)value;
            }

            set
            {
                base.Value = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The <see cref="MultiStateValueDiscreteModel"/> data variable.
    /// </summary>
    [UaTypeDefinition(NodeId=11238, NamespaceUri="http://opcfoundation.org/UA/")]
    public class MultiStateValueDiscreteModel : DiscreteItemModel
    {
        #region Constructors
        /// <summary>
        /// Initialize the object with its default values.
        /// </summary>
        public MultiStateValueDiscreteModel() : this(null, null)
        {
            /* empty */
        }
        
        /// <summary>
        /// Initialize the object with values which are copied from a template.
        /// </summary>
        /// <param name="template">The template.</param>
        public MultiStateValueDiscreteModel(MultiStateValueDiscreteModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With a null template EnumValues and ValueAsText both stay null.
            if (template != null)
            {
                // Array.Clone is shallow. The array is separate, but each EnumValueType element is
                // shared with the template.
                EnumValues = template.EnumValues == null ? null : template.EnumValues.Clone() as EnumValueType[];
                // A non-null ValueAsText is cloned into its own LocalizedText. If Clone returns
                // another type, `as` yields null.
                ValueAsText = template.ValueAsText == null ? null : template.ValueAsText.Clone() as LocalizedText;
            }
        }
        
        #endregion
        #region Public Properties
        /// <summary>
        /// An local cache for the EnumValues instance declaration.
        /// </summary>
        private EnumValueType[] m_EnumValues;
        
        /// <summary>
        /// The value of the EnumValues instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public EnumValueType[] EnumValues
        {
            get
            {
                return m_EnumValues;
            }

            set
            {
                SetField(ref m_EnumValues, value, "EnumValues");
            }
        }
        
        /// <summary>
        /// An local cache for the ValueAsText instance declaration.
        /// </summary>
        private LocalizedText m_ValueAsText;
        
        /// <summary>
        /// The value of the ValueAsText instance declaration.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri="http://opcfoundation.org/UA/")]
        public LocalizedText ValueAsText
        {
            get
            {
                return m_ValueAsText;
            }

            set
            {
                SetField(ref m_ValueAsText, value, "ValueAsText");
            }
        }
        #endregion
    }
}
