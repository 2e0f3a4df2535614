using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaSchema;

namespace NormeTra.UaServer
{
    #region IUser Interface
    /// <summary>
    /// A user the user manager knows.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// The user name.
        /// </summary>
        string Username { get; }

        /// <summary>
        /// A description of the user.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The user's configuration (UserConfigurationMask bits).
        /// </summary>
        uint UserConfigurationMask { get; }

        /// <summary>
        /// Returns true if the password is the user's password.
        /// </summary>
        bool VerifyUser(string password);
    }
    #endregion
}

namespace NormeTra.UaServer.UserManagement
{
    #region UserConfiguration Class
    /// <summary>
    /// The user file: the list of user profiles.
    /// </summary>
    [XmlRoot("UserConfiguration")]
    public class UserConfiguration
    {
        /// <summary>
        /// The users.
        /// </summary>
        [XmlArray("UserProfiles")]
        [XmlArrayItem("UserProfile")]
        public UserProfile[] UserProfiles { get; set; }

        /// <summary>
        /// The file the configuration is kept in.
        /// </summary>
        [XmlIgnore]
        public FileInfo File { get; set; }
    }
    #endregion

    #region UserProfile Class
    /// <summary>
    /// A user with the hash of the password, the configuration bits and a description.
    /// </summary>
    public class UserProfile : IUser
    {
        #region Constructors
        /// <summary>
        /// Creates an empty profile (for the XML serializer).
        /// </summary>
        public UserProfile()
        {
        }

        /// <summary>
        /// Creates a profile; the password is stored as its hash.
        /// </summary>
        public UserProfile(string username, string password, uint userConfigurationMask, string description, HashingAlgorithm algorithm, uint hashingLoops)
        {
            Username = username;
            Password = new Password(password, algorithm, hashingLoops, SaltLength);
            UserConfigurationMask = userConfigurationMask;
            Description = description;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The user name.
        /// </summary>
        [XmlAttribute("Username")]
        public string Username { get; set; }

        /// <summary>
        /// The stored password (a hash, or plain text in a file edited by hand).
        /// </summary>
        [XmlElement("Password")]
        public Password Password { get; set; }

        /// <summary>
        /// The user's configuration (UserConfigurationMask bits).
        /// </summary>
        [XmlAttribute("UserConfigurationMask")]
        public uint UserConfigurationMask { get; set; }

        /// <summary>
        /// A description of the user.
        /// </summary>
        [XmlElement("Description")]
        public string Description { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true if the password is the user's password.
        /// </summary>
        public bool VerifyUser(string password)
        {
            return Password != null && Password.Verify(password);
        }

        /// <summary>
        /// Returns true if the configuration bit is set for the user.
        /// </summary>
        public bool VerifyUserConfiguration(UserConfigurationMask flag)
        {
            return (UserConfigurationMask & (uint)flag) == (uint)flag && flag != 0;
        }

        /// <summary>
        /// Replaces the password after checking the old one (BadUserAccessDenied if it is wrong).
        /// </summary>
        public void ChangePassword(string oldPassword, string newPassword, HashingAlgorithm algorithm, uint hashingLoops)
        {
            if (!VerifyUser(oldPassword))
            {
                throw new StatusException(StatusCodes.BadUserAccessDenied, "The old password is not correct.");
            }

            Password = new Password(newPassword, algorithm, hashingLoops, SaltLength);
        }
        #endregion

        private const int SaltLength = 16;
    }
    #endregion

    #region Password Class
    /// <summary>
    /// A stored password: its PBKDF2 hash (with salt, algorithm and number of loops), or the plain
    /// text a user file was written with (hashed when the file is loaded).
    /// </summary>
    public class Password
    {
        #region Constructors
        /// <summary>
        /// Creates an empty password (for the XML serializer).
        /// </summary>
        public Password()
        {
        }

        /// <summary>
        /// Hashes a password with a new random salt.
        /// </summary>
        public Password(string password, HashingAlgorithm algorithm, uint loops, int saltLength)
        {
            if (password == null) throw new ArgumentNullException(nameof(password));

            byte[] salt = RandomNumberGenerator.GetBytes(Math.Max(saltLength, 8));

            Algorithm = algorithm.ToString();
            Loops = Math.Max(loops, 1u);
            Item = new HashContainer()
            {
                Salt = salt,
                Hash = ComputeHash(password, salt, algorithm, Loops)
            };
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The hash (HashContainer) or the plain text (string).
        /// </summary>
        [XmlElement("Hash", typeof(HashContainer))]
        [XmlElement("Plain", typeof(string))]
        public object Item { get; set; }

        /// <summary>
        /// The hashing algorithm (a HashingAlgorithm name); null for the configured one.
        /// </summary>
        [XmlAttribute("Algorithm")]
        public string Algorithm { get; set; }

        /// <summary>
        /// The number of hashing loops; 0 for the configured default.
        /// </summary>
        [XmlAttribute("Loops")]
        public uint Loops { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true if the password matches.
        /// </summary>
        public bool Verify(string password)
        {
            if (password == null)
            {
                return false;
            }

            HashContainer hash = Item as HashContainer;

            if (hash == null)
            {
                string plain = Item as string;
                return plain != null && CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(plain), Encoding.UTF8.GetBytes(password));
            }

            HashingAlgorithm algorithm;

            if (hash.Salt == null || hash.Hash == null || !Enum.TryParse(Algorithm, true, out algorithm))
            {
                return false;
            }

            return CryptographicOperations.FixedTimeEquals(hash.Hash, ComputeHash(password, hash.Salt, algorithm, Math.Max(Loops, 1u)));
        }
        #endregion

        #region Private Methods
        private static byte[] ComputeHash(string password, byte[] salt, HashingAlgorithm algorithm, uint loops)
        {
            HashAlgorithmName name = HashAlgorithmName.SHA512;
            int length = 64;

            switch (algorithm)
            {
                case HashingAlgorithm.SHA256: name = HashAlgorithmName.SHA256; length = 32; break;
                case HashingAlgorithm.SHA384: name = HashAlgorithmName.SHA384; length = 48; break;
            }

            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, (int)Math.Min(loops, (uint)Int32.MaxValue), name, length);
        }
        #endregion
    }
    #endregion

    #region HashContainer Class
    /// <summary>
    /// The salt and hash of a password.
    /// </summary>
    public class HashContainer
    {
        /// <summary>
        /// The random salt.
        /// </summary>
        [XmlElement("Salt", DataType = "base64Binary")]
        public byte[] Salt { get; set; }

        /// <summary>
        /// The hash of the password with the salt.
        /// </summary>
        [XmlElement("Value", DataType = "base64Binary")]
        public byte[] Hash { get; set; }
    }
    #endregion
}
