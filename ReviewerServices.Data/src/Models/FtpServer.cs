/*
 * Stores one collection endpoint with a primary connection and a parallel R_ redundant connection,
 * mapped by ServicesDbContext under an FtpServerGroup. Two copying constructors feed it: one takes
 * another FtpServer and copies stored values verbatim, the other takes an InstrumentCardViewModel
 * and decides, per secret, whether to encrypt a newly typed value or keep the stored ciphertext.
 * Nullable connection settings get their defaults lazily inside their getters. Each secret is
 * persisted only in an encrypted column; the [NotMapped] plain-text property beside it encrypts on
 * set and decrypts on get through Utils, all with the same key derivation.
 */
using ReviewerServices.Data.Models.ViewModels;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;


namespace ReviewerServices.Data.Models
{
    using Utils = Evritor.Reviewer.Common.Utils;

    public class FtpServer
    {
        /// <summary>
        /// Used by EF Core when materializing rows, since the other constructors take objects it
        /// cannot bind to columns.
        /// </summary>
        public FtpServer()
        {

        }
        /// <summary>
        /// Field-by-field copy: a property added to the class is carried over only if it is also
        /// assigned here.
        /// </summary>
        public FtpServer(FtpServer ftpServer)
        {
            if (ftpServer == null)
                throw new ArgumentNullException("Missing argument");

            // The copy keeps the same Id, so EF Core cannot track it and the source in one context
            // at once; attaching both raises a key conflict.
            Id = ftpServer.Id;
            FtpServerGroupId = ftpServer.FtpServerGroupId;
            // Assigns the same group object, not a clone, so changes made through either copy
            // affect that one group.
            FtpServerGroup = ftpServer.FtpServerGroup;
            NetAddress = ftpServer.NetAddress;
            NetPort = ftpServer.NetPort;
            UseModbus = ftpServer.UseModbus;
            ModbusNetPort = ftpServer.ModbusNetPort;
            ModbusSlaveAddress = ftpServer.ModbusSlaveAddress;
            Timeout = ftpServer.Timeout;
            FtpUser = ftpServer.FtpUser;
            // Encrypted columns are copied as they are; nothing is decrypted or re-encrypted.
            FtpPassword = ftpServer.FtpPassword;
            TotalFailureCount = ftpServer.TotalFailureCount;
            ConsecutiveFailureCount = ftpServer.ConsecutiveFailureCount;
            Disabled = ftpServer.Disabled;
            Protocol = ftpServer.Protocol;
            ProtocolKey = ftpServer.ProtocolKey;
            ProtocolKeyFileName = ftpServer.ProtocolKeyFileName;
            PublicKey = ftpServer.PublicKey;
            PublicKeyFileName = ftpServer.PublicKeyFileName;
            EncryptedProtocolKeyPassPhrase = ftpServer.EncryptedProtocolKeyPassPhrase;
            IsInstrument = ftpServer.IsInstrument;
            RootDirectory = ftpServer.RootDirectory;
            WasOnline = ftpServer.WasOnline;
            SiteId = ftpServer.SiteId;
            R_Enable = ftpServer.R_Enable;
            R_Tested = ftpServer.R_Tested;
            R_EnableIndividualCards = ftpServer.R_EnableIndividualCards;
            R_IsOnline = ftpServer.R_IsOnline;
            R_IsPrimary = ftpServer.R_IsPrimary;
            R_EncryptedProtocolKeyPassPhrase = ftpServer.R_EncryptedProtocolKeyPassPhrase;
            R_FtpPassword = ftpServer.R_FtpPassword;
            R_FtpUser = ftpServer.R_FtpUser;
            R_NetAddress = ftpServer.R_NetAddress;
            R_NetPort = ftpServer.R_NetPort;
            R_PublicKey = ftpServer.R_PublicKey;
            R_PublicKeyFileName = ftpServer.R_PublicKeyFileName;
        }

