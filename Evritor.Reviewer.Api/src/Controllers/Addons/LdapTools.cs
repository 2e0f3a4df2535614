/*
 * Turns LDAP search result entries into group and user models and supplies attribute readers that
 * do not throw. LdapUser reads password age, account flags, SID, lock state, names and group
 * memberships from one entry. The SecurityAddonConfig decides how lock state is found and supplies
 * the NetBIOS name. The LdapTools extensions return an empty string or an empty list when an
 * attribute is absent or malformed, and ExternalLoginErrors names login failure codes.
 */
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Reviewer.Api.Hosting.Authentication;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Security.Principal;

namespace Evritor.Reviewer.Api.Controllers.Addons
{
    public class LdapGroup
    {
        public LdapGroup(SearchResultEntry response)
        {
            // A null response leaves attributes null, so GetStringAttribute returns an empty
            // string and Name and Id both end up empty instead of throwing.
            var attributes = response?.Attributes;
            Name = attributes.GetStringAttribute("cn");
            Id = attributes.GetStringAttribute("cn");
        }
        public string Name { get; set; }

        public string Id { get; set; }
    }

    public class LdapUser
    {
        /// <summary>
        /// When the entry or its attributes are null, nothing is read and every property keeps its
        /// default, with Groups and Enabled both null. config may be null, and res is consulted
        /// only for lock state when the server version check below fails.
        /// </summary>
        public LdapUser(SearchResultEntry response, SecurityAddonConfig? config, AuthenticationResult res)
        {
            var attributes = response?.Attributes;

            if (attributes != null)
            {
                Groups = new List<string>();
                try
                {
                    // pwdLastSet holds a Windows file time, in 100-nanosecond ticks since 1601
                    // UTC. A missing or unparsable value throws, is caught, and leaves
                    // LastPasswordSet null.
                    var date = DateTime.FromFileTimeUtc(Convert.ToInt64(attributes["pwdLastSet"][0]));
                    LastPasswordSet = date;
                }
                catch
                {
                    // ignored
                }

                try
                {
                    // "userAccountControl" attribute is a flag used to indicate single user status about: Account disable, no password for account, password can never expires, smartcard must be use for this account
                    var userAccountControl = Convert.ToInt32(attributes["userAccountControl"][0]);
                    // Bit 2 is the disabled flag and bit 0x800000 is tested for PasswordExpired; if the
                    // attribute is missing, Enabled stays null.
                    var isDisabled = Convert.ToBoolean(userAccountControl & 2);
                    PasswordExpired = Convert.ToBoolean(userAccountControl & 0x800000);
                    Enabled = !(isDisabled);
                }
                catch
                {
                    // ignored
                }

                // This read sits outside any try, so the entry must carry objectSid as a byte
                // array or the constructor throws.
                var sid = new SecurityIdentifier((byte[])attributes["objectSid"][0],0);
                ObjectSid = sid.ToString();
                // When config is null, the lifted comparison is false, so lock state is taken from
                // res instead of from lockoutTime.
                if (config?.ActiveDirectoryConfig.ServerMajorVersion <= 6)
                {
                    // A missing lockoutTime reads as an empty string, so the account counts as
                    // locked only when the attribute holds a value other than "0".
                    IsAccountLockedOut = !(attributes.GetStringAttribute("lockoutTime") == "0") &&
                                         !(attributes.GetStringAttribute("lockoutTime") == string.Empty);
                }
                else
                {
                    // Lock state is true only when res carries an error of type UserLockedOut.
                    IsAccountLockedOut = res != null
                     && res.AuthenticationError != null
                     && res.AuthenticationError.Error == AuthenticationErrorType.UserLockedOut;
                }

                EmailAddress = attributes.GetStringAttribute("mail");
                FirstName = attributes.GetStringAttribute("givenName");
                Initials = attributes.GetStringAttribute("initials");
                LastName = attributes.GetStringAttribute("sn");
                UserName = attributes.GetStringAttribute("userPrincipalName");
                UserLogonName = attributes.GetStringAttribute("sAMAccountName");
                Groups = attributes.GetListOfStringAttribute("memberOf");
                PrimaryGroupId = attributes.GetStringAttribute("primarygroupid");

                string objectsidString = new SecurityIdentifier((byte[])attributes["objectSid"][0], 0).ToString();
                // Example: "S-1-5-21-10-20-30-1105" is cut to "S-1-5-21-10-20-30-", and with
                // PrimaryGroupId "513" it becomes "S-1-5-21-10-20-30-513". An empty PrimaryGroupId
                // leaves the string ending in "-".
                objectsidString = objectsidString.Remove(objectsidString.LastIndexOf("-", StringComparison.Ordinal) + 1);
                objectsidString += PrimaryGroupId;
                PrimaryGroupSid = objectsidString;
                /* sid of primaryGroup is composed by the domain sid of current Account + Primary Group ID
                So in sid string, we isolate the domain sid by removing what follows the last -
                 */
                NetbiosName = config?.ActiveDirectoryConfig.NetbiosName;
            }
        }

