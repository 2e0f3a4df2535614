/*
 * Models the diagnostics objects of a publish/subscribe setup as server address-space nodes. A
 * shared base holds the state-transition counters, a list of additional classified counters and
 * two totals, and the reader-group, data-set-reader and data-set-writer variants add their own
 * counters and live values. UpdateTotalCounters recomputes each total through the virtual
 * CollectTotalError and CollectTotalInformation, so a subclass override folds its own counters
 * into the same sum. A Reset call arriving through DispatchMethod goes to an assigned
 * PubSubDiagnosticsMethods handler, or else to this object's virtual Reset, which clears the
 * subclass counters before the base clears the shared ones. Every constructor takes an optional
 * template: null builds fresh mandatory children, and a template copies each child that exists
 * there.
 */
namespace NormeTra.UaServer
{
	using System;
	using System.Collections.Specialized;
	using System.Collections.Generic;
	using System.Linq;
	
	using NormeTra.UaBase;
	using UaNamespaces = NormeTra.UaBase.Namespaces;
	using UaTypes = NormeTra.UaBase.ObjectTypes;
	
	/// <summary>
	/// Reader-group diagnostics. It adds a received-message counter, two optional error counters,
	/// and two live values counting configured and operational data set readers.
	/// </summary>
	[UaTypeDefinition(NodeId = UaTypes.PubSubDiagnosticsReaderGroupType, NamespaceUri = UaNamespaces.OpcUa)]
	public class PubSubDiagnosticsReaderGroupModel : PubSubDiagnosticsModel
	{
		/// <summary>
		/// Clears the three reader-group counters, then lets the base clear the state counters and
		/// totals. ReceivedNetworkMessages always exists, but the other two are created only when
		/// copied from a template that has them, so they need the null-conditional call.
		/// </summary>
		public override StatusCode Reset(RequestContext context, PubSubDiagnosticsModel model)
		{
			this.Counters.ReceivedNetworkMessages.Reset(false);
			this.Counters.ReceivedInvalidNetworkMessages?.Reset(false);
			this.Counters.DecryptionErrors?.Reset(false);
			return base.Reset(context, model);
		}

		/// <summary>
		/// Adds the two optional error counters to the base error sum, counting a missing one as 0.
		/// Example: a base sum of 6, ReceivedInvalidNetworkMessages at 2 and no DecryptionErrors
		/// counter give 8.
		/// </summary>
		internal override UInt32 CollectTotalError()
		{
			return
				base.CollectTotalError() + 
				(this.Counters.ReceivedInvalidNetworkMessages?.Value ?? 0) +
				(this.Counters.DecryptionErrors?.Value ?? 0);
		}

		/// <summary>
		/// Received messages count toward the information total, not the error total.
		/// </summary>
		internal override UInt32 CollectTotalInformation()
		{
			return base.CollectTotalInformation() + Counters.ReceivedNetworkMessages.Value;
		}
		
		public PubSubDiagnosticsReaderGroupModel() : this(null)
		{
		}
		
		/// <summary>
		/// The base constructor runs first and sets plain base-typed Counters and LiveValues. Both
		/// are replaced here with the reader-group types, which the casting properties below depend
		/// on.
		/// </summary>
		public PubSubDiagnosticsReaderGroupModel(PubSubDiagnosticsReaderGroupModel template, DummyArgument dummy = null) : base(template)
		{
			if (template == null)
			{
				this.Counters = new Counters_BaseObjectModel();
				this.LiveValues = new LiveValues_BaseObjectModel();
			}
			else
			{
				this.Counters = new Counters_BaseObjectModel(template.Counters);
				this.LiveValues = new LiveValues_BaseObjectModel(template.LiveValues);
			}
		}
		
		/// <summary>
		/// Hides the base property with the derived type. The getter casts the base value, so a
		/// base-typed Counters object assigned through the base property makes this getter throw
		/// InvalidCastException.
		/// </summary>
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public new Counters_BaseObjectModel Counters { get => (Counters_BaseObjectModel)base.Counters; set => base.Counters = value; }
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public new LiveValues_BaseObjectModel LiveValues { get => (LiveValues_BaseObjectModel)base.LiveValues; set => base.LiveValues = value; }
		