        /// <summary>
        /// Builds an entity from the instrument card form. Id and FtpServerGroupId are not set and
        /// stay 0, so the caller assigns them; Login maps to FtpUser and ProtocolFileName to
        /// ProtocolKeyFileName.
        /// </summary>
        public FtpServer(InstrumentCardViewModel ftpServer)
        {
            if (ftpServer == null)
                throw new ArgumentNullException("Missing argument");

            NetAddress = ftpServer.NetAddress;
            NetPort = ftpServer.NetPort;
            UseModbus = ftpServer.UseModbus;
            ModbusNetPort = ftpServer.ModbusNetPort;
            ModbusSlaveAddress = ftpServer.ModbusSlaveAddress;
            Timeout = ftpServer.Timeout;
            UserId = ftpServer.UserId;
            Protocol = ftpServer.Protocol;
            ProtocolKey = ftpServer.ProtocolKey;
            ProtocolKeyFileName = ftpServer.ProtocolFileName;
            PublicKey = ftpServer.PublicKey;
            PublicKeyFileName = ftpServer.PublicKeyFileName;
            FtpUser = ftpServer.Login;
            IsInstrument = ftpServer.IsInstrument;
            RootDirectory = ftpServer.RootDirectory;
            WasOnline = ftpServer.WasOnline;
            SiteId = ftpServer.SiteId;

            // The plain value is encrypted anew unless the encrypted value is non-empty and equal
            // to it, which marks an untouched form field still holding the stored ciphertext.
            // Example: EncryptedPassword and Password both hold the stored ciphertext, so it goes
            // straight into FtpPassword; if the user typed a new password, the two differ and the
            // Password setter encrypts the new text.
            if (string.IsNullOrEmpty(ftpServer.EncryptedPassword))
            {
                Password = ftpServer.Password;
            }
            else if (ftpServer.EncryptedPassword != ftpServer.Password)
            {
                Password = ftpServer.Password;
            }
            else
            {
                FtpPassword = ftpServer.EncryptedPassword;
            }

            // Same rule for the key passphrase: an untouched field keeps its stored ciphertext, a
            // changed one is encrypted anew.
            if (string.IsNullOrEmpty(ftpServer.EncryptedProtocolKeyPassPhrase))
            {
                ProtocolKeyPassPhrase = ftpServer.ProtocolKeyPassPhrase;
            }
            else if (ftpServer.EncryptedProtocolKeyPassPhrase != ftpServer.ProtocolKeyPassPhrase)
            {
                ProtocolKeyPassPhrase = ftpServer.ProtocolKeyPassPhrase;
            }
            else
            {
                EncryptedProtocolKeyPassPhrase = ftpServer.EncryptedProtocolKeyPassPhrase;
            }

            // Redundant connection settings map one-to-one, except R_Login, which becomes
            // R_FtpUser below.
            R_Enable = ftpServer.R_Enable;
            R_Tested = ftpServer.R_Tested;
            R_EnableIndividualCards = ftpServer.R_EnableIndividualCards;
            R_IsOnline = ftpServer.R_IsOnline;
            R_IsPrimary = ftpServer.R_IsPrimary;
            R_NetAddress = ftpServer.R_NetAddress;
            R_MacAddress = ftpServer.R_MacAddress;
            R_NetPort = ftpServer.R_NetPort;
            R_PublicKey = ftpServer.R_PublicKey;
            R_PublicKeyFileName = ftpServer.R_PublicKeyFileName;

            R_FtpUser = ftpServer.R_Login;

            // The same keep-or-encrypt rule applies to the redundant password and passphrase.
            if (string.IsNullOrEmpty(ftpServer.R_EncryptedPassword))
            {
                R_Password = ftpServer.R_Password;
            }
            else if (ftpServer.R_EncryptedPassword != ftpServer.R_Password)
            {
                R_Password = ftpServer.R_Password;
            }
            else
            {
                R_FtpPassword = ftpServer.R_EncryptedPassword;
            }

            if (string.IsNullOrEmpty(ftpServer.R_EncryptedProtocolKeyPassPhrase))
            {
                R_ProtocolKeyPassPhrase = ftpServer.R_ProtocolKeyPassPhrase;
            }
            else if (ftpServer.R_EncryptedProtocolKeyPassPhrase != ftpServer.R_ProtocolKeyPassPhrase)
            {
                R_ProtocolKeyPassPhrase = ftpServer.R_ProtocolKeyPassPhrase;
            }
            else
            {
                R_EncryptedProtocolKeyPassPhrase = ftpServer.R_EncryptedProtocolKeyPassPhrase;
            }
        }

