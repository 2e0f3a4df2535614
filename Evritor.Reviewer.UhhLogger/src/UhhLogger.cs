/*
 * A Serilog sink that writes each event as a checksummed binary message record into a per-group
 * file in one directory, and keeps the file state for each group in an encrypted side file. Emit
 * takes the text, category and group from the event and calls LogMessage. Under a process-wide
 * mutex, LogMessage loads or reuses the group's CurrFileCxt, lets OpenFile finish, reopen or
 * create the target file, writes one record and closes the file again. The Put helpers build each
 * record byte by byte in _bBuffer, escaping marker bytes and summing a checksum, and each PutCs
 * flushes the finished record and advances the context's byte count. A file name carries the local
 * date, the first adapter MAC and a 24-bit sequence number, so a new day or a failed write starts
 * a new file; closing a file saves the context as XML, encrypted with a key derived from a salt
 * held in a named CNG key on Windows.
 */
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Evritor.Reviewer.Common;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Evritor.Reviewer.UhhLogger
{
    public class UhhLogger : ILogEventSink, IDisposable
    {
        /// <summary>
        /// Folder for both the .uhh files and the per-group .dat context files; OpenFile recreates
        /// it before every write if it is missing.
        /// </summary>
        private readonly string _sDirectory = "";

        /// <summary>
        /// One lock for every instance, held through the constructor and each LogMessage call,
        /// because the context, the context cache and the cipher below are static and shared.
        /// </summary>
        private static Mutex _mutex = new Mutex();

        /// <summary>
        /// Context of the group looked up last; every Rec and Put method reads it, so
        /// GetCurrFileCxt must run before OpenFile and any record writing.
        /// </summary>
        private static CurrFileCxt _CurrFileCxt = null;
        /// <summary>
        /// Contexts cached by group name, so SeqNo, offsets and file name carry over between
        /// messages without rereading the .dat file; each group is loaded at most once per process.
        /// </summary>
        private static Dictionary<string, CurrFileCxt> _dicCurrFileCxt = new Dictionary<string, CurrFileCxt>();

        /// <summary>
        /// Cipher for the .dat files; each constructor replaces it with one freshly derived from
        /// the stored salt.
        /// </summary>
        private static RijndaelManaged _RijndaelManaged;

        private bool disposedValue;

        /// <summary>
        /// Raw first six bytes of the chosen adapter address, written into the history header
        /// record.
        /// </summary>
        private byte[] _bMacAddr;
        /// <summary>
        /// Uppercase hex of those six bytes, or twelve zeros when no adapter qualifies; used in
        /// both file names and the .dat name.
        /// </summary>
        private string _sMacAddr = "";
        private readonly string _sInstrumentName;
        private readonly string _sChannelName = "";
        private string _sGroupName = "";
        private string _sBatchName = "";
        /// <summary>
        /// UTC time of the message being written; CurrentTicks derives every record time from it,
        /// not from the clock.
        /// </summary>
        private DateTime _dtLogTime; 

        /// <summary>
        /// Open only between OpenFile and CloseFile inside one LogMessage call, or during
        /// OpenFile's end-of-file step.
        /// </summary>
        private FileStream _fsUhhFile;

        /// <summary>
        /// Bytes of the record being built; _iBufSize counts the used part and PutCs writes and
        /// empties it.
        /// </summary>
        byte[] _bBuffer;
        int _iBufSize;

        /// <summary>
        /// Added to the checksum at the start of every record and sample.
        /// </summary>
        const ulong CsSeed = 43;
        /// <summary>
        /// Running sum of the current record's bytes as written; only its low byte goes into the
        /// file.
        /// </summary>
        ulong _ulCs;

        /// <summary>
        /// 35 is 0x23; it goes into the start record and appears as "23" in file names, which is
        /// the "2300" that AddSequenceNumber matches.
        /// </summary>
        const byte UhhSeq = 35;
        const byte TicksPerSec = 10;
        /// <summary>
        /// Each time unit is 1,000,000 × 100 ns = 0.1 s, consistent with TicksPerSec of 10.
        /// </summary>
        const ulong HundredNanoSecsPerTick = 1000000;

        /// <summary>
        /// Epoch of all record times; CurrFileCxt.Init turns it into BaseTicks and the history
        /// header records it.
        /// </summary>
        const int BaseYear = 1970;


        public UhhLogger (string sDirectory)
        {
            // Encryption setup replaces the shared cipher, so it runs under the same lock as
            // writers that may be saving a context.
            _mutex.WaitOne();
            try
            {
                _sDirectory = sDirectory;

                _sInstrumentName = Environment.MachineName;
                GetMacAddress();

                _bBuffer = new byte[1024];

                InitEncryption();

                // When another instance already has an active group context, bumping its sequence
                // number makes the next name differ from the open file's name, so that file is
                // ended and a fresh one started.
                if (_CurrFileCxt != null)
                {
                    IncSeqNo();
                }
            }

            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns true only when the record reached the file; any failure is reported to the event
        /// log and gives false instead of throwing.
        /// </summary>
        public bool LogMessage
        (
            string sGroupName,
            string sMsg,
            uint   uiMsgCat,
            DateTime dtLogTime
        )
        {
            _mutex.WaitOne();
            try
            {
                _sGroupName = sGroupName;
                // ToUniversalTime treats an Unspecified time as local, so both kinds are shifted
                // by the machine's offset; a Utc time is kept as is.
                if (dtLogTime.Kind == DateTimeKind.Unspecified || dtLogTime.Kind == DateTimeKind.Local)
                {                
                    _dtLogTime = dtLogTime.ToUniversalTime();										
                }
                else
                {
                    _dtLogTime = dtLogTime;										
                }

                // Must come before OpenFile, which reads _CurrFileCxt for the file name and the
                // previous file's name.
                GetCurrFileCxt();

                if (OpenFile())
                {
                    RecMessage(sMsg, uiMsgCat);
                    CloseFile();

                    return true;
                }
            }
            catch (Exception Ex)
            {
                // Drops the half-built record, then bumps the sequence number so the next call
                // ends the current file and starts another; CloseFile then saves that state.
                _iBufSize = 0;
                IncSeqNo();
                CloseFile();

                WriteToWindowsEventLog(Ex.Message);
            }
            finally
            {
                _mutex.ReleaseMutex();
            }

            return false;
        }
        /// <summary>
        /// Returns true with _fsUhhFile open and positioned at its end, ready for one more record;
        /// false only after the whole 24-bit sequence range has been tried.
        /// </summary>
        private bool OpenFile()
        {            
            Directory.CreateDirectory(_sDirectory);

            String sNewName = CreateCurrFileName();

            // A known previous file whose name no longer matches, because the local date changed
            // or SeqNo was bumped, gets its closing records appended before a new file is chosen.
            if (!String.IsNullOrEmpty(_CurrFileCxt.Name) && String.Compare(sNewName, _CurrFileCxt.Name, true) != 0)
            {
                try
                {
                    _fsUhhFile =
                        new FileStream
                        (
                            Path.Combine(_sDirectory, _CurrFileCxt.Name),
                            FileMode.Open,
                            FileAccess.Write
                        );
                }
                catch
                {
                    // An old file that cannot be reopened is left without an end record and simply
                    // abandoned.
                    _fsUhhFile = null;
                }

                if (_fsUhhFile != null)
                {
                    _fsUhhFile.Seek(0, SeekOrigin.End);
                    if (!String.IsNullOrEmpty(_sChannelName))
                    {
                        RecInterval();
                        RecSample(false);
                    }
                    RecEnd();

                    // Clearing the name before CloseFile saves the context as "no current file",
                    // so the loop below takes the create branch for sNewName.
                    _CurrFileCxt.InitFileData("");
                    CloseFile();
                }
            }

            while (_fsUhhFile == null)
            {
                // Same name as the tracked file: append to it rather than recreating it, so its
                // headers and byte offsets stay valid.
                if (String.Compare(sNewName, _CurrFileCxt.Name, true) == 0)
                {
                    try
                    {
                        _fsUhhFile =
                            new FileStream
                            (
                                Path.Combine(_sDirectory, sNewName),
                                FileMode.Open,
                                FileAccess.Write
                            );
                        _fsUhhFile.Seek(0, SeekOrigin.End);
                    }
                    catch
                    {
                        _fsUhhFile = null;
                    }                        
                }
                else if (!File.Exists(Path.Combine(_sDirectory, sNewName)))
                {
                    // Creates only when no file of that name exists, so an existing file this
                    // context does not track is never truncated; CreateNewEmptyFile leaves
                    // _fsUhhFile open, which ends the loop.
                    CreateNewEmptyFile(sNewName);
                }

                // Reached when opening failed or the name belongs to a file not tracked here; the
                // context is reset and sequence numbers are tried until a free name turns up.
                if (_fsUhhFile == null)
                {
                    // try a new file

                    _CurrFileCxt.InitFileData("");
                    // Starting number, used to detect that IncSeqNo has come full circle through
                    // 1..0xFFFFFF.
                    ulong ulFirstSeqNo = _CurrFileCxt.SeqNo;

                    while (true)
                    {
                        IncSeqNo();
                        sNewName = CreateCurrFileName();

                        if (!File.Exists(Path.Combine(_sDirectory, sNewName)))
                        {
                            // this one looks like its free
                            break;
                        }

                        // we might have wrapped, try max of 0xFFFFFF tries

                        if (_CurrFileCxt.SeqNo == ulFirstSeqNo)
                        {
                            // Every name in the range exists, so no file can be made for this
                            // message.
                            WriteToWindowsEventLog("Failed to open UHH file");
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// FileMode.Create truncates, but OpenFile calls this only for names that do not exist yet.
        /// The headers must keep this order: RecStart sets StartTicks, which RecReferenceData
        /// copies, and RecReferenceData sets LastRefData, which RecEnd later uses.
        /// </summary>
        private void CreateNewEmptyFile(string sFileName)
        {
            _fsUhhFile =
                    new FileStream
                    (
                        Path.Combine(_sDirectory, sFileName),
                        FileMode.Create,
                        FileAccess.Write
                    );

            if (_fsUhhFile != null)
            {
                // Byte offsets restart at zero for the new file and Name now matches the name
                // OpenFile computed.
                _CurrFileCxt.InitFileData(sFileName);

                RecStart();
                RecHistoryHeader();
                RecSegmentHeader();
                if (!String.IsNullOrEmpty(_sChannelName))
                {
                    RecChannel1Header();
                }
                if (!String.IsNullOrEmpty(_sBatchName))
                {
                    RecBatchHeader();
                }
                RecReferenceData();
                if (!String.IsNullOrEmpty(_sChannelName))
                {
                    RecSample(false);
                }
            }
        }

        /// <summary>
        /// The context is saved only when a stream was actually open; failures are reported rather
        /// than thrown, so LogMessage's catch path can call it safely.
        /// </summary>
        private void CloseFile()
        {
            if (_fsUhhFile != null)
            {
                try
                {
                    _fsUhhFile.Close();
                    _fsUhhFile.Dispose();
                    _fsUhhFile = null;

                    SaveCurrFileCxt();
                }
                catch (Exception e)
                {
                    WriteToWindowsEventLog(e.Message);
                }
            }
        }
        
        /// <summary>
        /// Example: group "Audit", MAC "001A2B3C4D5E" and SeqNo 42 give
        /// "Audit~~YYYYMMDD_001A2B3C4D5E230000002A.uhh", with YYYYMMDD taken from the local clock,
        /// not from the message time.
        /// </summary>
        private string CreateCurrFileName()
        {
            DateTime now = System.DateTime.Now;
            return    _sGroupName
                    + "~~"
                    + String.Format ("{0,4:0000}{1,2:00}{2,2:00}", now.Year, now.Month, now.Day) + "_"
                    + String.Format ("{0,12:000000000000}", _sMacAddr)
                    + String.Format ("{0,2:X2}", UhhSeq)
                    + "00"
                    + String.Format ("{0,6:X6}", _CurrFileCxt.SeqNo) + ".uhh";
        }

        #region MacAddressUpdation

        /// <summary>
        /// Takes the first adapter whose address has at least six bytes; adapters with shorter or
        /// empty addresses are skipped.
        /// </summary>
        private void GetMacAddress()
        {
            _bMacAddr = new byte[6];
            _sMacAddr = "000000000000";

            NetworkInterface [] Adapters = NetworkInterface.GetAllNetworkInterfaces(); 
            if (Adapters != null && Adapters.Length > 0)
            { 
                foreach (NetworkInterface Adapter in Adapters)
                {
                    Byte [] MacAddr = Adapter.GetPhysicalAddress().GetAddressBytes();                    
                    if (MacAddr.Length >= 6)
                    {
                        _sMacAddr = "";
                        UpdateAddresses (MacAddr);                    
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Example: bytes 00 1A 2B 3C 4D 5E yield "001A2B3C4D5E"; only the first six bytes are
        /// used.
        /// </summary>
        private void UpdateAddresses(Byte[] bMacAddr)
        {
            for (int i = 0; i < 6; i++)
            {
                _bMacAddr[i] = bMacAddr[i];
                _sMacAddr += bMacAddr[i].ToString("X2");
            }
        }
        #endregion


        #region UtilityMethods
        /// <summary>
        /// FILETIME counts 100 ns units, so subtracting the 1970 base and dividing by 1,000,000
        /// gives tenths of a second: a time of 00:00:05 UTC on 1 January 1970 gives 50,000,000 /
        /// 1,000,000 = 50.
        /// </summary>
        private ulong CurrentTicks()
        {            
            return ((ulong)(_dtLogTime.ToFileTime()) - _CurrFileCxt.BaseTicks ) / HundredNanoSecsPerTick;
        }

        /// <summary>
        /// Sequence numbers stay within 24 bits and skip zero: after 0xFFFFFF comes 1.
        /// </summary>
        private void IncSeqNo()
        {            
            _CurrFileCxt.SeqNo++;
            if (_CurrFileCxt.SeqNo > 0xFFFFFF)
            {
                _CurrFileCxt.SeqNo = 1;
            }
        }

        #endregion

        #region BuffUtilityMethods
        /// <summary>
        /// Grows in 1024-byte steps, so a record of any length fits; a full 1024-byte buffer
        /// becomes 2048 bytes.
        /// </summary>
        private void AddByteToBuff(byte b)
        {
            if (_iBufSize >= _bBuffer.Length)
            {
                byte[] bNew = new byte[_bBuffer.Length + 1024];
                _bBuffer.CopyTo(bNew, 0);
                _bBuffer = bNew;
            }

            _bBuffer[_iBufSize++] = b;
        }

        private void PutUint8(byte b)
        {
            // 0xFE and 0xFF mark record and sample starts in the stream, so data bytes equal to
            // them are escaped: 0xFE is written as FE FC and 0xFF as FE FD. The checksum adds the
            // two bytes as written, as the reader sums them.
            if (b < 0xFE)
            {
                AddByteToBuff(b);
                _ulCs += b;
            }
            else if (b == 0xFE)
            {
                AddByteToBuff (0xFE);
                AddByteToBuff (0xFC);

                _ulCs += 0xFE + 0xFC;
            }
            else
            {
                AddByteToBuff (0xFE);
                AddByteToBuff (0xFD);

                _ulCs += 0xFE + 0xFD;
            }
        }

        /// <summary>
        /// The 0xFF marker goes out unescaped and restarts the checksum for the sample.
        /// </summary>
        private void PutSampleId()
        {
            AddByteToBuff (0xFF);
            _ulCs = 0xFF + CsSeed;
        }

        /// <summary>
        /// The 0xFE marker and record type go out unescaped, and the checksum restarts from them
        /// plus the seed, so each record carries its own sum.
        /// </summary>
        private void PutRecordId(byte b)
        {
            AddByteToBuff(0xFE);
            AddByteToBuff(b);

            _ulCs = 0xFE + (ulong)b + CsSeed;
        }

        /// <summary>
        /// Big-endian order, each byte escaped separately; negative values go out in two's
        /// complement.
        /// </summary>
        private void PutSint32(int i)
        {
            PutUint8((byte)(i >> 24));
            PutUint8((byte)(i >> 16));
            PutUint8((byte)(i >> 8));
            PutUint8((byte)i);
        }
        
        private void PutUint16(UInt16 us)
        {
            PutUint8((byte)(us >> 8));
            PutUint8((byte)us);        
        }

        /// <summary>
        /// Writes the IEEE 754 bit pattern high byte first.
        /// </summary>
        private void PutFloat32(Single f)
        {
            UInt32 ui = BitConverter.ToUInt32 (BitConverter.GetBytes (f), 0);
            PutUint8 ((byte)(ui >> 24));
            PutUint8 ((byte)(ui >> 16));
            PutUint8 ((byte)(ui >> 8));
            PutUint8 ((byte)(ui & 0xFF));
        }
                
        /// <summary>
        /// BitConverter gives bytes in machine order, so reversing them yields big-endian output on
        /// little-endian machines.
        /// </summary>
        private void PutFloat64(double d)
        {
            byte[] b = BitConverter.GetBytes(d);
            for (int i = 7; i >= 0; i--)
            {
                PutUint8(b[i]);
            }
        }

        /// <summary>
        /// Variable-length form, seven bits per byte, low group first, with 0x80 set on every byte
        /// but the last: 300 becomes 0xAC 0x02, and values below 128 take one byte.
        /// </summary>
        private void PutUintF(ulong ul)
        {
            while (true)
            {
                byte b = (byte)(ul & 0x7F);
                ul >>= 7;
                if (ul == 0)
                {
                    PutUint8(b);
                    break;
                }
                PutUint8((byte)(b | 0x80));
            }
        }        

        private void PutTicks(ulong ulTicks)
        {
            PutUintF(ulTicks);
        }        

        /// <summary>
        /// Each char is written as two bytes from BitConverter, reversed, so 'A' becomes 00 41 on
        /// little-endian machines. A char with a 0xFE or 0xFF byte becomes 00 3F ('?') instead of
        /// being escaped, so every char takes exactly two bytes; two zero bytes end the string.
        /// </summary>
        private void PutString(string s)
        {            
            foreach (char c in s)
            {
                byte[] b = BitConverter.GetBytes(c);

                bool PutByte = true;
                for (int i = 0; i < b.Length; i++)
                {
                    if (b[i] == 0xFE || b[i] == 0xFF)
                    {
                        PutByte = false;
                    }
                }

                if (PutByte)
                {
                    for (int i = b.Length-1; i >= 0; --i)
                    {
                        AddByteToBuff(b[i]);
                        _ulCs += b[i];
                    }
                }
                else
                {
                    AddByteToBuff(0);
                    byte bQM = System.Convert.ToByte('?');
                    AddByteToBuff(bQM);
                    _ulCs += bQM;
                }
            }
            AddByteToBuff(0);
            AddByteToBuff(0);
        }

        /// <summary>
        /// The checksum byte is escaped like data. The record then goes to the file in one write,
        /// and Bytes grows by the escaped length, so Bytes is always the file offset where the next
        /// record will start.
        /// </summary>
        private void PutCs()
        {
            PutUint8 ((byte)_ulCs);

            try
            {
                _fsUhhFile.Write (_bBuffer, 0, _iBufSize);

                _CurrFileCxt.Bytes += System.Convert.ToUInt64(_iBufSize);
                _iBufSize = 0;
            }
            catch (Exception)
            {
                throw;
            }                                
        }
        #endregion

        #region UhhRecordWriteMethods
        /// <summary>
        /// First record of every file: a signature, the file's start time (kept in StartTicks, from
        /// which message times are measured), and the 24-bit sequence number.
        /// </summary>
        private void RecStart()
        {
            PutRecordId(0x00);
            
            PutUint8 ((byte)'U');
            PutUint8 ((byte)'H');
            PutUint8 ((byte)'H');
            PutUint8(0);
            PutUint8(UhhSeq);

            _CurrFileCxt.StartTicks = CurrentTicks();
            PutTicks(_CurrFileCxt.StartTicks);
            PutTicks(0);

            PutSint32(0);
            // Three bytes, high first, hold the whole 24-bit range that IncSeqNo allows.
            PutUint8 ((byte)(_CurrFileCxt.SeqNo >> 16));
            PutUint8 ((byte)(_CurrFileCxt.SeqNo >> 8));
            PutUint8 ((byte)(_CurrFileCxt.SeqNo));
            PutUint8(0);

            PutCs();
        }

        /// <summary>
        /// Closing record. Bytes is still this record's own offset, so the first value is the
        /// distance back to the reference-data record and the last is the distance back to the
        /// latest message, or 0 if the file has none.
        /// </summary>
        private void RecEnd()
        {
            PutRecordId(0x01);
            PutUintF(_CurrFileCxt.Bytes - _CurrFileCxt.LastRefData);
            PutTicks(CurrentTicks());
            PutTicks(0);
            PutUintF(_CurrFileCxt.LastMsg == 0 ? 0 : _CurrFileCxt.Bytes - _CurrFileCxt.LastMsg);
            PutUint8(0);

            PutCs();
        }

        /// <summary>
        /// Records the adapter address, the epoch year as a 16-bit value (1970 is written 07 B2)
        /// and the time resolution.
        /// </summary>
        private void RecHistoryHeader()
        {
            PutRecordId(0x02);
            PutString("2.3");
            PutUintF(1);
            for (int i = 0; i < 6; i++)
            {
                PutUint8(_bMacAddr[i]);
            }
            PutUint8 (0);
            PutUint16 (BaseYear);
            PutUint8 (TicksPerSec);

            PutCs();
        }

        /// <summary>
        /// Encodes a floating transition as "month-1,week,day+1,milliseconds", with week 5 written
        /// as -1. Example: second Sunday of March at 02:00 gives "2,2,1,7200000". Fixed-date rules
        /// give an empty string.
        /// </summary>
        private string GetDstRule(TimeZoneInfo.TransitionTime tt)
        {
            string sRule = "";
            if (!tt.IsFixedDateRule)
            {
                sRule = String.Format("{0},{1},{2},{3}",
                    tt.Month - 1,
                    tt.Week == 5 ? -1 : tt.Week,
                    (int)tt.DayOfWeek + 1,
                    tt.TimeOfDay.Hour * 60000 * 60 + tt.TimeOfDay.Minute * 60000 + tt.TimeOfDay.Second * 1000 + tt.TimeOfDay.Millisecond);
            }

            return sRule;
        }

        /// <summary>
        /// Describes the writer: machine name, group, batch, channel count, the current interval
        /// (written twice), the installed UI language (written twice), and the local time zone's
        /// standard name, base UTC offset in milliseconds and first daylight rule.
        /// </summary>
        private void RecSegmentHeader()
        {
            try
            {
                PutRecordId(0x03);
                PutString("1.6");
                PutUint8(0);

                PutString(_sInstrumentName);
                PutString(_sGroupName);
                PutString(_sBatchName);

                if (String.IsNullOrEmpty(_sChannelName))
                {
                    PutUint16(0);
                }
                else
                {
                    PutUint16(1);
                    PutUint8(0);
                }

                PutUintF(_CurrFileCxt.Interval);
                PutUintF(_CurrFileCxt.Interval);
                PutUint8(0);
            
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InstalledUICulture;
                PutString(ci.TwoLetterISOLanguageName);

                ci = System.Globalization.CultureInfo.InstalledUICulture;
                PutString(ci.TwoLetterISOLanguageName);

                TimeZoneInfo tzi = TimeZoneInfo.Local;
                PutString(tzi.StandardName);
                PutSint32 (Convert.ToInt32(tzi.BaseUtcOffset.TotalMilliseconds));
                System.TimeZoneInfo.AdjustmentRule[] ruleArr = tzi.GetAdjustmentRules();

                // Daylight rules are written only when the first adjustment rule uses floating
                // dates for both its start and its end; otherwise two empty strings and a 0 flag
                // are written.
                if (tzi.SupportsDaylightSavingTime && ruleArr.Length > 0 && ruleArr[0].DaylightTransitionStart.IsFixedDateRule == false && ruleArr[0].DaylightTransitionEnd.IsFixedDateRule == false)
                {
                    PutString(GetDstRule(ruleArr[0].DaylightTransitionStart));
                    PutString(GetDstRule(ruleArr[0].DaylightTransitionEnd));
                    PutUint8(1);
                }
                else
                {
                    PutString("");
                    PutString("");
                    PutUint8(0);
               }

                PutCs();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fixed description of a single channel, named by _sChannelName and built from constant
        /// values; written only when that name is not empty.
        /// </summary>
        private void RecChannel1Header()
        {
            PutRecordId(0x04);
            PutUint16(0);

            PutUint8(1);
            PutUint8(1);
            PutFloat64(0);
            PutFloat64(1);
            PutFloat32(0);
            PutFloat32(1);

            PutUint8(1);
            PutUint8(5);
            PutUint8(2);
            PutFloat64(0);
            PutFloat64(1);
            PutFloat32(0);
            PutFloat32(1);

            PutUint8(1);
            PutUint8(5);
            PutUint8(4);
            PutFloat64(0);
            PutUint8(1);
            PutUint8(0);

            PutString(_sChannelName);
            PutString("");
            PutString("True");
            PutString("False");
            PutUint8(0);

            PutCs();
        }

        /// <summary>
        /// Anchor record for the data that follows; its offset is kept in LastRefData for RecEnd.
        /// </summary>
        private void RecReferenceData()
        {            
            PutRecordId(0x12);

            // Saved before writing, while Bytes still equals this record's starting offset.
            _CurrFileCxt.LastRefData = _CurrFileCxt.Bytes;
            PutUintF(_CurrFileCxt.Bytes);
            PutUintF(0);
            PutUintF(_CurrFileCxt.Interval);

            // Interval tracking restarts from the file's start time, so the first RecInterval
            // measures from there.
            _CurrFileCxt.LastDataTicks = _CurrFileCxt.StartTicks;
            PutUintF(_CurrFileCxt.Interval);

            if (!String.IsNullOrEmpty(_sChannelName))
            {
                PutFloat32(1);
                PutUint8(0);
                PutUint8(0);
            }

            PutCs();
        }

        /// <summary>
        /// Records a message in the log, along with a timestamp and message category.
        /// </summary>
        /// <param name="sMsg">The string Msg Data</param>
        /// <param name="uiMsgCat">An unsigned integer flag containing the category to report the message under.</param>
        private void RecMessage(string sMsg, uint uiMsgCat)
        {
            PutRecordId(0x18);
            PutTicks(CurrentTicks() - _CurrFileCxt.StartTicks);
            // Payload length in bytes: two for the 0x04 type, then two per char plus a two-byte
            // terminator, as PutString writes them; a 5-char message gives 2 + 2 × 6 = 14.
            PutUintF((ulong)(2 + 2 * (1 + sMsg.Length)));

            PutUint16(0x04);
            PutString(sMsg);
            // Back-link to the previous message record: one that started at offset 100, with this
            // one at offset 160, gives 60. The first message in a file writes 0.
            PutUintF(_CurrFileCxt.LastMsg == 0 ? 0 : _CurrFileCxt.Bytes - _CurrFileCxt.LastMsg);
            PutUintF(uiMsgCat);

            // Bytes does not advance until PutCs, so this stores the offset where this message
            // record begins.
            _CurrFileCxt.LastMsg = _CurrFileCxt.Bytes;

            PutCs();
        }

        /// <summary>
        /// Writes one value of 0 or 1 as a sample with type 0x04; it is written only when a channel
        /// is configured.
        /// </summary>
        private void RecSample(bool boolData)
        {
            PutSampleId();            
            PutUint8(0x04);

            if (boolData)
            {
                PutFloat32(Convert.ToSingle(1));
            }
            else
            {
                PutFloat32(Convert.ToSingle(0));
            }

            PutCs();
        }

        /// <summary>
        /// Writes nothing when the elapsed time equals the current interval. Otherwise it writes
        /// 0x10 with the increase or 0x11 with the decrease and adopts the new interval: with an
        /// interval of 6000 and 6500 elapsed, 0x10 carries 500 and the interval becomes 6500.
        /// </summary>
        private void RecInterval()
        {
            ulong ulCurrTicks = CurrentTicks();
            ulong ulTicks = ulCurrTicks - _CurrFileCxt.LastDataTicks;
            _CurrFileCxt.LastDataTicks = ulCurrTicks;

            if (ulTicks == _CurrFileCxt.Interval)
            {
                return;
            }
            else if (ulTicks > _CurrFileCxt.Interval)
            {
                PutRecordId (0x10);
                PutTicks (ulTicks - _CurrFileCxt.Interval);
            }
            else
            {
                PutRecordId (0x11);
                PutTicks (_CurrFileCxt.Interval - ulTicks);
            }

            _CurrFileCxt.Interval = ulTicks;

            PutCs();
        }
        #endregion
        /// <summary>
        /// Batch header named by _sBatchName; CreateNewEmptyFile writes it only when that name is
        /// not empty.
        /// </summary>
        private void RecBatchHeader()
        {
            PutRecordId(0x1C);

            PutUint8(0);
            PutUintF(0);
            PutSint32(0);
            PutString("");

            PutUintF(1);
            PutString("");
            PutString(_sBatchName);
            PutCs();
        }

        /// <summary>
        /// Load order: the cache, then the .dat file, then a fresh context seeded from the highest
        /// sequence number found in existing file names. Any of these is then bumped once, so a run
        /// whose saved SeqNo is 7 starts at 8 and does not reopen the last file.
        /// </summary>
        private void GetCurrFileCxt()
        {   
            if (_dicCurrFileCxt.ContainsKey(_sGroupName))
            {
                _CurrFileCxt = _dicCurrFileCxt[_sGroupName];
                return;
            }            

            try
            {
                _CurrFileCxt = DecryptAndDeserialize(Path.Combine(_sDirectory, GetCurrFileCxtName()));
            }
            catch (Exception)
            {
                // Any read failure, such as a missing file, a wrong key or bad XML, is treated as
                // having no saved state.
                _CurrFileCxt = new CurrFileCxt();
                AddSequenceNumber();
            }
            
            IncSeqNo();
            _dicCurrFileCxt.Add(_sGroupName, _CurrFileCxt);
        }

        private void AddSequenceNumber()
        {
            if (Directory.Exists(_sDirectory))
            {             
                // Matches this group's and this adapter's files regardless of date and case,
                // including hidden and system files, since AttributesToSkip is 0.
                String[] sFileArr = Directory.GetFiles (_sDirectory, _sGroupName + "~~????????_" + _sMacAddr + "2300??????.UHH", new EnumerationOptions { MatchType = MatchType.Win32, MatchCasing = MatchCasing.CaseInsensitive, AttributesToSkip = 0 });
                foreach (var s in sFileArr)
                {                    
                    String sBaseName = s.Remove(s.Length - 4);
                    // Drops the four-character extension and reads the last six characters as hex:
                    // a name ending in 00002A.uhh gives 42.
                    ulong ulSN = System.Convert.ToUInt64(sBaseName.Substring(sBaseName.Length - 6), 16);
                    if (ulSN > _CurrFileCxt.SeqNo)
                    {                        
                        _CurrFileCxt.SeqNo  = ulSN;
                    }
                }                
            }
        }

        /// <summary>
        /// Failures are reported rather than thrown, since this runs inside CloseFile.
        /// </summary>
        private void SaveCurrFileCxt()
        {
            try
            {                
                EncryptAndSerialize(Path.Combine(_sDirectory, GetCurrFileCxtName()), _CurrFileCxt);
            }
            catch (Exception e)
            {
                WriteToWindowsEventLog(e.Message);
            }
        }

        /// <summary>
        /// One context file per group and adapter, e.g. "Audit_001A2B3C4D5E.dat".
        /// </summary>
        private string GetCurrFileCxtName()
        {
            return _sGroupName + String.Format ("_{0,12:000000000000}", _sMacAddr) + ".dat";
        }


        #region EncryptionHelpers
        private byte[] GetSalt()
        {
            // Named CNG keys exist on Windows only. Elsewhere there is no key store, so the salt is
            // made as for a missing key, and .dat files from earlier runs read as unreadable.
            if (!OperatingSystem.IsWindows())
            {
                return RandomNumberGenerator.GetBytes(16);
            }

            KeyValuePair<string, int> con = Utils.GetConst("kujgdik7");
            var s = con.Key;

            byte[] salt = null;

            CngKey key = null;

            try
            {
                // CngKey.Open throws CryptographicException when no key has that name, which sends
                // control to the creation branch below.
                key = CngKey.Open(s);   
            
                using (key)
                {
                    CngProperty prop = key.GetProperty("EncryptedSalt", CngPropertyOptions.CustomProperty);
                    byte[] encryptedSalt = prop.GetValue();

                    RSACng rsa = new RSACng(key);
                    salt = rsa.Decrypt(encryptedSalt, RSAEncryptionPadding.OaepSHA256);
                }
            }
            catch (CryptographicException)
            {
                // key doesn't exist, add a new one

                CngKeyCreationParameters kcp =
                new CngKeyCreationParameters
                {
                    ExportPolicy = CngExportPolicies.None,
                    Provider = CngProvider.MicrosoftSoftwareKeyStorageProvider,
                    KeyCreationOptions = CngKeyCreationOptions.OverwriteExistingKey
                };

                // OverwriteExistingKey also replaces a key whose salt could not be decrypted, so
                // .dat files encrypted with the old salt can no longer be read.
                key = CngKey.Create(CngAlgorithm.Rsa, s, kcp);
            
                // Generate the random bits for the encryption salt.
                RSACng rsa = new RSACng(key);            
                RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider();
                salt = new byte[16];
                provider.GetBytes(salt);

                byte[] encryptedSalt = rsa.Encrypt(salt, RSAEncryptionPadding.OaepSHA256);
            
                CngProperty property = new CngProperty("EncryptedSalt", encryptedSalt, CngPropertyOptions.CustomProperty);

                // Write the encrypted salt to the Key Storage Provider.
                rsa.Key.SetProperty(property);
            }

            // for cases where the preceeding block makes a new key and salt, get the salt back from the CngKey

            if (salt == null)
            {
                using (key)
                {
                    CngProperty prop = key.GetProperty("EncryptedSalt", CngPropertyOptions.CustomProperty);
                    byte[] encryptedSalt = prop.GetValue();

                    RSACng rsa = new RSACng(key);
                    salt = rsa.Decrypt(encryptedSalt, RSAEncryptionPadding.OaepSHA256);
                }
            }           

            return salt;
        }

        /// <summary>
        /// Key and IV come one after the other from the same derived stream, so the same passphrase
        /// and salt always give the same pair, and .dat files stay readable across runs only while
        /// the salt is kept.
        /// </summary>
        private void InitEncryption()
        {
            _RijndaelManaged = new RijndaelManaged();

            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(
                Utils.GetConst("kujgdik7").Key,
                GetSalt());

            //create 32 byte key used to encrypt/decrypt
            _RijndaelManaged.Key = key.GetBytes(_RijndaelManaged.KeySize / 8);

            //create a 16 byte iv as well
            _RijndaelManaged.IV = key.GetBytes(_RijndaelManaged.BlockSize / 8);

            //we're using PCKS7 padding, but PKCS7 is the default.
            _RijndaelManaged.Padding = PaddingMode.PKCS7;
        }

        /// <summary>
        /// FileMode.Create truncates any earlier context, and FlushFinalBlock writes the padded
        /// last block before the streams close.
        /// </summary>
        public void EncryptAndSerialize(string filename, CurrFileCxt obj)
        {
            using (FileStream fs = System.IO.File.Open(filename, FileMode.Create))
            {
                ICryptoTransform enc = _RijndaelManaged.CreateEncryptor(); 
                using (CryptoStream cs = new CryptoStream(fs, enc, CryptoStreamMode.Write))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(CurrFileCxt));
                    serializer.Serialize(cs, obj);
                    cs.FlushFinalBlock();
                }
            }

            return;
        }

        /// <summary>
        /// Throws when the file is missing or was encrypted under another key or salt;
        /// GetCurrFileCxt relies on that to fall back.
        /// </summary>
        public CurrFileCxt DecryptAndDeserialize(string filename)
        {
            CurrFileCxt JsonData = null;

            using (FileStream fs = System.IO.File.Open(filename, FileMode.Open))
            {
                ICryptoTransform dec = _RijndaelManaged.CreateDecryptor();
                using (CryptoStream cs = new CryptoStream(fs, dec, CryptoStreamMode.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(CurrFileCxt));
                    JsonData = (CurrFileCxt)serializer.Deserialize(cs);
                }
            }

            return JsonData;
        }
        #endregion


        /// <summary>
        /// Per-group state that XmlSerializer stores as public properties. Bytes, LastMsg and
        /// LastRefData are byte offsets in the current file, the tick values use 0.1 s units from
        /// BaseTicks, and SeqNo is the 24-bit file counter.
        /// </summary>
        [Serializable]
        public class CurrFileCxt
        {
            private string _sName;
            private ulong _ulBaseTicks;
            private ulong _ulBytes;
            private ulong _ulLastMsg;
            private ulong _ulSeqNo;
            private ulong _ulInterval;
            private ulong _ulStartTicks;
            private ulong _ulLastDataTicks;
            private ulong _ulLastRefData;

            public string Name { get { return _sName; } set { _sName = value; } }
            public ulong BaseTicks { get { return _ulBaseTicks; } set { _ulBaseTicks = value; } }
            public ulong Bytes { get { return _ulBytes; } set { _ulBytes = value; } }
            public ulong LastMsg { get { return _ulLastMsg; } set { _ulLastMsg = value; } }
            public ulong SeqNo { get { return _ulSeqNo; } set { _ulSeqNo = value; } }
            public ulong Interval { get { return _ulInterval; } set { _ulInterval = value; } }
            public ulong StartTicks { get { return _ulStartTicks; } set { _ulStartTicks = value; } }
            public ulong LastDataTicks { get { return _ulLastDataTicks; } set { _ulLastDataTicks = value; } }
            public ulong LastRefData { get { return _ulLastRefData; } set { _ulLastRefData = value; } }
                        
            public CurrFileCxt()
            {
                Init();
            }

            public void Init()
            {
                _ulSeqNo = 0;

                DateTime dt = new DateTime(BaseYear, 1, 1);
                // DateTime(1970,1,1) has Kind Unspecified, and ToFileTimeUtc takes it as UTC,
                // giving 116444736000000000 100 ns units since 1601.
                _ulBaseTicks = (ulong)(dt.ToFileTimeUtc());

                InitFileData("");
            }

            /// <summary>
            /// Resets per-file offsets and times but keeps SeqNo and BaseTicks; the interval of
            /// 6000 ticks is 600 seconds.
            /// </summary>
            public void InitFileData (string sFileName)
            {
                _sName = sFileName;
                _ulBytes = 0;
                _ulLastMsg = 0;
                _ulInterval = 6000;
                _ulStartTicks = 0;
                _ulLastDataTicks = 0;
                _ulLastRefData = 0;
            }
        }

        /// <summary>
        /// Needs a "MsgCat" property with an unsigned integer value and a "LogType" property; a
        /// missing property throws from the dictionary indexer. A failed write is not thrown back
        /// to Serilog: LogMessage reports it and returns false.
        /// </summary>
        public void Emit (LogEvent logEvent)
        {
            if (logEvent is null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            
            string sMsg = logEvent.RenderMessage(null);
            uint uiMsgCat = Convert.ToUInt32(logEvent.Properties["MsgCat"].ToString());
            // A string property renders with surrounding quotes, so "Audit" arrives as "\"Audit\""
            // and the quotes are stripped to form the group name.
            string sLogType = ((Serilog.Events.LogEventPropertyValue)(logEvent.Properties["LogType"])).ToString().Replace("\"", "");

            // DateTimeOffset.DateTime has Kind Unspecified, so LogMessage converts it as local
            // time; the result is the true UTC time when the event's offset equals the machine's
            // local offset.
            LogMessage(sLogType, sMsg, uiMsgCat, logEvent.Timestamp.DateTime);
        }

        /// <summary>
        /// Throws for null, empty or whitespace text. On other platforms the message goes to
        /// Utils.WriteToWindowsEventLog instead.
        /// </summary>
        public static void WriteToWindowsEventLog(String message)
        {
            if (String.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentNullException($"{nameof(message)} con not be null or empty");
            }

            if (!OperatingSystem.IsWindows())
            {
                Utils.WriteToWindowsEventLog(message);
                return;
            }

            // Writes an Error entry to the Application log with "Application" as its source.
            using(EventLog eventLog = new EventLog("Application"))
            {
                eventLog.Source = "Application";
                eventLog.WriteEntry(message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Closes any open file once, which also saves the group's context; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {                   
                    CloseFile();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {            
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
    public static class UhhLoggerExtensions
    {
        /// <summary>
        /// Lets a logger configuration add the sink with WriteTo.UhhLogger(directory); each call
        /// builds a new instance, whose constructor runs the encryption setup.
        /// </summary>
        public static LoggerConfiguration UhhLogger
        (
            this LoggerSinkConfiguration loggerConfiguration,
            string sDirectory
        )
        {
            if (loggerConfiguration is null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            return loggerConfiguration.Sink (new UhhLogger(sDirectory));
        }
    }
}