        public string PrimaryGroupId { get; set; }

        public string PrimaryGroupSid { get; set; }

        public string ObjectSid { get; set; }

        public bool IsAccountLockedOut { get; set; }

        public bool? Enabled { get; set; }

        public bool PasswordExpired { get; set; }

        public DateTime? AccountExpirationDate { get; set; }

        public DateTime? LastPasswordSet { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Initials { get; set; }

        public string UserName { get; set; }

        public string UserLogonName { get; set; }

        public string EmailAddress { get; set; }

        public List<string> Groups { get; set; }

        public string NetbiosName { get; set; }
    }

    public static class LdapTools
    {
        /// <summary>
        /// Returns the first value as text, or an empty string when the collection is null, the
        /// attribute is absent, or reading it throws. Any further values are ignored.
        /// </summary>
        public static string GetStringAttribute(this SearchResultAttributeCollection attributes, string attributeName)
        {
            try
            {
                
                if (attributes != null && (attributes[attributeName] != null))
                {
                    return attributes?[attributeName][0].ToString();
                }
            }
            catch
            {
            }

            return String.Empty;
        }

        /// <summary>
        /// Reads the first value as the raw bytes of a Guid. A missing attribute, a value that is
        /// not a byte array, or a length other than 16 bytes is caught and yields an empty string.
        /// </summary>
        public static string GetGuidAttribute(this SearchResultAttributeCollection attributes, string attributeName)
        {
            if (attributes != null)
            {
                try
                {
                    Guid objectGuid = new Guid((byte[])attributes[attributeName][0]);
                    return objectGuid.ToString();
                }
                catch
                {
                    /* ignores error since the attribute does not exist */
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns a list, never null. Because the catch sits outside the loop, values read before
        /// an exception are kept.
        /// </summary>
        public static List<string> GetListOfStringAttribute(this SearchResultAttributeCollection attributes, string attributeName)
        {
            var returnValue = new List<string>();

            try
            {

                if (attributes != null)
                {
                    if (attributes[attributeName] != null)
                    {
                        for (int i = 0; i < attributes[attributeName]?.Capacity; i++)
                        {
                            string v = attributes[attributeName][i].ToString();
                            // Keeps the text between the first three characters and the first
                            // comma: in "CN=Admins,OU=Groups" the comma is at 9, so Substring(3,
                            // 6) gives "Admins". A value with no comma makes the length negative,
                            // so the call throws and the loop ends.
                            string value = v.Substring(3, Math.Min(v.IndexOf(",", StringComparison.InvariantCultureIgnoreCase) - 3, v.Length - 3));
                            returnValue.Add(value);
                        }
                    }
                }
            }
            catch
            {
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Login failure codes are kept as strings, since several, such as "52e", contain hex letters.
    /// </summary>
    public static class ExternalLoginErrors
    {
        public const string UserNotFound = "525";
        public const string InvlidCredentials = "52e";
        public const string NotPermittedToLogonAtThisTime = "531";
        public const string PasswordExpired = "532";
        public const string AccountDisabled = "533";
        public const string AccountExpired = "701";
        public const string UserMustResetPassword = "773";
        public const string UserAccountLocked = "775";
    }
}