		/// <summary>
		/// Inherits the six state counters and the additional counter list, and adds the
		/// reader-group counters.
		/// </summary>
		public class Counters_BaseObjectModel : PubSubDiagnosticsModel.Counters_BaseObjectModel
		{
			/// <summary>
			/// A fresh instance gets only ReceivedNetworkMessages. The two optional counters stay
			/// null unless the template carries them, and each one present is copied through its
			/// own copy constructor.
			/// </summary>
			public Counters_BaseObjectModel(Counters_BaseObjectModel template = null, DummyArgument dummy = null) : base(template)
			{
				if (template == null)
				{
					this.ReceivedNetworkMessages = new PubSubDiagnosticsCounterModel();
				}
				else
				{
					if (template.DecryptionErrors != null) this.DecryptionErrors = new PubSubDiagnosticsCounterModel(template.DecryptionErrors);
					if (template.ReceivedInvalidNetworkMessages != null) this.ReceivedInvalidNetworkMessages = new PubSubDiagnosticsCounterModel(template.ReceivedInvalidNetworkMessages);
					this.ReceivedNetworkMessages = new PubSubDiagnosticsCounterModel(template.ReceivedNetworkMessages);
				}
			}
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel DecryptionErrors { get; set; }
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel ReceivedInvalidNetworkMessages { get; set; }
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel ReceivedNetworkMessages { get; set; }
		}
		
		/// <summary>
		/// Reader-group live values. Both reader counts are created in either constructor branch,
		/// so neither is null right after construction.
		/// </summary>
		public class LiveValues_BaseObjectModel : BaseObjectModel
		{
			public LiveValues_BaseObjectModel(LiveValues_BaseObjectModel template = null, DummyArgument dummy = null) : base(template)
			{
				if (template == null)
				{
					this.ConfiguredDataSetReaders = new BaseDataVariableModel<UInt16>();
					this.OperationalDataSetReaders = new BaseDataVariableModel<UInt16>();
				}
				else
				{
					this.ConfiguredDataSetReaders = new BaseDataVariableModel<UInt16>(template.ConfiguredDataSetReaders);
					this.OperationalDataSetReaders = new BaseDataVariableModel<UInt16>(template.OperationalDataSetReaders);
				}
			}
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<UInt16> ConfiguredDataSetReaders { get; set; }
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<UInt16> OperationalDataSetReaders { get; set; }
		}		
	}

	/// <summary>
	/// Shared diagnostics model. It also acts as its own method dispatcher and as the default Reset
	/// handler.
	/// </summary>
	[UaTypeDefinition(NodeId = UaTypes.PubSubDiagnosticsType, NamespaceUri = UaNamespaces.OpcUa)]
	public class PubSubDiagnosticsModel : BaseObjectModel, IPubSubDiagnosticsMethods, IMethodDispatcher
	{
		/// <summary>
		/// Backing fields for the two properties that are set through SetField.
		/// </summary>
		private DiagnosticsLevel m_DiagnosticsLevel;
		private Boolean m_SubError;
		/// <summary>
		/// Resets the six state counters with false and both totals with true, then returns status
		/// code 0. Subclass overrides call this last, after clearing their own counters.
		/// </summary>
		public virtual StatusCode Reset(RequestContext context, PubSubDiagnosticsModel model)
		{
			this.Counters.StateError.Reset(false);
			this.Counters.StateDisabledByMethod.Reset(false);
			this.Counters.StateOperationalByMethod.Reset(false);
			this.Counters.StateOperationalByParent.Reset(false);
			this.Counters.StateOperationalFromError.Reset(false);
			this.Counters.StatePausedByParent.Reset(false);
			this.TotalError.Reset(true);
			this.TotalInformation.Reset(true);
			return 0;
		}
	
		/// <summary>
		/// The error total is StateError plus every additional counter classified as Error.
		/// Subclasses extend it by calling base and adding their own counters.
		/// </summary>
		internal virtual UInt32 CollectTotalError()
		{
			return
				this.Counters.StateError.Value +
				this.Counters.SumOfAdditionalCounters(
					PubSubDiagnosticsCounterClassification.Error);
		}
		
