/*
 * Keeps an in-memory list of user profiles that is loaded once from a password file and written
 * back to that file after every successful add, delete, modify or password change. The constructor
 * validates the loaded entries against the server's user-management settings, hashes any
 * plain-text passwords and saves the file again if it had to convert any. Each mutating method
 * takes the shared lock, validates its input before touching state, then changes the list or
 * profile, saves, and raises UsersChanged. If a StatusException is thrown after a change has been
 * made, the method restores the prior list or profile fields before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer.UserManagement;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A class which implements the IUserManager interface using file based user token solution.
    /// </summary>
    public class FileBasedUserManager : IUserManager
    {
        #region Private Members

        /// <summary>
        /// Iteration count used when the server settings give zero hashing loops, and also for a
        /// file entry whose password carries zero loops.
        /// </summary>
        protected const uint DefaultHashingLoops = 5000;

        /// <summary>
        /// Guards m_users for all mutating methods and for the Users snapshot; every change, its
        /// save and its rollback happen inside one lock.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Not only mutated but also replaced: AddUser and DeleteUser assign a saved copy back here
        /// on rollback, so code must not keep a reference to this list across calls.
        /// </summary>
        private List<UserProfile> m_users;
        private readonly ServerManager m_server;
        private readonly FileInfo m_passwordFile;
        private readonly uint m_hashingLoops;
        private readonly HashingAlgorithm m_hashingAlgorithm;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes the object. FileBasedUserManagement settings are read from the server settings.
        /// </summary>
        public FileBasedUserManager(ServerManager server)
            :this(server, new List<UserProfile>())
        { }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        /// <param name="server">The ServerManager instance is required to read the settings and access the Authentication Model.</param>
        /// <param name="usersFromFile">Users read from the password file.</param>
        public FileBasedUserManager(ServerManager server, List<UserProfile> usersFromFile)
        {
            // Both checks run before any settings are read, so a missing server never reaches the
            // m_server.Settings dereferences below.
            if (server == null)
            { throw new ArgumentNullException("Server object missing."); }

            if (usersFromFile == null)
            { throw new ArgumentNullException("Initial list of users missing."); }

            m_server = server;
            // The file path, hashing loops and algorithm are read once here; later changes to the
            // settings do not affect this instance.
            m_passwordFile = new FileInfo(m_server.Settings.UserIdentitySettings.UserManagement.FilePath);
            // A configured value of 0 means "not set", e.g. HashingLoops 0 gives 5000 loops,
            // HashingLoops 10000 gives 10000.
            m_hashingLoops = m_server.Settings.UserIdentitySettings.UserManagement.HashingLoops != 0 ? m_server.Settings.UserIdentitySettings.UserManagement.HashingLoops : DefaultHashingLoops;
            m_hashingAlgorithm = m_server.Settings.UserIdentitySettings.UserManagement.HashingAlgorithm;

            // With no users from the file, the caller's list becomes the live list as-is and
            // nothing is validated or saved; the one-argument constructor always takes this path.
            if (usersFromFile.Count < 1)
            {
                m_users = usersFromFile;
                return;
            }
            // A StatusException from parsing keeps its own status code; any other failure, such as
            // a save error of another type, is wrapped as BadConfigurationError, so construction
            // fails with a StatusException either way.
            try
            {
                ParseUsersFromFile(usersFromFile);
            }
            catch (StatusException)
            { throw; }
            catch (Exception exception)
            { throw new StatusException(exception, StatusCodes.BadConfigurationError, "Load Users from File failed!"); }
        }
        #endregion

        #region IUserManager Methods
        /// <summary>
        /// Add a user with the specified password.
        /// </summary>
        /// <param name="username">The unique username for the user.</param>
        /// <param name="password">The password for the user.</param>
        /// <param name="userConfiguration">The user configuration options.</param>
        /// <param name="description">A description for the user.</param>
        /// <remarks>The username length is limited by the configured maximum user name length.
        /// The password is a plain-text password.
        /// The description is optional and its length is limited by the configured maximum description length.</remarks>
        public void AddUser(string username, string password, UserConfigurationMask userConfiguration, string description)
        {
            // Checking the trace flag first means the message string with the user name is only
            // built when program-flow tracing is on.
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> FileBasedUserManagement.AddUser: " + username);
            }
            lock (m_lock)
            {
                // Checks run in a fixed order and the first failing one decides the status code:
                // duplicate name, user count, name length, conflicting flags, password content,
                // password length, unsupported options, description length.
                if (FindUser(username) != null)
                {
                    throw new StatusException(StatusCodes.BadAlreadyExists);
                }
                // MaxUsers 0 means no limit; with MaxUsers 10 and 10 users already present the add
                // is rejected.
                if (m_server.Settings.UserIdentitySettings.UserManagement.MaxUsers != 0 &&
                    m_users.Count >= m_server.Settings.UserIdentitySettings.UserManagement.MaxUsers)
                {
                    throw new StatusException(StatusCodes.BadResourceUnavailable, "Add User failed. The configured maximum number of users has already been reached");
                }
                if (m_server.Settings.UserIdentitySettings.UserManagement.MaxUserNameLength != 0 &&
                    username.Length > m_server.Settings.UserIdentitySettings.UserManagement.MaxUserNameLength)
                {
                    throw new MethodCallArgumentException("UserName", "Add User failed. The user name exceeds the maximum configured user name length.");
                }
                // A user who may not change the password cannot also be forced to change it, so
                // this flag pair is rejected as a configuration error.
                if (userConfiguration.HasFlag(UserConfigurationMask.NoChangeByUser) && userConfiguration.HasFlag(UserConfigurationMask.MustChangePassword))
                {
                    throw new StatusException(StatusCodes.BadConfigurationError);
                }
                // Password rules come from the UserManagementModel here, while file loading checks
                // the PasswordOptions and length bounds from the settings.
                if (!VerifyPasswordOptions(password, m_server.UserManagementModel.PasswordOptions))
                {
                    throw new StatusException(StatusCodes.BadOutOfRange);
                }
                if (!VerifyPasswordLength(password, m_server.UserManagementModel.PasswordLength.Low, m_server.UserManagementModel.PasswordLength.High))
                {
                    throw new StatusException(StatusCodes.BadOutOfRange);
                }
                // The description is passed so that a non-empty description is rejected when the
                // server does not support descriptions.
                if (!VerifySupportOptions(userConfiguration, m_server.UserManagementModel.PasswordOptions, description))
                {
                    throw new StatusException(StatusCodes.BadNotSupported);
                }
                if (!string.IsNullOrEmpty(description) && m_server.Settings.UserIdentitySettings.UserManagement.MaxDescriptionLength != 0 &&
                    description.Length > m_server.Settings.UserIdentitySettings.UserManagement.MaxDescriptionLength)
                {
                    throw new MethodCallArgumentException("Description", "Add User failed. The description exceeds the maximum configured length.");
                }

                // Shallow copy of the list taken before the add; on failure it replaces m_users,
                // dropping the new profile.
                var oldUsers = new List<UserProfile>(m_users);
                #region try
                try
                {
                    // The UserProfile constructor receives the plain-text password together with
                    // the configured algorithm and loop count.
                    m_users.Add(new UserProfile(username, password, (uint)userConfiguration, description, m_hashingAlgorithm, m_hashingLoops));

                    // The save comes before the event, so UsersChanged listeners are only notified
                    // once the file write has returned.
                    UserManagementHandler.Save(m_users, m_passwordFile);
                    OnUsersChanged();

                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Info("FileBasedUserManagement user added.");
                    }
                }
                #endregion

                #region catch
                catch (StatusException)
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Error("Add user failed!");
                    }

                    // restore old state
                    m_users = oldUsers;

                    // The exception is rethrown after the rollback, so callers still see the
                    // original status code.
                    throw;
                }
                #endregion

                #region finally
                finally
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceServerModuleInfo>.ProgramFlow("<= FileBasedUserManagement.AddUser");
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Change the password for an existing user.
        /// </summary>
        /// <param name="username">The username of the existing user.</param>
        /// <param name="oldPassword">The old password for the user.</param>
        /// <param name="newPassword">The new password for the user.</param>
        /// <remarks>The old and new passwords are plain-text passwords.</remarks>
        public void ChangePassword(string username, string oldPassword, string newPassword)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> FileBasedUserManagement.ChangePassword");
            }

            lock (m_lock)
            {
                // The cast to UserProfile yields null both for an unknown name and for a
                // non-UserProfile IUser, and both give BadNotFound.
                var userProfile = FindUser(username) as UserProfile;
                if (userProfile == null)
                {
                    throw new StatusException(StatusCodes.BadNotFound);
                }
                // Users flagged NoChangeByUser are refused before any password checks, so their
                // stored password stays untouched.
                if (userProfile.VerifyUserConfiguration(UserConfigurationMask.NoChangeByUser))
                {
                    throw new StatusException(StatusCodes.BadNotSupported);
                }
                if (!VerifyPasswordOptions(newPassword, m_server.UserManagementModel.PasswordOptions))
                {
                    throw new StatusException(StatusCodes.BadOutOfRange);
                }
                if (!VerifyPasswordLength(newPassword, m_server.UserManagementModel.PasswordLength.Low, m_server.UserManagementModel.PasswordLength.High))
                {
                    throw new StatusException(StatusCodes.BadOutOfRange);
                }

                // Both values are captured so the catch block can undo the password change and the
                // flag clearing together.
                var oldPasswordState = userProfile.Password;
                var oldUserConfigurationMask = userProfile.UserConfigurationMask;
                #region try
                try
                {
                    // The old password is passed along with the new one; the profile's own
                    // ChangePassword decides how it is used.
                    userProfile.ChangePassword(oldPassword, newPassword, m_hashingAlgorithm, m_hashingLoops);
                    // A successful change satisfies the forced-change requirement; e.g. a mask
                    // with MustChangePassword set has just that bit cleared by the AND with its
                    // complement, other bits unchanged.
                    if (((UserConfigurationMask)userProfile.UserConfigurationMask).HasFlag(UserConfigurationMask.MustChangePassword))
                    {
                        userProfile.UserConfigurationMask = userProfile.UserConfigurationMask & ~(uint)UserConfigurationMask.MustChangePassword;
                    }

                    UserManagementHandler.Save(m_users, m_passwordFile);
                    // UsersChanged is raised only when the mask changed, i.e. when
                    // MustChangePassword was cleared; a plain password change saves the file
                    // without notifying.
                    if (userProfile.UserConfigurationMask != oldUserConfigurationMask)
                    {
                        OnUsersChanged();
                    }
                }
                #endregion

                #region catch
                catch (StatusException)
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Error("Change password by user failed!");
                    }
                    // restore old state
                    userProfile.Password = oldPasswordState;
                    userProfile.UserConfigurationMask = oldUserConfigurationMask;
                    throw;
                }
                #endregion

                #region finally
                finally
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceServerModuleInfo>.ProgramFlow("<= FileBasedUserManagement.ChangePassword");
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Deletes an existing user.
        /// </summary>
        /// <param name="username">The username of the existing user.</param>
        public void DeleteUser(string username)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> FileBasedUserManagement.DeleteUser: " + username);
            }

            lock (m_lock)
            {
                var userProfile = FindUser(username) as UserProfile;
                if (userProfile == null)
                {
                    throw new StatusException(StatusCodes.BadNotFound);
                }
                // A profile carrying NoDelete is refused before the list is copied or changed.
                if (userProfile.VerifyUserConfiguration(UserConfigurationMask.NoDelete))
                {
                    throw new StatusException(StatusCodes.BadNotSupported);
                }

                // Copy of the list before removal; assigned back to m_users if the removal or save
                // throws a StatusException.
                var oldUsers = new List<UserProfile>();
                oldUsers.AddRange(m_users);
                #region try
                try
                {
                    m_users.Remove(userProfile);

                    UserManagementHandler.Save(m_users, m_passwordFile);
                    OnUsersChanged();

                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Info("FileBasedUserManagement user deleted.");
                    }
                }
                #endregion

                #region catch
                catch (StatusException)
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Error("Delete user failed!");
                    }
                    //restore old state
                    m_users = oldUsers;

                    throw;
                }
                #endregion

                #region finally
                finally
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceServerModuleInfo>.ProgramFlow("<= FileBasedUserManagement.DeleteUser");
                    }
                }
                #endregion
            }

        }

        /// <summary>
        /// Change an existing user by setting a new password, UserConfigurationMask and/or description.
        /// </summary>
        /// <param name="username">The username of the existing user.</param>
        /// <param name="modifyPassword">Flag to indicate that a new password shall be set for the user.</param>
        /// <param name="password">The password to set for the user.</param>
        /// <param name="modifyUserConfiguration">Flag to indicate that the user's user configuration mask shall be set.</param>
        /// <param name="userConfiguration">The user configuration mask to set for the user.</param>
        /// <param name="modifyDescription">Flag to indicate that the description of the user shall be set.</param>
        /// <param name="description">The description to set for the user.</param>
        /// <remarks>The password is a plain-text password.
        /// The description length is limited by the configured maximum description length.</remarks>
        public void ModifyUser(string username, bool modifyPassword, string password, bool modifyUserConfiguration, UserConfigurationMask userConfiguration, bool modifyDescription, string description)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> FileBasedUserManagement.Modify: " + username);

            }

            lock (m_lock)
            {
                var userProfile = FindUser(username) as UserProfile;
                if (userProfile == null)
                {
                    throw new StatusException(StatusCodes.BadNotFound);
                }
                // All validation for the requested parts runs before any field is written, so a
                // rejected request leaves the profile unchanged without needing the rollback.
                if (modifyPassword)
                {
                    if (!VerifyPasswordOptions(password, m_server.UserManagementModel.PasswordOptions))
                    {
                        throw new StatusException(StatusCodes.BadOutOfRange);
                    }
                    if (!VerifyPasswordLength(password, m_server.UserManagementModel.PasswordLength.Low, m_server.UserManagementModel.PasswordLength.High))
                    {
                        throw new StatusException(StatusCodes.BadOutOfRange);
                    }
                }
                if (modifyUserConfiguration)
                {
                    // An empty description is passed so only the configuration flags are checked
                    // here; description support is checked separately under modifyDescription.
                    if (!VerifySupportOptions(userConfiguration, m_server.UserManagementModel.PasswordOptions, ""))
                    {
                        throw new StatusException(StatusCodes.BadNotSupported);
                    }
                    if (userConfiguration.HasFlag(UserConfigurationMask.NoChangeByUser) && userConfiguration.HasFlag(UserConfigurationMask.MustChangePassword))
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError);
                    }
                }
                if (modifyDescription)
                {
                    // Description support is required whenever modifyDescription is set, even when
                    // the new description is empty.
                    if (!m_server.UserManagementModel.PasswordOptions.HasFlag(PasswordOptionsMask.SupportDescriptionForUser))
                    {
                        throw new StatusException(StatusCodes.BadNotSupported);
                    }
                    if (m_server.Settings.UserIdentitySettings.UserManagement.MaxDescriptionLength != 0 && description.Length > m_server.Settings.UserIdentitySettings.UserManagement.MaxDescriptionLength)
                    {
                        throw new MethodCallArgumentException("Description", "Modify User failed. The description exceeds the maximum configured length.");
                    }
                }

                // Snapshot of the profile fields before the change; the catch block copies the
                // password, mask and description back from it.
                var oldUserProfile = new UserProfile
                {
                    Username = userProfile.Username,
                    Password = userProfile.Password,
                    UserConfigurationMask = userProfile.UserConfigurationMask,
                    Description = userProfile.Description
                };
                #region try
                try
                {
                    if (modifyPassword)
                    {
                        // The new password is hashed with the configured algorithm and loop count,
                        // replacing the stored password object.
                        userProfile.Password = new Password(password, m_hashingAlgorithm, m_hashingLoops, 16);
                    }
                    if (modifyUserConfiguration)
                    {
                        userProfile.UserConfigurationMask = (uint)userConfiguration;
                    }
                    if (modifyDescription)
                    {
                        userProfile.Description = description;
                    }

                    // Unlike ChangePassword, every successful modify raises UsersChanged after
                    // saving, whether or not the mask changed.
                    UserManagementHandler.Save(m_users, m_passwordFile);
                    OnUsersChanged();

                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Info("FileBasedUserManagement user modified.");
                    }
                }
                #endregion

                #region catch
                catch (StatusException)
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Error("Modify user failed.");
                    }
                    //restore old state
                    userProfile.Password = oldUserProfile.Password;
                    userProfile.UserConfigurationMask = oldUserProfile.UserConfigurationMask;
                    userProfile.Description = oldUserProfile.Description;

                    throw;
                }
                #endregion

                #region finally
                finally
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceServerModuleInfo>.ProgramFlow("<= FileBasedUserManagement.ModifyUser");
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Returns the object with the specified username.
        /// </summary>
        /// <param name="username">The username of the existing user.</param>
        public IUser FindUser(string username)
        {
            // Exact, case-sensitive string comparison returning the first match or null; it takes
            // no lock itself, and the mutating methods call it while holding m_lock.
            return m_users.FirstOrDefault(user => user.Username == username);
        }

        /// <summary>
        /// Returns a list of all users user objects.
        /// </summary>
        public IEnumerable<IUser> Users
        {
            // Returns a new list built under the lock, so callers can enumerate it while other
            // threads add or delete users; the items are the same profile objects as in m_users.
            get
            {
                lock (m_lock)
                {
                    var users = new List<IUser>();
                    foreach (var user in m_users)
                    {
                        users.Add(user);
                    }
                    return users;
                }
            }
        }

        /// <summary>
        /// Callback for indicating a change of Users configuration.
        /// </summary>
        public event EventHandler UsersChanged;

        /// <summary>
        /// Event is called, when a user was added, deleted or the configurationMask changed.
        /// </summary>
        protected void OnUsersChanged()
        {
            // Called by the mutating methods while they still hold m_lock, so handlers run
            // synchronously inside that lock.
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> FileBasedUserManagement.OnUsersChanged");
            }

            try
            {
                // With no subscribers the null-conditional call does nothing; an exception from a
                // handler propagates to the calling method after the finally traces.
                UsersChanged?.Invoke(this, EventArgs.Empty);
            }

            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= FileBasedUserManagement.OnUsersChanged");
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Parses the given user list from elements from the password file into the local list of user profiles
        /// and performs validations like available options in the server config
        /// </summary>
        /// <param name="usersFromFile">The users read from the password file.</param>
        /// <exception cref="StatusException">BadConfigurationError - A user violates the configured restrictions or uses a not supported hashing algorithm.</exception>
        private void ParseUsersFromFile(List<UserProfile> usersFromFile)
        {
            // The live list is rebuilt from scratch; if a check below throws, the constructor
            // fails, so a partly filled list is never used.
            m_users = new List<UserProfile>();
            var updated = false;
            foreach (var user in usersFromFile)
            {
                // Each entry is checked against the settings in turn and the first violation
                // aborts loading with BadConfigurationError naming that user.
                if (m_server.Settings.UserIdentitySettings.UserManagement.MaxUserNameLength != 0 &&
                    user.Username.Length > m_server.Settings.UserIdentitySettings.UserManagement.MaxUserNameLength)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, "Add User " + user.Username + " failed. The user name exceeds the maximum configured user name length.");
                }
                // The PasswordOptions from the settings are cast to the mask type and used to
                // verify that every flag set on the user is supported.
                if (!VerifySupportOptions((UserConfigurationMask)user.UserConfigurationMask, (PasswordOptionsMask)m_server.Settings.UserIdentitySettings.UserManagement.PasswordOptions, user.Description))
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, "Adding User " + user.Username + " failed due to not supported UserConfigurationMask");
                }
                if (m_server.Settings.UserIdentitySettings.UserManagement.MaxDescriptionLength != 0 &&
                    !string.IsNullOrEmpty(user.Description) &&
                    user.Description.Length > m_server.Settings.UserIdentitySettings.UserManagement.MaxDescriptionLength)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, "Adding User " + user.Username + " failed. The description exceeds the maximum configured length.");
                }

                // Entries already holding a hash are taken over unchanged; entries holding a
                // plain-text string are validated and rehashed; an entry holding neither is not
                // added to the list.
                if (user.Password.Item is HashContainer)
                {
                    m_users.Add(user);
                }
                else if (user.Password.Item is string)
                {
                    var pwd = user.Password.Item as string;
                    // Plain-text passwords must meet the configured character rules and length
                    // bounds before they are hashed.
                    if (!VerifyPasswordOptions(pwd, (PasswordOptionsMask)m_server.Settings.UserIdentitySettings.UserManagement.PasswordOptions))
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError, "Adding User " + user.Username + " failed due to Password guideline");
                    }
                    if (!VerifyPasswordLength(pwd, m_server.Settings.UserIdentitySettings.UserManagement.MinPasswordLength, m_server.Settings.UserIdentitySettings.UserManagement.MaxPasswordLength))
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError, "Adding User " + user.Username + " failed due to not supported Password length");
                    }

                    HashingAlgorithm algorithm;
                    try
                    {
                        // A missing algorithm name falls back to the configured default; a given
                        // name is parsed case-insensitively and any parse failure becomes
                        // BadConfigurationError.
                        algorithm = user.Password.Algorithm == null
                            ? m_server.Settings.UserIdentitySettings.UserManagement.HashingAlgorithm
                            : (HashingAlgorithm)Enum.Parse(typeof(HashingAlgorithm), user.Password.Algorithm, true);
                    }
                    catch (Exception)
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError, "Adding User " + user.Username + " failed due to not supported Hashing Algorithm");
                    }

                    // Loops of 0 in the file entry become DefaultHashingLoops, so a plain-text
                    // entry without loops is hashed 5000 times regardless of the configured
                    // HashingLoops.
                    m_users.Add(new UserProfile(user.Username, pwd, user.UserConfigurationMask, user.Description, algorithm, user.Password.Loops == 0 ? DefaultHashingLoops : user.Password.Loops));
                    // Marks that the file still holds plain text, so it is rewritten once after
                    // the loop instead of once per converted user.
                    updated = true;
                }
            }
            // save converted passwords
            if (updated) { UserManagementHandler.Save(m_users, m_passwordFile); }
        }

        /// <summary>
        /// Each user flag needs the matching server capability: MustChangePassword needs initial
        /// password change support, Disabled needs disable support, NoDelete needs delete
        /// protection support, NoChangeByUser needs no-change support, and a non-empty description
        /// needs description support; with the default empty description the last check is skipped.
        /// </summary>
        private bool VerifySupportOptions(UserConfigurationMask userConfiguration, PasswordOptionsMask passwordOptions, string description = "")
        {
            if (userConfiguration.HasFlag(UserConfigurationMask.MustChangePassword) &&
                !passwordOptions.HasFlag(PasswordOptionsMask.SupportInitialPasswordChange))
            {
                return false;
            }
            if (userConfiguration.HasFlag(UserConfigurationMask.Disabled) &&
                !passwordOptions.HasFlag(PasswordOptionsMask.SupportDisableUser))
            {
                return false;
            }
            if (userConfiguration.HasFlag(UserConfigurationMask.NoDelete) &&
                !passwordOptions.HasFlag(PasswordOptionsMask.SupportDisableDeleteForUser))
            {
                return false;
            }
            if (userConfiguration.HasFlag(UserConfigurationMask.NoChangeByUser) &&
                !passwordOptions.HasFlag(PasswordOptionsMask.SupportNoChangeForUser))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(description) &&
                !passwordOptions.HasFlag(PasswordOptionsMask.SupportDescriptionForUser))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each required character class is checked on its own; e.g. with upper case and digits
        /// required, "abc1" fails on upper case and "Abc1" passes.
        /// </summary>
        private bool VerifyPasswordOptions(string password, PasswordOptionsMask passwordOptions)
        {
            if (passwordOptions.HasFlag(PasswordOptionsMask.RequiresUpperCaseCharacters) && !ContainsUpperCase(password))
            {
                return false;
            }
            if (passwordOptions.HasFlag(PasswordOptionsMask.RequiresLowerCaseCharacters) && !ContainsLowerCase(password))
            {
                return false;
            }
            if (passwordOptions.HasFlag(PasswordOptionsMask.RequiresDigitCharacters) && !ContainsDigitCharacter(password))
            {
                return false;
            }
            if (passwordOptions.HasFlag(PasswordOptionsMask.RequiresSpecialCharacters) && !ContainsSpecialCharacter(password))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A maximum of 0 means no upper limit while the minimum always applies; with min 8 and max
        /// 0, "abc" fails because 3 is below 8, and with max 12 a 13-character password fails.
        /// </summary>
        private bool VerifyPasswordLength(string password, double minPasswordLength, double maxPasswordLength)
        {
            if (maxPasswordLength != 0 && password.Length > maxPasswordLength)
            {
                return false;
            }
            if (password.Length < minPasswordLength)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Uses char.IsUpper, which also counts non-ASCII upper-case letters; stops at the first
        /// match.
        /// </summary>
        private static bool ContainsUpperCase(string password)
        {
            var containsUpper = false;
            foreach (char c in password)
            {
                if (char.IsUpper(c))
                {
                    containsUpper = true;
                    break;
                }
            }
            return containsUpper;
        }
        /// <summary>
        /// Uses char.IsLower, which also counts non-ASCII lower-case letters; stops at the first
        /// match.
        /// </summary>
        private static bool ContainsLowerCase(string password)
        {
            var containsLower = false;
            foreach (char c in password)
            {
                if (char.IsLower(c))
                {
                    containsLower = true;
                    break;
                }
            }
            return containsLower;
        }
        /// <summary>
        /// Uses char.IsDigit, which also counts decimal digits from other scripts; stops at the
        /// first match.
        /// </summary>
        private static bool ContainsDigitCharacter(string password)
        {
            var containsDigit = false;
            foreach (char c in password)
            {
                if (char.IsDigit(c))
                {
                    containsDigit = true;
                    break;
                }
            }
            return containsDigit;
        }
        /// <summary>
        /// Any character that is neither a letter nor a digit counts as special, so a space or
        /// punctuation mark satisfies the rule.
        /// </summary>
        private static bool ContainsSpecialCharacter(string password)
        {
            var containsSpecial = false;
            foreach (char c in password)
            {
                if (!char.IsLetterOrDigit(c))
                {
                    containsSpecial = true;
                    break;
                }
            }
            return containsSpecial;
        }
        #endregion
    }
}
