/*
 * Holds a role object's variables (application URIs, endpoints, identity rules and their flags)
 * and implements the six role-management methods. DispatchMethod matches the called method's
 * declaration id and forwards to RoleMethods, or to this object when that is null, always passing
 * this object as the model. Each add or remove works on a new array and hands it to a Persist
 * helper. The helper writes the array into RoleType, saves through
 * ServerManager.PersistRoleConfigurations, and copies the array into the model property only if
 * saving succeeds; on failure it restores RoleType's previous values. ServerManager and RoleType
 * must be set for these methods to succeed, and the copy constructor sets neither.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaServer;

using Mode = NormeTra.UaSchema.Mode;

#endregion

namespace NormeTra.UaServer
{
    #region RoleModel Class
    /// <summary>
    /// Stores an instance of the RoleType ObjectType.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 15620)]
    public class RoleModel : BaseObjectModel, IRoleMethods, IMethodDispatcher
    {
        /// <summary>
        /// Configuration record that the Persist helpers edit and IsAdminRole reads; while it is
        /// null, every add or remove that reaches persistence returns BadConfigurationError.
        /// </summary>
        public NormeTra.UaSchema.RoleType RoleType { get; set; }
        /// <summary>
        /// Supplies the per-role limits and the persistence call; the Add methods read it before
        /// any other check.
        /// </summary>
        public ServerManager ServerManager { get; set; }
        /// <summary>
        /// Gets the ID for the role.
        /// </summary>
        public uint Id { get; internal set; }


        /// <summary>
        /// Implementation for method addApplication.
        /// </summary>
        public StatusCode AddApplication(RequestContext context, RoleModel model, string ApplicationUri)
        {
            // A limit of 0 turns the check off; otherwise the call is refused when the stored
            // count equals the limit, so a limit of 4 with 4 URIs returns BadResourceUnavailable.
            if (ServerManager.RoleConfigurations.MaxApplicationsPerRole != 0 &&
                model.Applications != null &&
                ServerManager.RoleConfigurations.MaxApplicationsPerRole == model.Applications.Length)
            {
                return StatusCodes.BadResourceUnavailable;
            }

            string[] applications = model.Applications;

            if (applications != null)
            {
                foreach (string existingApplicationUri in applications)
                {
                    // String == is an ordinal, case-sensitive comparison, so URIs differing only
                    // in case count as different.
                    if (existingApplicationUri == ApplicationUri)
                    {
                        // No need to add again
                        return StatusCodes.BadAlreadyExists;
                    }
                }
            }

            // Array.Resize allocates a new array, so the model's current array stays untouched
            // until persistence succeeds.
            if (applications == null)
            {
                applications = new string[1];
            }
            else
            {
                Array.Resize(ref applications, applications.Length + 1);
            }

            applications[applications.Length - 1] = ApplicationUri;
            return PersistApplications(model, applications);
        }

        /// <summary>
        /// Implementation for method addEndpoint.
        /// </summary>
        public StatusCode AddEndpoint(RequestContext context, RoleModel model, EndpointType Endpoint)
        {
            if (ServerManager.RoleConfigurations.MaxEndpointsPerRole != 0 &&
                model.Endpoints != null &&
                ServerManager.RoleConfigurations.MaxEndpointsPerRole == model.Endpoints.Length)
            {
                return StatusCodes.BadResourceUnavailable;
            }

            // Checked after the limit, and a null or malformed URL throws an argument exception
            // instead of returning a status code.
            if (!Uri.IsWellFormedUriString(Endpoint.EndpointUrl, UriKind.Absolute))
            {
                throw new MethodCallArgumentException("Endpoint", "EndpointUrl is not a valid URI");
            }

            EndpointType[] endpoints = model.Endpoints;

            if (endpoints != null)
            {
                foreach (EndpointType existingEndpoint in endpoints)
                {
                    // Duplicates are found with IsEqual, not by reference.
                    if (existingEndpoint.IsEqual(Endpoint))
                    {
                        // No need to add again
                        return StatusCodes.BadAlreadyExists;
                    }
                }
            }

            if (endpoints == null)
            {
                endpoints = new EndpointType[1];
            }
            else
            {
                Array.Resize(ref endpoints, endpoints.Length + 1);
            }

            endpoints[endpoints.Length - 1] = Endpoint;
            return PersistEndpoints(model, endpoints);
        }

        /// <summary>
        /// Implementation for method addIdentity.
        /// </summary>
        public StatusCode AddIdentity(RequestContext context, RoleModel model, IdentityMappingRuleType Rule)
        {
            if (ServerManager.RoleConfigurations.MaxIdentitiesPerRole != 0 &&
                model.Identities != null &&
                ServerManager.RoleConfigurations.MaxIdentitiesPerRole == model.Identities.Length)
            {
                return StatusCodes.BadResourceUnavailable;
            }

            IdentityMappingRuleType[] identities = model.Identities;

            if (identities != null)
            {
                foreach (IdentityMappingRuleType existingRule in identities)
                {
                    if (existingRule.IsEqual(Rule))
                    {
                        // No need to add again
                        return StatusCodes.BadAlreadyExists;
                    }
                }
            }

            // The ConfigureAdmin and SecurityAdmin roles refuse anonymous rules. Because this
            // check runs after the duplicate check, an equal existing rule returns
            // BadAlreadyExists first.
            if (IsAdminRole() && Rule.CriteriaType == IdentityCriteriaType.Anonymous)
            {
                return StatusCodes.BadRequestNotAllowed;
            }

            if (identities == null)
            {
                identities = new IdentityMappingRuleType[1];
            }
            else
            {
                Array.Resize(ref identities, identities.Length + 1);
            }

            identities[identities.Length - 1] = Rule;
            return PersistIdentities(model, identities);
        }

        /// <summary>
        /// Implementation for method removeApplication.
        /// </summary>
        public StatusCode RemoveApplication(RequestContext context, RoleModel model, string ApplicationUri)
        {
            // Removal checks neither the limits nor the admin rule.
            string[] applications = model.Applications;

            if (applications == null)
            {
                return StatusCodes.BadNotFound;
            }

            int index = -1;

            // The loop does not stop early, so index ends at the last match and only that one is
            // removed; removing a from [a, b, a] leaves [a, b].
            for (int ii = 0; ii < applications.Length; ii++)
            {
                if (applications[ii] == ApplicationUri)
                {
                    index = ii;
                }
            }

            if (index == -1)
            {
                return StatusCodes.BadNotFound;
            }

            // Works on a list copy, so the model's array is unchanged if persistence fails.
            List<string> list = new List<string>(applications);
            list.RemoveAt(index);
            applications = list.ToArray();

            return PersistApplications(model, applications);
        }

        /// <summary>
        /// Implementation for method removeEndpoint.
        /// </summary>
        public StatusCode RemoveEndpoint(RequestContext context, RoleModel model, EndpointType Endpoint)
        {
            EndpointType[] endpoints = model.Endpoints;

            if (endpoints == null)
            {
                return StatusCodes.BadNotFound;
            }

            int index = -1;

            // Matching uses IsEqual, and as with applications only the last equal endpoint is
            // removed.
            for (int ii = 0; ii < endpoints.Length; ii++)
            {
                if (endpoints[ii].IsEqual(Endpoint))
                {
                    index = ii;
                }
            }

            if (index == -1)
            {
                return StatusCodes.BadNotFound;
            }

            List<EndpointType> list = new List<EndpointType>(endpoints);
            list.RemoveAt(index);
            endpoints = list.ToArray();

            return PersistEndpoints(model, endpoints);
        }

        /// <summary>
        /// Implementation for method removeIdentity.
        /// </summary>
        public StatusCode RemoveIdentity(RequestContext context, RoleModel model, IdentityMappingRuleType Rule)
        {
            IdentityMappingRuleType[] identities = model.Identities;

            if (identities == null)
            {
                return StatusCodes.BadNotFound;
            }

            int index = -1;

            // Only the last rule equal to the given one is removed.
            for (int ii = 0; ii < identities.Length; ii++)
            {
                if (identities[ii].IsEqual(Rule))
                {
                    index = ii;
                }
            }

            if (index == -1)
            {
                return StatusCodes.BadNotFound;
            }

            List<IdentityMappingRuleType> list = new List<IdentityMappingRuleType>(identities);
            list.RemoveAt(index);
            identities = list.ToArray();

            return PersistIdentities(model, identities);
        }

        /// <summary>
        /// Parses the RoleType node id string and compares it with the two well-known admin role
        /// ids; without a RoleType the role is never treated as admin. It is virtual so subclasses
        /// can override the test.
        /// </summary>
        protected virtual bool IsAdminRole()
        {
            if (RoleType != null)
            {
                NodeId id = NodeId.Parse(RoleType.NodeId);
                return id == ObjectIds.WellKnownRole_ConfigureAdmin || id == ObjectIds.WellKnownRole_SecurityAdmin;
            }

            return false;
        }

        /// <summary>
        /// Turns the save call's failures into status codes: a StatusException gives its own code,
        /// and any other exception is wrapped as BadUnexpectedError.
        /// </summary>
        private StatusCode TryPersistConfiguration()
        {
            try
            {
                ServerManager.PersistRoleConfigurations();
                return StatusCodes.Good;
            }
            catch (StatusException e)
            {
                return e.StatusCode;
            }
            catch (Exception e)
            {
                return new StatusCode(e, StatusCodes.BadUnexpectedError, "Unexpected error on PersistRoleConfigurations.");
            }
        }

        /// <summary>
        /// Saves the previous list and mode first so a failed save can put both back.
        /// </summary>
        private StatusCode PersistApplications(RoleModel model, string[] applications)
        {
            if (RoleType == null)
            {
                return StatusCodes.BadConfigurationError;
            }

            string[] previousApps = RoleType.Applications;
            Mode previousMode = RoleType.ApplicationsMode;

            RoleType.Applications = applications;

            // A mode of None is switched to Replace before saving, and the restore on failure also
            // puts back the old mode.
            if (RoleType.ApplicationsMode == Mode.None)
            {
                RoleType.ApplicationsMode = Mode.Replace;
            }

            StatusCode result = TryPersistConfiguration();

            if (result.IsGood())
            {
                // The model is updated only after a good save, which keeps it in step with what
                // was persisted.
                model.Applications = applications;
            }
            else
            {
                RoleType.Applications = previousApps;
                RoleType.ApplicationsMode = previousMode;
            }

            return result;
        }

        private StatusCode PersistEndpoints(RoleModel model, EndpointType[] endpoints)
        {
            if (RoleType == null)
            {
                return StatusCodes.BadConfigurationError;
            }

            var previousEndpoints = RoleType.Endpoints;
            Mode previousMode = RoleType.EndpointsMode;

            // Writes through SetEndpoints but restores through the Endpoints property, using the
            // value read before the write.
            RoleType.SetEndpoints(endpoints);

            if (RoleType.EndpointsMode == Mode.None)
            {
                RoleType.EndpointsMode = Mode.Replace;
            }

            StatusCode result = TryPersistConfiguration();

            if (result.IsGood())
            {
                model.Endpoints = endpoints;
            }
            else
            {
                RoleType.Endpoints = previousEndpoints;
                RoleType.EndpointsMode = previousMode;
            }

            return result;
        }

        /// <summary>
        /// Unlike the other two helpers, this one does not change or restore any mode field.
        /// </summary>
        private StatusCode PersistIdentities(RoleModel model, IdentityMappingRuleType[] identities)
        {
            if (RoleType == null)
            {
                return StatusCodes.BadConfigurationError;
            }

            var previousIdentities = RoleType.Identities;

            RoleType.SetIdentities(identities);

            StatusCode result = TryPersistConfiguration();

            if (result.IsGood())
            {
                model.Identities = identities;
            }
            else
            {
                RoleType.Identities = previousIdentities;
            }

            return result;
        }

        #region Initialization
        /// <summary>
        /// Creates a new instance with default values.
        /// </summary>
        public RoleModel()
            : this(null, null)
        {
            /* empty */
        }

        /// <summary>
        /// Creates a new instance as a copy of an existing instance.
        /// </summary>
        public RoleModel(RoleModel template, DummyArgument dummy = null)
            : base(template)
        {
            // RoleType, ServerManager, Id and RoleMethods are not copied, so methods called on a
            // copy return BadConfigurationError once they reach persistence.
            if (template != null)
            {
                if (template.Applications != null)
                {
                    // These clones are shallow: the arrays are new, but their elements are shared
                    // with the template.
                    this.Applications = template.Applications.Clone() as string[];
                }

                if (template.ApplicationsExclude != null)
                {
                    // Nullable bools are values, so assigning them copies them fully.
                    this.ApplicationsExclude = template.ApplicationsExclude;
                }

                if (template.CustomConfiguration != null)
                {
                    this.CustomConfiguration = template.CustomConfiguration;
                }

                if (template.Endpoints != null)
                {
                    this.Endpoints = template.Endpoints.Clone() as EndpointType[];
                }

                if (template.EndpointsExclude != null)
                {
                    this.EndpointsExclude = template.EndpointsExclude;
                }

                this.Identities = (IdentityMappingRuleType[])((template.Identities == null) ? (null) : template.Identities.Clone());
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Stores the value of the ApplicationsVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string[] Applications
        {
            get
            {
                return this.m_Applications;
            }

            set
            {
                SetField(ref this.m_Applications, value, "Applications");
            }
        }

        /// <summary>
        /// Stores the value of the ApplicationsExcludeVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool? ApplicationsExclude
        {
            get
            {
                return this.m_ApplicationsExclude;
            }

            set
            {
                SetField(ref this.m_ApplicationsExclude, value, "ApplicationsExclude");
            }
        }

        /// <summary>
        /// Stores the value of the CustomConfigurationVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool? CustomConfiguration
        {
            get
            {
                return this.m_CustomConfiguration;
            }

            set
            {
                SetField(ref this.m_CustomConfiguration, value, "CustomConfiguration");
            }
        }
        /// <summary>
        /// Stores the value of the EndpointsVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public EndpointType[] Endpoints
        {
            get
            {
                return this.m_Endpoints;
            }

            set
            {
                SetField(ref this.m_Endpoints, value, "Endpoints");
            }
        }

        /// <summary>
        /// Stores the value of the EndpointsExcludeVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool? EndpointsExclude
        {
            get
            {
                return this.m_EndpointsExclude;
            }

            set
            {
                SetField(ref this.m_EndpointsExclude, value, "EndpointsExclude");
            }
        }

        /// <summary>
        /// Stores the value of the IdentitiesVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public IdentityMappingRuleType[] Identities
        {
            get
            {
                return this.m_Identities;
            }

            set
            {
                SetField(ref this.m_Identities, value, "Identities");
            }
        }

        /// <summary>
        /// Gets an object that handles method invocation to a UA server.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            // Returns the same handler for any object and method id; DispatchMethod itself picks
            // the method.
            return DispatchMethod;
        }

        /// <summary>
        /// Reads the first input argument without checking the count, leaves inputArgumentResults
        /// and outputArguments untouched, and returns BadMethodInvalid for any declaration id other
        /// than the six role methods.
        /// </summary>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<NormeTra.UaBase.Variant> outputArguments)
        {

            // A RoleMethods implementation replaces this class's handlers, but this object is
            // still passed as the model.
            IRoleMethods methods = RoleMethods;

            if (methods == null)
            {
                methods = this;
            }

            // AddApplication
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.RoleType_AddApplication)
            {
                StatusCode status;

                // A null variant becomes a null URI; any other value is converted with ToString.
                status = methods.AddApplication(
                    context,
                    this,
                    ((inputArguments[0].IsNull) ? null : inputArguments[0].ToString()));

                return status;
            }

            // AddEndpoint
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.RoleType_AddEndpoint)
            {
                StatusCode status;

                // A new EndpointType is supplied to GetValue as the fallback value.
                status = methods.AddEndpoint(
                    context,
                    this,
                    inputArguments[0].GetValue<EndpointType>(new EndpointType()));

                return status;
            }

            // AddIdentity
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.RoleType_AddIdentity)
            {
                StatusCode status;

                status = methods.AddIdentity(
                    context,
                    this,
                    inputArguments[0].GetValue<IdentityMappingRuleType>(new IdentityMappingRuleType()));

                return status;
            }

            // RemoveApplication
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.RoleType_RemoveApplication)
            {
                StatusCode status;

                status = methods.RemoveApplication(
                    context,
                    this,
                    ((inputArguments[0].IsNull) ? null : inputArguments[0].ToString()));

                return status;
            }

            // RemoveEndpoint
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.RoleType_RemoveEndpoint)
            {
                StatusCode status;

                status = methods.RemoveEndpoint(
                    context,
                    this,
                    inputArguments[0].GetValue<EndpointType>(new EndpointType()));

                return status;
            }

            // RemoveIdentity
            if (methodHandle.MethodDeclarationId == NormeTra.UaBase.MethodIds.RoleType_RemoveIdentity)
            {
                StatusCode status;

                status = methods.RemoveIdentity(
                    context,
                    this,
                    inputArguments[0].GetValue<IdentityMappingRuleType>(new IdentityMappingRuleType()));

                return status;
            }

            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// Optional replacement for the handlers; when it is null, this class's own implementations
        /// run.
        /// </summary>
        public IRoleMethods RoleMethods { get; set; }
        #endregion

        #region Private Fields
        /// <summary>
        /// Replaced as a whole, never edited in place, by the add and remove methods after a
        /// successful save.
        /// </summary>
        private string[] m_Applications;

        private bool? m_ApplicationsExclude;

        private bool? m_CustomConfiguration;

        private EndpointType[] m_Endpoints;

        private bool? m_EndpointsExclude;

        /// <summary>
        /// Replaced as a whole by PersistIdentities after a successful save.
        /// </summary>
        private NormeTra.UaBase.IdentityMappingRuleType[] m_Identities;
        #endregion
    }
    #endregion
}
