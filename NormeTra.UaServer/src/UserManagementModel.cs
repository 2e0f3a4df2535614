using System;
using NormeTra.UaBase;
using Range = NormeTra.UaBase.Range;
using System.Collections.Generic;

#pragma warning disable 1591

namespace NormeTra.UaServer
{
    /// <exclude />
    /// <remarks />
    [UaTypeDefinition(NodeId = 24264, NamespaceUri = "http://opcfoundation.org/UA/")]

    public class UserManagementModel : BaseObjectModel,
        IDisposable,
        IUserManagementMethods
    {
        /// <summary>
        /// The user manager is the source of truth. Users is only a projection of it that is
        /// refreshed on UsersChanged.
        /// </summary>
        private IUserManager m_userManager;
        private Range m_PasswordLength;
        private PasswordOptionsMask m_PasswordOptions;
        private LocalizedText m_PasswordRestrictions;
        private UserManagementDataType[] m_Users;
        /// <exclude />
        /// <remarks />
        #region Constructors

        /// <summary/>
        public UserManagementModel(IUserManager userManager)
        {
            // This constructor requires a non-null manager because it subscribes to the manager's
            // events straight away.
            m_userManager = userManager;
            // Users starts empty, not null, until the first UsersChanged arrives. UpdateUsers is
            // not called here.
            Users = new UserManagementDataType[0];

            // The subscription keeps this model reachable from the manager until Dispose removes
            // it.
            m_userManager.UsersChanged += UserManager_UsersChangedEvent;
        }


        /// <summary>
        /// This method adds a new user to the system.
        /// Throws a MethodCallArgumentException, if the user already exists.
        /// Throws a MethodCallArgumentException, if UserName or Password is too long.
        /// </summary>
        /// <param name="context">request context</param>
        /// <param name="model">the UserManagementModel class</param>
        /// <param name="UserName">the user name of the user to be added</param>
        /// <param name="Password">the password of the user</param>
        /// <param name="UserConfiguration">user property mask</param>
        /// <param name="Description">textual description of the user configuration</param>
        /// <returns>operation result</returns>
        public StatusCode AddUser(RequestContext context, UserManagementModel model, string UserName, string Password, UserConfigurationMask UserConfiguration, string Description)
        {
            try
            {
                TraceServerModuleInfo.ProgramFlow("=> UserManagementModel.AddUser");
                // This check runs on every call, so a configuration change takes effect without
                // restarting.
                if (context.Server.Settings.UserIdentitySettings.UserManagement.DisableOnlineConfiguration)
                {
                    return StatusCodes.BadNotSupported;
                }
                m_userManager.AddUser(UserName, Password, UserConfiguration, Description);
                return StatusCodes.Good;
            }
            catch (StatusException e)
            {
                // Errors are logged only when info tracing is on. The other methods log
                // unconditionally.
                if (TraceServerModuleInfo.IncludeInfo)
                {
                    TraceServerModuleInfo.Error(e, e.Message);
                }
                // Only StatusException is turned into a status. Any other exception propagates to
                // the caller.
                return e.StatusCode;
            }
            finally
            {
                TraceServerModuleInfo.ProgramFlow("<= UserManagementModel.AddUser");
            }
        }

        /// <summary>
        /// This method changes the password belonging to the currently
        /// logged in session.
        /// Throws a MethodCallStatusException, 
        /// * if the session is not logged in as UserName
        /// * if the OldPassword does not match.
        /// * if the NewPassword is too long.
        /// </summary>
        /// <param name="context">request context</param>
        /// <param name="model">the UserManagementModel class</param>
        /// <param name="OldPassword">the old password</param>
        /// <param name="NewPassword">the new password</param>
        /// <returns>operation result</returns>
        public StatusCode ChangePassword(RequestContext context, UserManagementModel model, string OldPassword, string NewPassword)
        {
            try
            {

                TraceServerModuleInfo.ProgramFlow("=> UserManagementModel.ChangePassword");
                if (context.Server.Settings.UserIdentitySettings.UserManagement.DisableOnlineConfiguration)
                {
                    return StatusCodes.BadNotSupported;
                }
                // The caller is identified only by a user-name token. Anonymous and certificate
                // sessions get BadInvalidState.
                UserNameIdentityToken userNameToken = context.Session.IdentityToken as UserNameIdentityToken;
                if (userNameToken == null)
                {
                    return StatusCodes.BadInvalidState;
                }
                // The password change applies to the session's own user name, never to a name
                // supplied by the client.
                m_userManager.ChangePassword(userNameToken.UserName, OldPassword, NewPassword);
                // This runs only if ChangePassword did not throw. Lifting the flag re-evaluates
                // roles so the session loses the restricted set it had while a password change was
                // pending.
                if (context.UserIdentity.MustChangePassword)
                {
                    context.UserIdentity.MustChangePassword = false;
                    context.UserIdentity.RoleIds = context.Server.EvaluateRoles(context.Session.IdentityToken, context.UserIdentity, context.Session);
                }
                return StatusCodes.Good;
            }
            catch (StatusException e)
            {
                TraceServerModuleInfo.Error(e, e.Message);
                return e.StatusCode;
            }

            finally
            {
                TraceServerModuleInfo.ProgramFlow("<= UserManagementModel.ChangePassword");
            }
        }

        /// <summary>
        /// This method modifies a user in the system.
        /// </summary>
        /// <param name="context">request context</param>
        /// <param name="model">the UserManagementModel class</param>
        /// <param name="UserName">UserName of the user to be modified</param>
        /// <param name="ModifyPassword">indicates if password shoud be modified</param>
        /// <param name="Password">new password</param>
        /// <param name="ModifyUserConfiguration">indicates if UserConfiguration shoud be modified</param>
        /// <param name="UserConfiguration">User properties mask</param>
        /// <param name="ModifyDescription">indicates if Description should be modified</param>
        /// <param name="Description">textual description of the user configuration</param>
        /// <returns>operation result</returns>
        public StatusCode ModifyUser(RequestContext context, UserManagementModel model, string UserName, bool ModifyPassword, string Password, bool ModifyUserConfiguration, UserConfigurationMask UserConfiguration, bool ModifyDescription, string Description)
        {
            try
            {

                TraceServerModuleInfo.ProgramFlow("=> UserManagementModel.ModifyUser");
                if (context.Server.Settings.UserIdentitySettings.UserManagement.DisableOnlineConfiguration)
                {
                    return StatusCodes.BadNotSupported;
                }
                // The Modify flags decide which of the values the manager applies. Values whose
                // flag is false are passed along unchanged.
                m_userManager.ModifyUser(UserName, ModifyPassword, Password, ModifyUserConfiguration, UserConfiguration, ModifyDescription, Description);
                return StatusCodes.Good;
            }
            catch (StatusException e)
            {
                TraceServerModuleInfo.Error(e, e.Message);
                return e.StatusCode;
            }
            finally
            {
                TraceServerModuleInfo.ProgramFlow("<= UserManagementModel.ModifyUser");
            }
        }

        /// <summary>
        /// This method removes a user from the system.
        /// The user of the current session cannot remove itself.
        /// </summary>
        /// <param name="context">request context</param>
        /// <param name="model">the UserManagementModel class</param>
        /// <param name="UserName">The UserName of the user to be removed.</param>
        /// <returns>operation result</returns>
        public StatusCode RemoveUser(RequestContext context, UserManagementModel model, string UserName)
        {
            try
            {
                TraceServerModuleInfo.ProgramFlow("=> UserManagementModel.RemoveUser");
                if (context.Server.Settings.UserIdentitySettings.UserManagement.DisableOnlineConfiguration)
                {
                    return StatusCodes.BadNotSupported;
                }

                UserNameIdentityToken userNameToken = context.Session.IdentityToken as UserNameIdentityToken;
                // A session cannot remove its own user. Sessions that are not user-name sessions
                // can remove any user.
                if (userNameToken != null && userNameToken.UserName == UserName)
                {
                    return StatusCodes.BadInvalidSelfReference;
                }
                // This name is compared by exact, case-sensitive string equality above, so a name
                // differing only in case passes the self check.
                m_userManager.DeleteUser(UserName);
                return StatusCodes.Good;
            }
            catch (StatusException e)
            {
                TraceServerModuleInfo.Error(e, e.Message);
                return e.StatusCode;
            }
            finally
            {
                TraceServerModuleInfo.ProgramFlow("<= UserManagementModel.RemoveUser");
            }
        }


        private void UserManager_UsersChangedEvent(object sender, EventArgs e)
        {
            UpdateUsers();
        }

        /// <summary>
        /// This rebuilds the whole array on every change, so each change notification carries a
        /// complete new snapshot and not the previous array altered in place.
        /// </summary>
        public void UpdateUsers()
        {
            List<UserManagementDataType> res = new List<UserManagementDataType>();
            foreach (IUser applicationInformation in m_userManager.Users)
            {
                res.Add(new UserManagementDataType()
                {
                    UserName = applicationInformation.Username,
                    UserConfiguration = (UserConfigurationMask)applicationInformation.UserConfigurationMask,
                    Description = applicationInformation.Description
                });
            }

            // A single assignment keeps the published value consistent instead of growing it item
            // by item.
            Users = res.ToArray();
        }

        public void Dispose()
        {
            // The handler is removed before Users is cleared, so a late change event cannot refill
            // it after disposal.
            if (m_userManager != null)
            {
                m_userManager.UsersChanged -= UserManager_UsersChangedEvent;
            }

            Users = null;
        }
        #endregion
        #region Constructors
        /// Constructs UserManagementModel.
        public UserManagementModel() : this(null, null) { }

        /// Constructs UserManagementModel from another instance.
        public UserManagementModel(UserManagementModel template, DummyArgument dummy = null)
            : base(template, null)
        {

            if (template != null)
            {
                // Templates are cloned so that the new model never shares mutable Range or array
                // objects with the template.
                PasswordLength = (template.PasswordLength == null) ? null : template.PasswordLength.Clone() as Range;
                PasswordOptions = template.PasswordOptions;
                if (template.PasswordRestrictions != null) { PasswordRestrictions = template.PasswordRestrictions.Clone() as LocalizedText; }
                // Clone copies the array only, so the elements stay shared with the template.
                Users = (template.Users == null) ? null : template.Users.Clone() as UserManagementDataType[];
            }
        }
        #endregion

        /// <exclude />
        /// <remarks />
        #region Instance Members

        /// <summary>
        /// Gets or sets the PasswordLength value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Range PasswordLength
        {
            get { return m_PasswordLength; }
            set { SetField(ref m_PasswordLength, value, "PasswordLength"); }
        }
        /// <summary>
        /// Gets or sets the PasswordOptions value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PasswordOptionsMask PasswordOptions
        {
            get { return m_PasswordOptions; }
            set { SetField(ref m_PasswordOptions, value, "PasswordOptions"); }
        }
        /// <summary>
        /// Gets or sets the PasswordRestrictions value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public LocalizedText PasswordRestrictions
        {
            get { return m_PasswordRestrictions; }
            set { SetField(ref m_PasswordRestrictions, value, "PasswordRestrictions"); }
        }
        /// <summary>
        /// Gets or sets the Users value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public UserManagementDataType[] Users
        {
            get { return m_Users; }
            set { SetField(ref m_Users, value, "Users"); }
        }
        #endregion
        /// <exclude />
        /// <remarks />
        #region Method Members

        /// <exclude />
        /// <remarks />
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            return DispatchMethod;
        }

