/*
 * Holds the state of a backup server redundancy object, namely a Mode value and a
 * RedundantServerArray, and forwards calls on its one method. Mode has its own backing field,
 * while RedundantServerArray is stored in the base class and only re-exposed here. The copy
 * constructor lets the base classes copy their part first, then copies Mode and gives the new
 * model its own array. When a method is called, GetMethodDispatcher hands back DispatchMethod,
 * which finds a handler object and runs Failover only when the method declaration id matches.
 */
#region Using Directives

using System.Collections.Generic;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores an instance of the NonTransparentBackupRedundancyType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 32411, NamespaceUri = Namespaces.OpcUa)]
    public partial class NonTransparentBackupRedundancyModel : NonTransparentRedundancyModel, IMethodDispatcher
    {
        #region Private Fields
        /// <summary>
        /// Backing field for Mode; the Mode setter writes it through SetField and nothing else here
        /// touches it.
        /// </summary>
        private RedundantServerMode m_Mode;
        #endregion

        /// <summary>
        /// Initializes this <see cref="NonTransparentBackupRedundancyModel"/> instance with
        /// default values.
        /// </summary>
        public NonTransparentBackupRedundancyModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public NonTransparentBackupRedundancyModel(NonTransparentBackupRedundancyModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            // A null template means default construction, so Mode keeps its enum default and the
            // array stays as the base constructors left it.
            if (template != null)
            {
                this.Mode = template.Mode;
                // Array.Clone makes a new array of the same length holding the same elements, so
                // putting a different item into one model's array leaves the other model's array
                // unchanged.
                this.RedundantServerArray = (template.RedundantServerArray != null) ? (RedundantServerDataType[])template.RedundantServerArray.Clone() : null;
            }
        }

        #region Public Properties

        /// <summary>
        /// Stores the value of the Mode property.
        ///
        /// Specifies the redundancy mode of the Server.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public RedundantServerMode Mode
        {
            get
            {
                return this.m_Mode;
            }

            set
            {
                this.SetField(ref this.m_Mode, value, nameof(this.Mode));
            }
        }

        /// <summary>
        /// Stores the value of the RedundantServerArray property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new RedundantServerDataType[] RedundantServerArray
        {
            get
            {
                return base.RedundantServerArray;
            }

            set
            {
                // The value is stored in the base class, so code holding this model as a
                // ServerRedundancyModel reads and writes the same array.
                base.RedundantServerArray = value;
            }
        }
        #endregion

        #region Public Methods
        /// <see cref="IMethodDispatcher.GetMethodDispatcher"/>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            // The same handler is returned whatever objectId and methodId are; the actual choice
            // of method is made in DispatchMethod from the method handle.
            return DispatchMethod;
        }

        /// <see cref="IMethodDispatcher.DispatchMethod"/>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // A handler set explicitly on the property takes precedence over the fallback below.
            var callback = this.NonTransparentBackupRedundancyMethods;

            if (callback == null)
            {
                // Fallback: a subclass that implements the methods interface itself handles the
                // call.
                callback = this as INonTransparentBackupRedundancyMethods;
            }

            if (callback == null)
            {
                // With no handler from either source, every call is refused with this status.
                return StatusCodes.BadUserAccessDenied;
            }

            // Failover takes no input arguments and writes no output arguments; its status is
            // returned unchanged.
            if (methodHandle.MethodDeclarationId == MethodIds.NonTransparentBackupRedundancyType_Failover)
            {
                var result = callback.Failover(context, this);

                return result;
            }

            // Any method declaration id other than Failover ends here.
            return StatusCodes.BadMethodInvalid;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Stores the value of the NonTransparentBackupRedundancyMethods property.
        /// </summary>
        /// <exclude />
        public INonTransparentBackupRedundancyMethods NonTransparentBackupRedundancyMethods
        {
            // Set by hosting code; while it is null, DispatchMethod falls back to casting this
            // model.
            get; set;
        }
        #endregion
    }
}
