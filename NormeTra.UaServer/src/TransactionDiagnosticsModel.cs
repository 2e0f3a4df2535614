/*
 * Holds one set of diagnostic values, two NodeId arrays, an array of TransactionErrorType entries,
 * a status code and start and end times, each behind a property that writes through SetField. The
 * template constructor copies every value and gives the new instance its own arrays.
 */
#region Using Directives

using System;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A base interface for all diagnostics relating to a configuration transaction.
    /// </summary>
    [UaTypeDefinition(NodeId = 32286, NamespaceUri = UaBase.Namespaces.OpcUa)]
    public class TransactionDiagnosticsModel : BaseObjectModel
    {
        #region Private Fields

        /// <summary>
        /// Without a template the arrays stay null, the times stay DateTime.MinValue and Result
        /// keeps its type's default.
        /// </summary>
        private NodeId[] m_AffectedCertificateGroups;
        private NodeId[] m_AffectedTrustLists;
        private DateTime m_EndTime;
        private TransactionErrorType[] m_Errors;
        private StatusCode m_Result;
        private DateTime m_StartTime;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public TransactionDiagnosticsModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public TransactionDiagnosticsModel(TransactionDiagnosticsModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                // Array.Clone makes a shallow copy: the new instance gets its own array, so
                // replacing an element in one does not affect the other, but the NodeId elements
                // are shared. A null array stays null.
                this.AffectedCertificateGroups = template.AffectedCertificateGroups == null ? null : template.AffectedCertificateGroups.Clone() as NodeId[];
                this.AffectedTrustLists = template.AffectedTrustLists == null ? null : template.AffectedTrustLists.Clone() as NodeId[];
                // DateTime is a value type, so both times are copied by value.
                this.EndTime = template.EndTime;
                // Same shallow copy as the NodeId arrays; the error entries themselves are shared
                // with the template.
                this.Errors = template.Errors == null ? null : template.Errors.Clone() as TransactionErrorType[];
                this.Result = template.Result;
                this.StartTime = template.StartTime;
            }
        }

        #endregion

        #region Public Properties

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public NodeId[] AffectedCertificateGroups
        {
            get 
            {
                // Returns the stored array itself, so a caller that changes its elements changes
                // this object's data without going through the setter.
                return this.m_AffectedCertificateGroups;
            }

            set
            {
                this.SetField<NodeId[]>(ref this.m_AffectedCertificateGroups, value, nameof(AffectedCertificateGroups));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public NodeId[] AffectedTrustLists
        {
            get 
            {
                return this.m_AffectedTrustLists;
            }

            set
            {
                this.SetField<NodeId[]>(ref this.m_AffectedTrustLists, value, nameof(AffectedTrustLists));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public DateTime EndTime
        {
            get 
            {
                return this.m_EndTime;
            }

            set
            {
                this.SetField<DateTime>(ref this.m_EndTime, value, nameof(EndTime));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public TransactionErrorType[] Errors
        {
            get 
            {
                // Same as the other arrays: element changes by a caller bypass the setter.
                return this.m_Errors;
            }

            set
            {
                this.SetField<TransactionErrorType[]>(ref this.m_Errors, value, nameof(Errors));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public StatusCode Result
        {
            get 
            {
                return this.m_Result;
            }

            set
            {
                this.SetField<StatusCode>(ref this.m_Result, value, nameof(Result));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public DateTime StartTime
        {
            get 
            {
                return this.m_StartTime;
            }

            set
            {
                this.SetField<DateTime>(ref this.m_StartTime, value, nameof(StartTime));
            }
        }
        #endregion
    }
}