        /// <exclude />
        /// <remarks />
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // An externally assigned UserManagementMethods overrides the model's own
            // implementation.
            IUserManagementMethods services = this.UserManagementMethods;
            if (services == null)
            {
                services = this;
            }

            #region AddUser
            // Null Variants become null strings. The mask argument falls back to 0 when it cannot
            // be converted.
            if (methodHandle.MethodDeclarationId == MethodIds.UserManagementType_AddUser)
            {
                // invoke service to do additional transport/encoding specific validation.
                StatusCode result0 = services.AddUser(
                    context,
                    this,
                    (inputArguments[0].IsNull)?null:inputArguments[0].ToString(),
                    (inputArguments[1].IsNull)?null:inputArguments[1].ToString(),
                    inputArguments[2].GetValue<UserConfigurationMask>(0),
                    (inputArguments[3].IsNull)?null:inputArguments[3].ToString());

                return result0;
            }
            #endregion

            #region ChangePassword
            // Argument 0 is the old password and argument 1 is the new one. The user name comes
            // from the session, not from the arguments.
            if (methodHandle.MethodDeclarationId == MethodIds.UserManagementType_ChangePassword)
            {
                // invoke service to do additional transport/encoding specific validation.
                StatusCode result1 = services.ChangePassword(
                    context,
                    this,
                    (inputArguments[0].IsNull)?null:inputArguments[0].ToString(),
                    (inputArguments[1].IsNull)?null:inputArguments[1].ToString());

                return result1;
            }
            #endregion

