/*
 * Maps a ModbusService entity to a view model and back through the ModbusService constructor. The
 * stored JSON namespace text becomes a list of strings, and each data source becomes a
 * ModbusDataSourceModel. The port is made non-nullable with a 48030 fallback, and the decrypted
 * password is carried in EncryptedPassword.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace ReviewerServices.Data.Models.ViewModels
{
    public class ModbusServiceModel
    {
        #region constructors
        /// <summary>
        /// A new model starts with an empty namespace list so it serializes as an empty list, not
        /// null.
        /// </summary>
        public ModbusServiceModel()
        {
            Namespaces = new List<string>();
        }
        /// <summary>
        /// Id is copied, but Uid is not set and stays null.
        /// </summary>
        public ModbusServiceModel(ModbusService service)
        {
            Id = service.Id;
            Name = service.Name;
            ServiceType = service.ServiceType;
            IsReviewer = service.IsReviewer;
            ReviewerVersion = service.ReviewerVersion;
            NetAddress = service.NetAddress;
            // Falls back to 48030, the same default the entity's NetPort getter uses.
            NetPort = service.NetPort == null ? 48030 : service.NetPort.Value;
            OpcUaUser = service.OpcUaUser;
            // The entity's Password getter decrypts, so this property receives the decrypted text.
            // Passing the model back through ModbusService's constructor encrypts it again via the
            // Password setter.
            EncryptedPassword = service.Password;
            BestSecureProfile = service.BestSecureProfile;
            LastTestResult = service.LastTestResult;

            // With no stored JSON, Namespaces stays null, unlike the parameterless constructor,
            // which gives an empty list.
            if (service.Namespaces != null)
            {
                Namespaces = JsonConvert.DeserializeObject<List<string>>(service.Namespaces);
            }

            // DataSources stays null when the entity's collection was not loaded or is null.
            if (service.DataSources != null)
            {
                DataSources = service.DataSources
                    .Select(x => new ModbusDataSourceModel(x))
                    .ToList();
            }

            IsRunning = service.IsRunning;
            IsAutomaticOne = service.IsAutomaticOne;
        }
        #endregion
        #region properties
        public int Id { get; set; }
        public string Name { get; set; }
        public List<ModbusDataSourceModel> DataSources { get; set; }
        public ModbusServiceType ServiceType { get; set; }
        public bool IsReviewer { get; set; }
        public bool IsAutomaticOne { get; set; }
        public string ReviewerVersion { get; set; }
        public string NetAddress { get; set; }
        public int NetPort { get; set; }
        public string OpcUaUser { get; set; }
        public string EncryptedPassword { get; set; }
        public bool BestSecureProfile { get; set; }
        public string LastTestResult { get; set; }
        public string Uid { get; set; }
        public List<string> Namespaces { get; set; }
        public bool IsRunning { get; set; }
        #endregion
    }
}