		/// <summary>
		/// The information total is the five state counters other than StateError, plus the
		/// additional counters classified as Information. Example: state values 1, 0, 2, 0, 1 and
		/// one Information counter of 4 give 8.
		/// </summary>
		internal virtual UInt32 CollectTotalInformation()
		{
			return 
				this.Counters.StateDisabledByMethod.Value +
				this.Counters.StateOperationalByMethod.Value + 
				this.Counters.StateOperationalByParent.Value +
				this.Counters.StateOperationalFromError.Value +
				this.Counters.StatePausedByParent.Value +
				this.Counters.SumOfAdditionalCounters(
					PubSubDiagnosticsCounterClassification.Information);
		}

		/// <summary>
		/// Writes both totals from the virtual collectors, so on a subclass instance the subclass
		/// counters are included in the sums.
		/// </summary>
		internal void UpdateTotalCounters()
		{
			this.TotalError.SetRawCounterValue(this.CollectTotalError());
			this.TotalInformation.SetRawCounterValue(this.CollectTotalInformation());
		}
		
		public PubSubDiagnosticsModel() : this(null)
		{
		}
		
		/// <summary>
		/// A null template creates fresh counters, live values and totals, and leaves
		/// DiagnosticsLevel and SubError at their defaults. A template copies every child and both
		/// values. Subclass constructors replace Counters and LiveValues afterwards.
		/// </summary>
		public PubSubDiagnosticsModel(PubSubDiagnosticsModel template, DummyArgument dummy = null) : base(template)
		{
			if (template == null)
			{
				this.Counters = new Counters_BaseObjectModel();
				this.LiveValues = new BaseObjectModel();
				this.TotalError = new PubSubDiagnosticsCounterModel();
				this.TotalInformation = new PubSubDiagnosticsCounterModel();
			}
			else
			{
				// The copied Counters starts with an empty additional-counter list and no
				// CollectionChanged subscribers, because its constructor copies only the named
				// state counters.
				this.Counters = new Counters_BaseObjectModel(template.Counters);
				this.DiagnosticsLevel = template.DiagnosticsLevel;
				this.LiveValues = new BaseObjectModel(template.LiveValues);
				this.SubError = template.SubError;
				this.TotalError = new PubSubDiagnosticsCounterModel(template.TotalError);
				this.TotalInformation = new PubSubDiagnosticsCounterModel(template.TotalInformation);
			}
		}
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public Counters_BaseObjectModel Counters { get; set; }
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public DiagnosticsLevel DiagnosticsLevel { get => m_DiagnosticsLevel; set => this.SetField(ref m_DiagnosticsLevel, value, "DiagnosticsLevel"); }
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public BaseObjectModel LiveValues { get; set; }
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public Boolean SubError { get => m_SubError; set => this.SetField(ref m_SubError, value, "SubError"); }
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public PubSubDiagnosticsCounterModel TotalError { get; set; }
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public PubSubDiagnosticsCounterModel TotalInformation { get; set; }

		/// <summary>
		/// Returns the same handler for every object and method id; DispatchMethod picks the method
		/// itself.
		/// </summary>
		public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
		{
			return DispatchMethod;
		}

		/// <summary>
		/// Handles only the Reset method declaration. Its input and output argument lists are
		/// neither read nor filled.
		/// </summary>
		public virtual StatusCode DispatchMethod(
			RequestContext context, 
			MethodHandle methodHandle,
			IList<Variant> inputArguments,
			List<StatusCode> inputArgumentResults, 
			List<Variant> outputArguments)
		{
			// An assigned PubSubDiagnosticsMethods takes the call. Otherwise this object handles
			// it, and its virtual Reset runs the most derived override.
			var methods = this.PubSubDiagnosticsMethods ?? this;
			if (methods == null)
			{
				return StatusCodes.BadUserAccessDenied;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.PubSubDiagnosticsType_Reset)
			{
				StatusCode __result__;
				// The handler receives this model as its second argument, which tells an external
				// handler which diagnostics object to reset.
				__result__ = methods.Reset(context, this);
				return __result__;
			}
			// Any other method id gives BadMethodInvalid.
			return StatusCodes.BadMethodInvalid;
		}

		/// <summary>
		/// Optional external handler for Reset; null means this object handles it.
		/// </summary>
		public IPubSubDiagnosticsMethods PubSubDiagnosticsMethods { get; set; }
		
