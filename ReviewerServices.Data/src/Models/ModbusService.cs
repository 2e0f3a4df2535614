/*
 * Holds a Modbus service's settings in storable form and builds itself from a ModbusServiceModel,
 * the view model that maps the other way. The password is kept only as ciphertext in
 * EncryptedPassword. The unmapped Password property encrypts on set and decrypts on get, using the
 * Utils helpers and a key taken from Utils.GetConst. The namespace list is stored as a JSON
 * string, and NetPort falls back to 48030 when unset.
 */
using Evritor.Reviewer.Common;
using Newtonsoft.Json;
using Reviewer.Modbus.Templates;
using ReviewerServices.Data.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ReviewerServices.Data.Models
{
    using Utils = Evritor.Reviewer.Common.Utils;

    public class ModbusService
    {
        #region constructors
        public ModbusService()
        {
        }
        /// <summary>
        /// Copies the model's settings but not Id, DataSources or the created/updated fields, which
        /// keep their defaults. Assigning to Password runs its setter, so the text the model
        /// carries in EncryptedPassword is stored encrypted.
        /// </summary>
        public ModbusService(ModbusServiceModel model)
        {
            Name = model.Name;
            ServiceType = model.ServiceType;
            IsReviewer = model.IsReviewer;
            ReviewerVersion = model.ReviewerVersion;
            NetAddress = model.NetAddress;
            NetPort = model.NetPort;
            OpcUaUser = model.OpcUaUser;
            Password = model.EncryptedPassword; // to be encrypted
            BestSecureProfile = model.BestSecureProfile;
            LastTestResult = model.LastTestResult;
            // Newtonsoft turns the list into JSON text, e.g. ["a","b"], or into the text null when
            // the list is null; ModbusServiceModel parses it back.
            Namespaces = JsonConvert.SerializeObject(model.Namespaces);
            IsRunning = model.IsRunning;
            IsAutomaticOne = model.IsAutomaticOne;
        }
        #endregion
        #region properties
        public int Id { get; set; }
        public string Name { get; set; }
        public ModbusServiceType ServiceType { get; set; }
        public bool IsReviewer { get; set; }
        public bool IsAutomaticOne { get; set; }
        public string ReviewerVersion { get; set; }
        public string NetAddress { get; set; }
        private int? _netPort;
        /// <summary>
        /// Reading a null port stores 48030 in the backing field before returning it, so the getter
        /// never yields null; setting null only lasts until the next read.
        /// </summary>
        public int? NetPort
        {
            get 
            {
                if(!_netPort.HasValue)
                    _netPort = 48030;

                return _netPort;
            }
            set { _netPort = value; }
        }
        public string OpcUaUser { get; set; }
        /// <summary>
        /// NotMapped keeps this out of the database schema, so only EncryptedPassword is stored.
        /// Both accessors derive the key the same way, and they must stay matched for stored
        /// ciphertext to decrypt.
        /// </summary>
        [NotMapped]
        public string Password
        {
            get 
            {
                return Utils.Decrypt(EncryptedPassword, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
            }
            set
            {
                EncryptedPassword = Utils.Encrypt(value, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
            }
        }
        public string EncryptedPassword { get; set; }
        public virtual List<ModbusDataSource> DataSources { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime UpdatedDate { get; set; }
        public bool BestSecureProfile { get; set; }
        public string LastTestResult { get; set; }
        public string Namespaces { get; set; }
        public bool IsRunning { get; set; }
        #endregion
    }
}
