/*
 * Holds the capability values a server advertises: locale and profile lists, conformance units,
 * three continuation point counts, a set of optional limits and the minimum sample rate. It also
 * holds software certificates and child nodes for aggregate functions, modelling rules, operation
 * limits and the role set. Each optional limit is a uint? field, so it can be absent (null), while
 * the counts and the sample rate always hold a value. Value properties store through SetField;
 * child nodes are auto-properties. The copy constructor rebuilds child nodes, clones arrays and
 * copies an optional limit only when the template has one.
 */
#pragma warning disable 1591

#region Using Directives

using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// The ServerCapabilitiesModel class.
    /// </summary>
    [UaTypeDefinition(NodeId = 2013u, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class ServerCapabilitiesModel : BaseObjectModel
    {
        #region constructor/destructor
        public ServerCapabilitiesModel() : this(null)
        {
        }
        /// <summary>
        /// Without a template only the two folders are created. OperationLimits and RoleSet stay
        /// null, and every field keeps its default of null or zero.
        /// </summary>
        public ServerCapabilitiesModel(ServerCapabilitiesModel template, DummyArgument dummy = null) : base(template, null)
        {
            if (template == null)
            {
                AggregateFunctions = new FolderModel();
                ModellingRules = new FolderModel();
            }
            else
            {
                // AggregateFunctions and ModellingRules are built from the template's folders
                // unconditionally, whereas OperationLimits and RoleSet further down are built only
                // when the template has them.
                AggregateFunctions = new FolderModel(template.AggregateFunctions);
                if (template.m_ConformanceUnits != null)
				{
					// Array.Clone gives a new array holding the same QualifiedName elements; the
					// template's array is not shared.
					ConformanceUnits = template.ConformanceUnits.Clone() as QualifiedName[];
				}
				// LocaleIdArray is assigned even when null, which matches the default the field
				// already had.
				LocaleIdArray = template.LocaleIdArray == null ? null : template.LocaleIdArray.Clone() as string[];
				// Each optional limit is tested on the template's field and copied through the
				// setter only when it holds a value; otherwise the new field keeps its null
				// default.
				if (template.m_MaxArrayLength != null)
				{
					MaxArrayLength = template.MaxArrayLength;
				}
                // The ushort continuation point counts are copied unconditionally, zero included,
                // because they cannot be absent.
                MaxBrowseContinuationPoints = template.MaxBrowseContinuationPoints;
				if (template.m_MaxByteStringLength != null)
				{
					MaxByteStringLength = template.MaxByteStringLength;
				}
                MaxHistoryContinuationPoints = template.MaxHistoryContinuationPoints;
				if (template.m_MaxMonitoredItems != null)
				{
					MaxMonitoredItems = template.MaxMonitoredItems;
				}
				if (template.m_MaxMonitoredItemsPerSubscription != null)
				{
					MaxMonitoredItemsPerSubscription = template.MaxMonitoredItemsPerSubscription;
				}
				if (template.m_MaxMonitoredItemsQueueSize != null)
				{
					MaxMonitoredItemsQueueSize = template.MaxMonitoredItemsQueueSize;
				}
                MaxQueryContinuationPoints = template.MaxQueryContinuationPoints;
				if (template.m_MaxSelectClauseParameters != null)
				{
					MaxSelectClauseParameters = template.MaxSelectClauseParameters;
				}
				// For example, a template with MaxSessions 100 and no MaxArrayLength yields a copy
				// with MaxSessions 100 and MaxArrayLength still null.
				if (template.m_MaxSessions != null)
				{
					MaxSessions = template.MaxSessions;
				}
				if (template.m_MaxStringLength != null)
				{
					MaxStringLength = template.MaxStringLength;
				}
				if (template.m_MaxSubscriptions != null)
				{
					MaxSubscriptions = template.MaxSubscriptions;
				}
				if (template.m_MaxSubscriptionsPerSession != null)
				{
					MaxSubscriptionsPerSession = template.MaxSubscriptionsPerSession;
				}
				if (template.m_MaxWhereClauseParameters != null)
				{
					MaxWhereClauseParameters = template.MaxWhereClauseParameters;
				}
                // MinSupportedSampleRate is a plain double and is copied whatever its value.
                MinSupportedSampleRate = template.MinSupportedSampleRate;
                ModellingRules = new FolderModel(template.ModellingRules);
				// OperationLimits is rebuilt through its own copy constructor when present, so the
				// copy holds a separate instance; otherwise it stays null.
				OperationLimits = template.OperationLimits == null ? null : new OperationLimitsModel(template.OperationLimits);
				// The RoleSetModel copy constructor body assigns no RoleSetMethods handler.
				RoleSet = template.RoleSet == null ? null : new RoleSetModel(template.RoleSet);
				// The profile and certificate arrays are shallow copies: new arrays holding the
				// same elements, or null when the template's is null.
				ServerProfileArray = template.ServerProfileArray == null ? null : template.ServerProfileArray.Clone() as string[];
				SoftwareCertificates = template.SoftwareCertificates == null ? null : template.SoftwareCertificates.Clone() as SignedSoftwareCertificate[];
            }
        }
        #endregion
        
        #region Private Fields
        /// <summary>
        /// The array fields may be null. The copy constructor keeps null as null and clones arrays
        /// that are set.
        /// </summary>
        private QualifiedName[] m_ConformanceUnits;
        private string[] m_LocaleIdArray;
        /// <summary>
        /// A uint? limit can be absent. The copy constructor reads these fields directly, not
        /// through the properties, to test for a value.
        /// </summary>
        private uint? m_MaxArrayLength;
        /// <summary>
        /// The continuation point counts are ushort, so they range from 0 to 65535 and default to
        /// 0.
        /// </summary>
        private ushort m_MaxBrowseContinuationPoints;
        private uint? m_MaxByteStringLength;
        private ushort m_MaxHistoryContinuationPoints;
        private uint? m_MaxMonitoredItems;
        private uint? m_MaxMonitoredItemsPerSubscription;
        private uint? m_MaxMonitoredItemsQueueSize;
        private ushort m_MaxQueryContinuationPoints;
        private uint? m_MaxSelectClauseParameters;
        private uint? m_MaxSessions;
        private uint? m_MaxStringLength;
        private uint? m_MaxSubscriptions;
        private uint? m_MaxSubscriptionsPerSession;
        private uint? m_MaxWhereClauseParameters;
        /// <summary>
        /// Defaults to 0 when neither a template nor a setter gives a value.
        /// </summary>
        private double m_MinSupportedSampleRate;
        private string[] m_ServerProfileArray;
        private SignedSoftwareCertificate[] m_SoftwareCertificates;
        #endregion
        
        #region Public Properties
		/// <summary>
		/// AggregateFunctions, ModellingRules, OperationLimits and RoleSet are child nodes held as
		/// auto-properties, so assigning them does not go through SetField.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public FolderModel AggregateFunctions { get; set; }
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public QualifiedName[] ConformanceUnits
		{
			get
			{
				return m_ConformanceUnits;
			}
		
			set
			{
				SetField<QualifiedName[]>(ref m_ConformanceUnits, value, "ConformanceUnits");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public string[] LocaleIdArray
		{
			get
			{
				return m_LocaleIdArray;
			}
		
			set
			{
				SetField<string[]>(ref m_LocaleIdArray, value, "LocaleIdArray");
			}
		}
		/// <summary>
		/// Reading an unset limit returns null, not zero, so callers must handle the absent case.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxArrayLength
		{
			get
			{
				return m_MaxArrayLength;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxArrayLength, value, "MaxArrayLength");
			}
		}
		/// <summary>
		/// Like every value property here, the setter hands the field, new value and property name
		/// to SetField.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public ushort MaxBrowseContinuationPoints
		{
			get
			{
				return m_MaxBrowseContinuationPoints;
			}
		
			set
			{
				SetField<ushort>(ref m_MaxBrowseContinuationPoints, value, "MaxBrowseContinuationPoints");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxByteStringLength
		{
			get
			{
				return m_MaxByteStringLength;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxByteStringLength, value, "MaxByteStringLength");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public ushort MaxHistoryContinuationPoints
		{
			get
			{
				return m_MaxHistoryContinuationPoints;
			}
		
			set
			{
				SetField<ushort>(ref m_MaxHistoryContinuationPoints, value, "MaxHistoryContinuationPoints");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxMonitoredItems
		{
			get
			{
				return m_MaxMonitoredItems;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxMonitoredItems, value, "MaxMonitoredItems");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxMonitoredItemsPerSubscription
		{
			get
			{
				return m_MaxMonitoredItemsPerSubscription;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxMonitoredItemsPerSubscription, value, "MaxMonitoredItemsPerSubscription");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxMonitoredItemsQueueSize
		{
			get
			{
				return m_MaxMonitoredItemsQueueSize;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxMonitoredItemsQueueSize, value, "MaxMonitoredItemsQueueSize");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public ushort MaxQueryContinuationPoints
		{
			get
			{
				return m_MaxQueryContinuationPoints;
			}
		
			set
			{
				SetField<ushort>(ref m_MaxQueryContinuationPoints, value, "MaxQueryContinuationPoints");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxSelectClauseParameters
		{
			get
			{
				return m_MaxSelectClauseParameters;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxSelectClauseParameters, value, "MaxSelectClauseParameters");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxSessions
		{
			get
			{
				return m_MaxSessions;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxSessions, value, "MaxSessions");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxStringLength
		{
			get
			{
				return m_MaxStringLength;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxStringLength, value, "MaxStringLength");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxSubscriptions
		{
			get
			{
				return m_MaxSubscriptions;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxSubscriptions, value, "MaxSubscriptions");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxSubscriptionsPerSession
		{
			get
			{
				return m_MaxSubscriptionsPerSession;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxSubscriptionsPerSession, value, "MaxSubscriptionsPerSession");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public uint? MaxWhereClauseParameters
		{
			get
			{
				return m_MaxWhereClauseParameters;
			}
		
			set
			{
				SetField<uint?>(ref m_MaxWhereClauseParameters, value, "MaxWhereClauseParameters");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public double MinSupportedSampleRate
		{
			get
			{
				return m_MinSupportedSampleRate;
			}
		
			set
			{
				SetField<double>(ref m_MinSupportedSampleRate, value, "MinSupportedSampleRate");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public FolderModel ModellingRules { get; set; }
		/// <summary>
		/// Null unless assigned, or copied from a template that has one.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public OperationLimitsModel OperationLimits { get; set; }
		/// <summary>
		/// Null unless assigned, or copied from a template that has one; the default constructor
		/// does not create it.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public RoleSetModel RoleSet { get; set; }
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public string[] ServerProfileArray
		{
			get
			{
				return m_ServerProfileArray;
			}
		
			set
			{
				SetField<string[]>(ref m_ServerProfileArray, value, "ServerProfileArray");
			}
		}
		[UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
		public SignedSoftwareCertificate[] SoftwareCertificates
		{
			get
			{
				return m_SoftwareCertificates;
			}
		
			set
			{
				SetField<SignedSoftwareCertificate[]>(ref m_SoftwareCertificates, value, "SoftwareCertificates");
			}
		}
        #endregion
    }
}

#pragma warning restore 1591
