/*
 * Carries everything a view needs for one instrument card. It covers the connection and Modbus
 * settings, credentials and keys, a second R_ set of connection fields, online and collection
 * state, the file-pull schedule, and the instrument info cards and Modbus details shown beneath
 * it.
 */
using Evritor.Reviewer.Common.Signature;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ReviewerServices.Data.Models.ViewModels
{
    public class InstrumentCardViewModel
    {
        public int Id { get; set; }
        public int ServerId { get; set; }
        public bool ServerIsOnline { get; set; }
        /// <summary>
        /// Payload attributes attach a lowercase key name to Protocol, NetAddress, NetPort, the
        /// Modbus settings and Login; none of the password or key properties carry one.
        /// </summary>
        [Payload("protocol")]
        public string Protocol { get; set; }
        [Payload("netAddress")]
        public string NetAddress { get; set; }
        [Payload("netPort")]
        public int NetPort { get; set; }
        [Payload("useModbus")]
        public bool UseModbus { get; set; }
        [Payload("modbusNetPort")]
        public int ModbusNetPort { get; set; }
        [Payload("modbusSlaveAddress")]
        public int ModbusSlaveAddress { get; set; }
        public string UserId { get; set; }
        public string InstrumentName { get; set; }
        [Payload("login")]
        public string Login { get; set; }
        /// <summary>
        /// Plain and encrypted password and passphrase values sit side by side as independent
        /// properties; nothing here keeps one in step with the other.
        /// </summary>
        public string EncryptedPassword { get; set; }
        public string Password { get; set; }
        public string ProtocolKey { get; set; }
        public string ProtocolKeyPassPhrase { get; set; }
        public string EncryptedProtocolKeyPassPhrase { get; set; }
        public string PublicKey { get; set; }
        public string PublicKeyFileName { get; set; }
        /// <summary>
        /// Derived and read-only: true whenever PublicKey is non-null and non-empty, e.g. "" gives
        /// false. Set PublicKey rather than this.
        /// </summary>
        public bool UsePublicKey
        {
            get => !string.IsNullOrEmpty(PublicKey);
        }
        public string ProtocolFileName { get; set; }
        /// <summary>
        /// The R_ properties repeat the address, port, login, password, passphrase and public key
        /// fields. They add their own enable, tested, online, primary and MAC address values, plus
        /// a flag for individual cards.
        /// </summary>
        public bool R_Enable { get; set; }
        public bool R_Tested { get; set; }
        public bool R_IsOnline { get; set; }
        public bool R_IsPrimary { get; set; }
        public string R_NetAddress { get; set; }
        public string R_MacAddress { get; set; }
        public int R_NetPort { get; set; }
        public string R_ProtocolKeyPassPhrase { get; set; }
        public string R_EncryptedProtocolKeyPassPhrase { get; set; }
        public string R_PublicKey { get; set; }
        public string R_PublicKeyFileName { get; set; }
        public string R_Login { get; set; }
        public string R_EncryptedPassword { get; set; }
        public string R_Password { get; set; }
        public bool R_EnableIndividualCards { get; set; }
        public bool IsOnline { get; set; }
        public bool WasOnline { get; set; }
        public bool CollectIsRunning { get; set; }
        public bool StopCollect { get; set; }
        public string InstrumentType { get; set; }
        public DateTime? LastFileTransferTime { get; set; }
        public List<InstrumentInfoCardViewModel> InstrumentsInfo { get; set; }
        public string Uid { get; set; }
        public string QueryId { get; set; }
        public bool Manual { get; set; }
        /// <summary>
        /// The pull schedule is described both as a TimeSpan and as separate daily and interval
        /// fields; setting one does not update the others.
        /// </summary>
        public TimeSpan FtpPullInterval { get; set; }
        public bool Daily { get; set; }
        /// <summary>
        /// The Range bounds of 0–23 for DailyHour and 0–59 for DailyMin are enforced only when
        /// data-annotation validation runs, not on plain assignment.
        /// </summary>
        [Range(0, 23)]
        public int DailyHour { get; set; }
        [Range(0, 59)]
        public int DailyMin { get; set; }
        [Range(0, int.MaxValue)]
        public int IntervalDay { get; set; }
        /// <summary>
        /// Unlike IntervalDay, which must be non-negative under validation, the hour, minute and
        /// second parts carry no Range bound.
        /// </summary>
        public int IntervalHour { get; set; }
        public int IntervalMin { get; set; }
        public int IntervalSec { get; set; }
        public bool IsInstrument { get; set; }
        public string RootDirectory { get; set; }
        public bool OneCardPerServer { get; set; }
        public int Timeout { get; set; }
        public bool AnyGroupFound { get; set; }
        public ModbusInstrumentInfo ModbusInfo { get; set; }
        public string SiteId { get; set; }
    }
}