            #region ModifyUser
            // Positions alternate between flags and values: 1/2 for the password, 3/4 for the
            // configuration and 5/6 for the description.
            if (methodHandle.MethodDeclarationId == MethodIds.UserManagementType_ModifyUser)
            {
                // invoke service to do additional transport/encoding specific validation.
                StatusCode result2 = services.ModifyUser(
                    context,
                    this,
                    (inputArguments[0].IsNull)?null:inputArguments[0].ToString(),
                    inputArguments[1].ToBoolean(),
                    (inputArguments[2].IsNull)?null:inputArguments[2].ToString(),
                    inputArguments[3].ToBoolean(),
                    inputArguments[4].GetValue<UserConfigurationMask>(0),
                    inputArguments[5].ToBoolean(),
                    (inputArguments[6].IsNull)?null:inputArguments[6].ToString());

                return result2;
            }
            #endregion

            #region RemoveUser
            if (methodHandle.MethodDeclarationId == MethodIds.UserManagementType_RemoveUser)
            {
                // invoke service to do additional transport/encoding specific validation.
                StatusCode result3 = services.RemoveUser(
                    context,
                    this,
                    (inputArguments[0].IsNull)?null:inputArguments[0].ToString());

                return result3;
            }
            #endregion

            // There is no base fallback, so any other method id fails with BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }
        #endregion

        public IUserManagementMethods UserManagementMethods { get; set; }
    }
}