		/// <summary>
		/// Holds the six state counters as properties plus a list of additional counters.
		/// Enumeration and change notification cover only the additional list, not the named
		/// counters.
		/// </summary>
		public class Counters_BaseObjectModel : BaseObjectModel, INotifyCollectionChanged, IEnumerable<PubSubDiagnosticsCounterModel>
		{
			public event NotifyCollectionChangedEventHandler CollectionChanged;
			
			private readonly List<PubSubDiagnosticsCounterModel> m_additionalCounters =
				new List<PubSubDiagnosticsCounterModel>();
				
			/// <summary>
			/// Appends the counter, then raises an Add notification carrying it. Duplicates are not
			/// rejected, so a counter added twice counts twice in the sums.
			/// </summary>
			internal void Add(PubSubDiagnosticsCounterModel model)				
			{
				this.m_additionalCounters.Add(model);
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, model));
			}
			
			/// <summary>
			/// Sums the additional counters of one classification; no match gives 0. Each value is
			/// widened to long before summing, and in an unchecked context the final cast keeps
			/// only the low 32 bits. Example: two counters of 3,000,000,000 sum to 6,000,000,000,
			/// which becomes 1,705,032,704.
			/// </summary>
			internal UInt32 SumOfAdditionalCounters(PubSubDiagnosticsCounterClassification classification)
			{
				return (UInt32)this.m_additionalCounters.Where(c => c.Classification == classification).Select(c => (long)c.Value).Sum();
			}
			
			/// <summary>
			/// Enumerates the live list itself, so adding a counter during enumeration makes the
			/// enumerator throw InvalidOperationException.
			/// </summary>
			public IEnumerator<PubSubDiagnosticsCounterModel> GetEnumerator()
			{
				return ((IEnumerable<PubSubDiagnosticsCounterModel>)this.m_additionalCounters).GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return ((System.Collections.IEnumerable)this.m_additionalCounters).GetEnumerator();
			}
			