        #region Common
        public int Id { get; set; }
        public int FtpServerGroupId { get; set; }
        public FtpServerGroup FtpServerGroup { get; set; }
        private String _protocol;
        /// <summary>
        /// A null or empty protocol reads as "FTP", and the getter stores it, so _protocol holds
        /// "FTP" from the first read on; setting an empty string later reads back as "FTP" again.
        /// </summary>
        public String Protocol
        {
            get
            {
                if (String.IsNullOrEmpty(_protocol))
                {
                    _protocol = "FTP";
                }
                return _protocol;
            }
            set
            {
                _protocol = value;
            }
        }
        public string NetAddress { get; set; }
        private int? _netPort;
        /// <summary>
        /// Null reads as 21, the standard FTP control port, and the getter writes that back;
        /// setting null restores the default on the next read.
        /// </summary>
        public int? NetPort
        {
            get
            {
                if (_netPort == null)
                {
                    _netPort = 21;
                }
                return _netPort;
            }
            set
            {
                _netPort = value;
            }
        }
        public bool UseModbus { get; set; }
        private int? _modbusNetPort;
        /// <summary>
        /// Defaults to 502, the standard Modbus TCP port, in the same lazy way.
        /// </summary>
        public int? ModbusNetPort
        {
            get
            {
                if (_modbusNetPort == null)
                {
                    _modbusNetPort = 502;
                }
                return _modbusNetPort;
            }
            set
            {
                _modbusNetPort = value;
            }
        }
        private int? _modbusSlaveAddress;
        /// <summary>
        /// Defaults lazily to slave address 1.
        /// </summary>
        public int? ModbusSlaveAddress
        {
            get
            {
                if (_modbusSlaveAddress == null)
                {
                    _modbusSlaveAddress = 1;
                }
                return _modbusSlaveAddress;
            }
            set
            {
                _modbusSlaveAddress = value;
            }
        }
        private int? _timeout;
        /// <summary>
        /// Defaults lazily to 2000.
        /// </summary>
        public int? Timeout
        {
            get
            {
                if (_timeout == null)
                {
                    _timeout = 2000;
                }
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }
        // specifically for FTP
        public string UserId { get; set; }
        public string FtpUser { get; set; }
        /// <summary>
        /// Not a column: each read decrypts FtpPassword and each write replaces it with fresh
        /// ciphertext, using a key derived by Utils.EncryptDecrypt from a Utils.GetConst value;
        /// every secret property here uses the same derivation, so ciphertext can be moved between
        /// them.
        /// </summary>
        [NotMapped]
        public string Password
        {
            get => Utils.Decrypt(FtpPassword, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
            set => FtpPassword = Utils.Encrypt(value, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
        }
        /// <summary>
        /// The only stored form of the primary password.
        /// </summary>
        public string FtpPassword { get; set; }
        public string ProtocolKey { get; set; }
        /// <summary>
        /// Wraps EncryptedProtocolKeyPassPhrase exactly as Password wraps FtpPassword.
        /// </summary>
        [NotMapped]
        public string ProtocolKeyPassPhrase
        {
            get => Utils.Decrypt(EncryptedProtocolKeyPassPhrase, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
            set => EncryptedProtocolKeyPassPhrase = Utils.Encrypt(value, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
        }
        public string EncryptedProtocolKeyPassPhrase { get; set; }
        public string ProtocolKeyFileName { get; set; }
        public string PublicKey { get; set; }
        public string PublicKeyFileName { get; set; }
        #endregion

        #region Redundancy
        public bool R_Enable { get; set; }
        public bool R_Tested { get; set; }
        public bool R_IsOnline { get; set; }
        public bool R_IsPrimary { get; set; }
        public string R_NetAddress { get; set; }
        public string R_MacAddress { get; set; }
        private int? _r_netPort;
        /// <summary>
        /// Defaults lazily to 21, like NetPort.
        /// </summary>
        public int? R_NetPort
        {
            get
            {
                if (_r_netPort == null)
                {
                    _r_netPort = 21;
                }
                return _r_netPort;
            }
            set
            {
                _r_netPort = value;
            }
        }
        public string R_FtpUser { get; set; }
        /// <summary>
        /// Wraps R_FtpPassword the same way, with the same key.
        /// </summary>
        [NotMapped]
        public string R_Password
        {
            get => Utils.Decrypt(R_FtpPassword, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
            set => R_FtpPassword = Utils.Encrypt(value, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
        }
        public string R_FtpPassword { get; set; }
        /// <summary>
        /// Wraps R_EncryptedProtocolKeyPassPhrase the same way.
        /// </summary>
        [NotMapped]
        public string R_ProtocolKeyPassPhrase
        {
            get => Utils.Decrypt(R_EncryptedProtocolKeyPassPhrase, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
            set => R_EncryptedProtocolKeyPassPhrase = Utils.Encrypt(value, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
        }
        public string R_EncryptedProtocolKeyPassPhrase { get; set; }
        public string R_PublicKey { get; set; }
        public string R_PublicKeyFileName { get; set; }
        public bool R_EnableIndividualCards { get; set; }
        #endregion

        /// <summary>
        /// DefaultValue is descriptive metadata only; the starting 0 and false come from C#
        /// defaults, not from the attribute.
        /// </summary>
        [DefaultValue(0)]
        public int TotalFailureCount { get; set; }
        [DefaultValue(0)]
        public int ConsecutiveFailureCount { get; set; }
        [DefaultValue(false)]
        public bool Disabled { get; set; }
        [DefaultValue(false)]
        public bool IsInstrument { get; set; }
        [DefaultValue(false)]
        public bool IsOnline { get; set; }
        [DefaultValue(false)]
        public bool WasOnline { get; set; }
        public string RootDirectory { get; set; }
        public string SiteId { get; set; }
    }
}
