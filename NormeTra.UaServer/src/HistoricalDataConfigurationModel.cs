/*
 * Models an OPC UA historical data configuration object as a set of optional archive and
 * compression settings plus two child models, AggregateConfiguration and AggregateFunctions. One
 * copy constructor does all the construction: with a null template it builds a near-empty
 * instance, and otherwise it copies each setting the template has set and builds new child models
 * from the template's children. Each scalar property keeps its value in a private backing field
 * and writes it through SetField, passing the property name.
 */
#region Using Directives
using System;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A description for the <see cref="HistoricalDataConfigurationModel"/> ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 2318u, NamespaceUri = Namespaces.OpcUa)]
    public class HistoricalDataConfigurationModel : BaseObjectModel
    {
        /// <summary>
        /// Backing fields for the properties below; all are references or nullable except
        /// m_Stepped, so a fresh instance has every setting null and Stepped false.
        /// </summary>
        private string m_Definition;
        private double? m_ExceptionDeviation;
        private ExceptionDeviationFormat? m_ExceptionDeviationFormat;
        private uint? m_MaxCountStoredValues;
        private double? m_MaxTimeInterval;
        private double? m_MaxTimeStoredValues;
        private double? m_MinTimeInterval;
        private bool? m_ServerTimestampSupported;
        private DateTime? m_StartOfArchive;
        private DateTime? m_StartOfOnlineArchive;
        private bool m_Stepped;

        /// <summary>
        /// Routes through the copy constructor with a null template, so it takes the empty-instance
        /// branch.
        /// </summary>
        public HistoricalDataConfigurationModel() : this(null, null)
        {
        }

        /// <summary>
        /// The template also goes to the base constructor, which runs before any of the copying
        /// below.
        /// </summary>
        public HistoricalDataConfigurationModel(HistoricalDataConfigurationModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With no template only AggregateConfiguration is created; AggregateFunctions stays
            // null and every optional value stays unset.
            if (template == null)
            {
                AggregateConfiguration = new AggregateConfigurationModel();
                return;
            }
            // AggregateConfiguration is always rebuilt from the template's child.
            // AggregateFunctions is copied only when the template has one, so a copy made from a
            // template without aggregate functions keeps that property null.
            this.AggregateConfiguration = new AggregateConfigurationModel(template.AggregateConfiguration);
            if (template.AggregateFunctions != null)
            {
                this.AggregateFunctions = new FolderModel(template.AggregateFunctions);
            }
            // Reference and nullable values are copied only when the template has them, so a value
            // unset in the template stays unset in the copy and its setter is never called.
            if (template.Definition != null)
            {
                this.Definition = (string)template.Definition.Clone();
            }
            // Each copy unwraps Value and assigns through the property, so the value goes through
            // SetField just as an outside assignment would.
            if (template.ExceptionDeviation.HasValue)
            {
                this.ExceptionDeviation = template.ExceptionDeviation.Value;
            }
            if (template.ExceptionDeviationFormat.HasValue)
            {
                this.ExceptionDeviationFormat = template.ExceptionDeviationFormat.Value;
            }
            if (template.MaxCountStoredValues.HasValue)
            {
                this.MaxCountStoredValues = template.MaxCountStoredValues.Value;
            }
            if (template.MaxTimeInterval.HasValue)
            {
                this.MaxTimeInterval = template.MaxTimeInterval.Value;
            }
            if (template.MaxTimeStoredValues.HasValue)
            {
                this.MaxTimeStoredValues = template.MaxTimeStoredValues.Value;
            }
            if (template.MinTimeInterval.HasValue)
            {
                this.MinTimeInterval = template.MinTimeInterval.Value;
            }
            if (template.ServerTimestampSupported.HasValue)
            {
                this.ServerTimestampSupported = template.ServerTimestampSupported.Value;
            }
            if (template.StartOfArchive.HasValue)
            {
                this.StartOfArchive = template.StartOfArchive.Value;
            }
            if (template.StartOfOnlineArchive.HasValue)
            {
                this.StartOfOnlineArchive = template.StartOfOnlineArchive.Value;
            }
            // Stepped is a plain bool with no unset state, so it is copied every time; a null
            // template leaves it false.
            this.Stepped = template.Stepped;
        }

        /// <summary>
        /// AggregateConfiguration and AggregateFunctions are auto-properties with no backing field,
        /// so unlike the values below they do not pass through SetField.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public AggregateConfigurationModel AggregateConfiguration { get; set; }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public FolderModel AggregateFunctions { get; set; }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string Definition
        {
            get
            {
                return m_Definition;
            }

            set
            {
                // Each setter hands SetField the backing field by reference, the new value and the
                // property name as a string literal; the literal is separate from the identifier,
                // so renaming a property does not update it.
                SetField(ref m_Definition, value, "Definition");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public double? ExceptionDeviation
        {
            get
            {
                return m_ExceptionDeviation;
            }

            set
            {
                // ExceptionDeviation and ExceptionDeviationFormat are stored independently; this
                // class does not check one against the other.
                SetField(ref m_ExceptionDeviation, value, "ExceptionDeviation");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ExceptionDeviationFormat? ExceptionDeviationFormat
        {
            get
            {
                return m_ExceptionDeviationFormat;
            }

            set
            {
                SetField(ref m_ExceptionDeviationFormat, value, "ExceptionDeviationFormat");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint? MaxCountStoredValues
        {
            get
            {
                return m_MaxCountStoredValues;
            }

            set
            {
                SetField(ref m_MaxCountStoredValues, value, "MaxCountStoredValues");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public double? MaxTimeInterval
        {
            get
            {
                return m_MaxTimeInterval;
            }

            set
            {
                SetField(ref m_MaxTimeInterval, value, "MaxTimeInterval");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public double? MaxTimeStoredValues
        {
            get
            {
                return m_MaxTimeStoredValues;
            }

            set
            {
                SetField(ref m_MaxTimeStoredValues, value, "MaxTimeStoredValues");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public double? MinTimeInterval
        {
            get
            {
                return m_MinTimeInterval;
            }

            set
            {
                SetField(ref m_MinTimeInterval, value, "MinTimeInterval");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool? ServerTimestampSupported
        {
            get
            {
                return m_ServerTimestampSupported;
            }

            set
            {
                SetField(ref m_ServerTimestampSupported, value, "ServerTimestampSupported");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DateTime? StartOfArchive
        {
            get
            {
                return m_StartOfArchive;
            }

            set
            {
                SetField(ref m_StartOfArchive, value, "StartOfArchive");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DateTime? StartOfOnlineArchive
        {
            get
            {
                return m_StartOfOnlineArchive;
            }

            set
            {
                SetField(ref m_StartOfOnlineArchive, value, "StartOfOnlineArchive");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool Stepped
        {
            get
            {
                return m_Stepped;
            }

            set
            {
                SetField(ref m_Stepped, value, "Stepped");
            }
        }

    }
}
