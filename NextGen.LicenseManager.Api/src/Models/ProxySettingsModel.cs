/*
 * Holds proxy connection settings together with log settings.
 */
namespace NextGen.LicenseManager.Api.Models
{
    public class ProxySettingsModel
    {
        /// <summary>
        /// The four connection strings start empty rather than null, while EncryptedPassword,
        /// LogLevel and MaxLogSize stay null until set.
        /// </summary>
        public ProxySettingsModel()
        {
            ProxyIP = "";
            Port = "";
            Username = "";
            Password = "";
        }

        public string ProxyIP { get; set; }

        public string Port { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string EncryptedPassword { get; set; }

        public string LogLevel { get; set; }

        public string MaxLogSize { get; set; }
    }
}
