#region Using Directives

using System;
using System.Collections.Generic;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region IUserManager Interface

    /// <summary>
    /// The interface that all user managers must implement.
    /// </summary>
    public interface IUserManager
    {
        /// <summary>
        /// Adds a new user.
        /// </summary>
        /// <param name="username">The user name.</param>
        /// <param name="password">The passwors.</param>
        /// <param name="userConfiguration">The user configuration.</param>
        /// <param name="description">The description text.</param>
        /// <exception cref="System.Exception">Thrown when an error occured.</exception>
        void AddUser(string username, string password, UserConfigurationMask userConfiguration, string description);

        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="username">The name of the user to delete.</param>
        /// <exception cref="System.Exception">Thrown when an error occured.</exception>
        void DeleteUser(string username);

        /// <summary>
        /// Modifies an existing user.
        /// </summary>
        /// <param name="username">The user name.</param>
        /// <param name="modifyPassword"><c>true</c> if the password must be changed.</param>
        /// <param name="password">The new password.</param>
        /// <param name="modifyUserConfiguration">If <c>true</c> the user configuration is changed.</param>
        /// <param name="userConfiguration">The new user configuration.</param>
        /// <param name="modifyDescription">If <c>true</c> the description is changed.</param>
        /// <param name="description">The new description.</param>
        /// <exception cref="System.Exception">Thrown when an error occured.</exception>
        void ModifyUser(
            string username,
            bool modifyPassword,
            string password,
            bool modifyUserConfiguration,
            UserConfigurationMask userConfiguration,
            bool modifyDescription,
            string description);

        /// <summary>
        /// Changes a password.
        /// </summary>
        /// <param name="username">The user name.</param>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <exception cref="System.Exception">Thrown when an error occured.</exception>
        void ChangePassword(string username, string oldPassword, string newPassword);

        /// <summary>
        /// Finds a user in the user store.
        /// </summary>
        /// <param name="username">The user name.</param>
        IUser FindUser(string username);

        /// <summary>
        /// Returns a sequence that contains all of the users.
        /// </summary>
        IEnumerable<IUser> Users { get; }

        /// <summary>
        /// Called when the list of users has changed.
        /// </summary>
        event EventHandler UsersChanged;
    }
    #endregion
}
