/*
 * Holds four values of a unit, two localized texts and two strings, each behind a property that
 * writes through SetField, and copies them from a template when one is given.
 */
#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A representation of a unit in the Unified Code for Units of Measurement (UCUM).
    /// </summary>
    [UaTypeDefinition(NodeId = 32442, NamespaceUri = UaBase.Namespaces.OpcUa)]
    public class UnitModel : BaseObjectModel
    {
        #region Private Fields

        /// <summary>
        /// Without a template all four stay null.
        /// </summary>
        private LocalizedText m_Description;
        private string m_Discipline;
        private LocalizedText m_Symbol;
        private string m_UnitSystem;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public UnitModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public UnitModel(UnitModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                // Here the setter runs only when the template has a value; Symbol and UnitSystem
                // below call the setter even with null.
                if (template.Description != null) { this.Description = template.Description.Clone() as LocalizedText; }
                // String.Clone returns the same instance, and since strings are immutable the
                // value cannot later change through the template.
                if (template.Discipline != null) { this.Discipline = template.Discipline.Clone() as string; }
                this.Symbol = template.Symbol == null ? null : template.Symbol.Clone() as LocalizedText;
                // Same as Discipline: the string instance is shared.
                this.UnitSystem = template.UnitSystem == null ? null : template.UnitSystem.Clone() as string;
            }
        }

        #endregion

        #region Public Properties

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public LocalizedText Description
        {
            get 
            {
                return this.m_Description;
            }

            set
            {
                this.SetField<LocalizedText>(ref this.m_Description, value, nameof(Description));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public string Discipline
        {
            get 
            {
                return this.m_Discipline;
            }

            set
            {
                this.SetField<string>(ref this.m_Discipline, value, nameof(Discipline));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public LocalizedText Symbol
        {
            get 
            {
                return this.m_Symbol;
            }

            set
            {
                this.SetField<LocalizedText>(ref this.m_Symbol, value, nameof(Symbol));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public string UnitSystem
        {
            get 
            {
                return this.m_UnitSystem;
            }

            set
            {
                this.SetField<string>(ref this.m_UnitSystem, value, nameof(UnitSystem));
            }
        }
        #endregion
    }
}