			/// <summary>
			/// A null template creates all six state counters. A template copies each of them, so
			/// all six must be present in it.
			/// </summary>
			public Counters_BaseObjectModel(Counters_BaseObjectModel template = null, DummyArgument dummy = null) : base(template)
			{
				if (template == null)
				{
					this.StateDisabledByMethod = new PubSubDiagnosticsCounterModel();
					this.StateError = new PubSubDiagnosticsCounterModel();
					this.StateOperationalByMethod = new PubSubDiagnosticsCounterModel();
					this.StateOperationalByParent = new PubSubDiagnosticsCounterModel();
					this.StateOperationalFromError = new PubSubDiagnosticsCounterModel();
					this.StatePausedByParent = new PubSubDiagnosticsCounterModel();
				}
				else
				{
					this.StateDisabledByMethod = new PubSubDiagnosticsCounterModel(template.StateDisabledByMethod);
					this.StateError = new PubSubDiagnosticsCounterModel(template.StateError);
					this.StateOperationalByMethod = new PubSubDiagnosticsCounterModel(template.StateOperationalByMethod);
					this.StateOperationalByParent = new PubSubDiagnosticsCounterModel(template.StateOperationalByParent);
					this.StateOperationalFromError = new PubSubDiagnosticsCounterModel(template.StateOperationalFromError);
					this.StatePausedByParent = new PubSubDiagnosticsCounterModel(template.StatePausedByParent);
				}
			}
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel StateDisabledByMethod { get; set; }
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel StateError { get; set; }
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel StateOperationalByMethod { get; set; }
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel StateOperationalByParent { get; set; }
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel StateOperationalFromError { get; set; }
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel StatePausedByParent { get; set; }
		}
	}

	/// <summary>
	/// Data-set-reader diagnostics. It adds a failed-message counter, an optional decryption-error
	/// counter and a set of optional live values.
	/// </summary>
	[UaTypeDefinition(NodeId = UaTypes.PubSubDiagnosticsDataSetReaderType, NamespaceUri = UaNamespaces.OpcUa)]
	public class PubSubDiagnosticsDataSetReaderModel : PubSubDiagnosticsModel
	{
		/// <summary>
		/// DecryptionErrors is null unless copied from a template that has it, hence the
		/// null-conditional call. The base reset follows.
		/// </summary>
		public override StatusCode Reset(RequestContext context, PubSubDiagnosticsModel model)
		{
			this.Counters.FailedDataSetMessages.Reset(false);
			this.Counters.DecryptionErrors?.Reset(false);
			return base.Reset(context, model);
		}

		/// <summary>
		/// Both added counters count as errors, and this type adds nothing to the information
		/// total. Example: a base sum of 6, no DecryptionErrors counter (0) and
		/// FailedDataSetMessages at 5 give 11.
		/// </summary>
		internal override UInt32 CollectTotalError()
		{
			return base.CollectTotalError() + 
				(this.Counters.DecryptionErrors?.Value ?? 0) + 
				this.Counters.FailedDataSetMessages.Value;
		}
		
		public PubSubDiagnosticsDataSetReaderModel() : this(null)
		{
		}
		
		/// <summary>
		/// As in the other subclasses, the base-typed Counters and LiveValues set by the base
		/// constructor are replaced with the reader types that the casting properties require.
		/// </summary>
		public PubSubDiagnosticsDataSetReaderModel(PubSubDiagnosticsDataSetReaderModel template, DummyArgument dummy = null) : base(template)
		{
			if (template == null)
			{
				this.Counters = new Counters_BaseObjectModel();
				this.LiveValues = new LiveValues_BaseObjectModel();
			}
			else
			{
				this.Counters = new Counters_BaseObjectModel(template.Counters);
				this.LiveValues = new LiveValues_BaseObjectModel(template.LiveValues);
			}
		}
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public new Counters_BaseObjectModel Counters { get => (Counters_BaseObjectModel)base.Counters; set => base.Counters = value; }
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public new LiveValues_BaseObjectModel LiveValues { get => (LiveValues_BaseObjectModel)base.LiveValues; set => base.LiveValues = value; }
		
		public class Counters_BaseObjectModel : PubSubDiagnosticsModel.Counters_BaseObjectModel
		{
			/// <summary>
			/// FailedDataSetMessages is always created, while DecryptionErrors exists only when the
			/// template has one.
			/// </summary>
			public Counters_BaseObjectModel(Counters_BaseObjectModel template = null, DummyArgument dummy = null) : base(template)
			{
				if (template == null)
				{
					this.FailedDataSetMessages = new PubSubDiagnosticsCounterModel();
				}
				else
				{
					if (template.DecryptionErrors != null) this.DecryptionErrors = new PubSubDiagnosticsCounterModel(template.DecryptionErrors);
					this.FailedDataSetMessages = new PubSubDiagnosticsCounterModel(template.FailedDataSetMessages);
				}
			}
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel DecryptionErrors { get; set; }
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel FailedDataSetMessages { get; set; }
		}
		
		public class LiveValues_BaseObjectModel : BaseObjectModel
		{
			/// <summary>
			/// With no template none of the six values is created, so a fresh reader has all its
			/// live values null. A template copies only the values it holds.
			/// </summary>
			public LiveValues_BaseObjectModel(LiveValues_BaseObjectModel template = null, DummyArgument dummy = null) : base(template)
			{
				if (template != null)
				{
					if (template.MajorVersion != null) this.MajorVersion = new BaseDataVariableModel<UInt32>(template.MajorVersion);
					if (template.MessageSequenceNumber != null) this.MessageSequenceNumber = new BaseDataVariableModel<UInt16>(template.MessageSequenceNumber);
					if (template.MinorVersion != null) this.MinorVersion = new BaseDataVariableModel<UInt32>(template.MinorVersion);
					if (template.SecurityTokenID != null) this.SecurityTokenID = new BaseDataVariableModel<UInt32>(template.SecurityTokenID);
					if (template.StatusCode != null) this.StatusCode = new BaseDataVariableModel<StatusCode>(template.StatusCode);
					if (template.TimeToNextTokenID != null) this.TimeToNextTokenID = new BaseDataVariableModel<Double>(template.TimeToNextTokenID);
				}
			}
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<UInt32> MajorVersion { get; set; }
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<UInt16> MessageSequenceNumber { get; set; }
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<UInt32> MinorVersion { get; set; }
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<UInt32> SecurityTokenID { get; set; }
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<StatusCode> StatusCode { get; set; }
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<Double> TimeToNextTokenID { get; set; }		
		}		
	}

	/// <summary>
	/// Data-set-writer diagnostics. It adds one required failed-message counter and optional live
	/// values, with no decryption or token values.
	/// </summary>
	[UaTypeDefinition(NodeId = UaTypes.PubSubDiagnosticsDataSetWriterType, NamespaceUri = UaNamespaces.OpcUa)]
	public class PubSubDiagnosticsDataSetWriterModel : PubSubDiagnosticsModel
	{
		/// <summary>
		/// The counters constructor always creates FailedDataSetMessages, so no null check is
		/// needed before resetting it.
		/// </summary>
		public override StatusCode Reset(RequestContext context, PubSubDiagnosticsModel model)
		{
			this.Counters.FailedDataSetMessages.Reset(false);
			return base.Reset(context, model);
		}
		

		/// <summary>
		/// Example: a base error sum of 6 plus FailedDataSetMessages at 5 gives 11. The information
		/// total stays the base one, unchanged.
		/// </summary>
		internal override UInt32 CollectTotalError()
		{
			return 
				base.CollectTotalError() + 
				this.Counters.FailedDataSetMessages.Value;
		}

		public PubSubDiagnosticsDataSetWriterModel() : this(null)
		{
		}
		
		/// <summary>
		/// Replaces the base-typed children set by the base constructor with the writer types.
		/// </summary>
		public PubSubDiagnosticsDataSetWriterModel(PubSubDiagnosticsDataSetWriterModel template, DummyArgument dummy = null) : base(template)
		{
			if (template == null)
			{
				this.Counters = new Counters_BaseObjectModel();
				this.LiveValues = new LiveValues_BaseObjectModel();
			}
			else
			{
				this.Counters = new Counters_BaseObjectModel(template.Counters);
				this.LiveValues = new LiveValues_BaseObjectModel(template.LiveValues);
			}
		}
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public new Counters_BaseObjectModel Counters { get => (Counters_BaseObjectModel)base.Counters; set => base.Counters = value; }
		
		[UaInstanceDeclaration(NamespaceUri = UaNamespaces.OpcUa)]
		public new LiveValues_BaseObjectModel LiveValues { get => (LiveValues_BaseObjectModel)base.LiveValues; set => base.LiveValues = value; }
		
		public class Counters_BaseObjectModel : PubSubDiagnosticsModel.Counters_BaseObjectModel
		{
			/// <summary>
			/// The single writer counter is required in both branches.
			/// </summary>
			public Counters_BaseObjectModel(Counters_BaseObjectModel template = null, DummyArgument dummy = null) : base(template)
			{
				if (template == null)
				{
					this.FailedDataSetMessages = new PubSubDiagnosticsCounterModel();
				}
				else
				{
					this.FailedDataSetMessages = new PubSubDiagnosticsCounterModel(template.FailedDataSetMessages);
				}
			}
			
			[UaInstanceDeclaration]
			public PubSubDiagnosticsCounterModel FailedDataSetMessages { get; set; }
		}
		
		public class LiveValues_BaseObjectModel : BaseObjectModel
		{
			/// <summary>
			/// Fresh writers have all four live values null; a template copies only the values it
			/// holds.
			/// </summary>
			public LiveValues_BaseObjectModel(LiveValues_BaseObjectModel template = null, DummyArgument dummy = null) : base(template)
			{
				if (template != null)
				{
					if (template.MajorVersion != null) this.MajorVersion = new BaseDataVariableModel<UInt32>(template.MajorVersion);
					if (template.MessageSequenceNumber != null) this.MessageSequenceNumber = new BaseDataVariableModel<UInt16>(template.MessageSequenceNumber);
					if (template.MinorVersion != null) this.MinorVersion = new BaseDataVariableModel<UInt32>(template.MinorVersion);
					if (template.StatusCode != null) this.StatusCode = new BaseDataVariableModel<StatusCode>(template.StatusCode);
				}
			}
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<UInt32> MajorVersion { get; set; }
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<UInt16> MessageSequenceNumber { get; set; }
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<UInt32> MinorVersion { get; set; }
			
			[UaInstanceDeclaration]
			public BaseDataVariableModel<StatusCode> StatusCode { get; set; }		
		}		
	}
	

}
