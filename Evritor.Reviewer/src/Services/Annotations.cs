/*
 * Records an annotation against one or more groups by updating the matching batch's status, saving
 * a message and writing a small binary .UHH archive file per group. CreateAnnotation checks that
 * the groups exist and then calls StoreAnnotation, which for each group loads the group record,
 * picks a unique file name, updates the batch and writes records in a fixed order: start, history
 * header, segment header, one message, end. Every record is built byte by byte in a shared buffer
 * with a running checksum, and PutCs appends the checksum and flushes the record to the open
 * stream. The instance fields carry this state between calls, so calls on one instance must not
 * overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Serilog;
using File = System.IO.File;
using IConfiguration =  Evritor.Reviewer.Services.Interfaces.IConfiguration;
using Task = System.Threading.Tasks.Task;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Handle all Batch Uhh file access.
    /// 
    /// </summary>
    ///
    public class Annotations : IAnnotations, IDisposable
    {
        private readonly INotificationService _notificationService;
        private readonly IElasticGroupData _groupData;
        private readonly IElasticBatchData _batchData;
        private readonly IMessageData _messageData;
        private readonly IConfiguration _configuration;
        private readonly IFileStorage _fileStorage;
        private GroupRecord groupRecord;
        /// <summary>
        /// Added to the record id and the 254 marker to start each record's checksum.
        /// </summary>
        private const ulong CsSeed = 43;
        private FileStream _fsUhhFile = null;
        private Domain.Annotation _annotation;
        private bool disposedValue;
        /// <summary>
        /// Holds the bytes of the record being built, up to _iBufSize, until PutCs writes them.
        /// </summary>
        private byte[] _bBuffer;
        private int _iBufSize;
        /// <summary>
        /// Total bytes flushed to the current file, which is also the file offset where the next
        /// record starts.
        /// </summary>
        private ulong _ulBytes;
        /// <summary>
        /// Running checksum of the current record; only its low byte is written.
        /// </summary>
        private ulong _ulCs;
        private const int BaseYear = 1970;
        /// <summary>
        /// File time of 1 January 1970, subtracted in GetTicks so tick values count from that year.
        /// </summary>
        private ulong _ulBaseTicks;
        /// <summary>
        /// File offset where the last message record started; 0 means no message has been written
        /// yet.
        /// </summary>
        private ulong _ulLastMsg;
        private ulong _ulLastRefData;

        public Annotations(IElasticGroupData groupData, IElasticBatchData batchData, IMessageData messageData, IConfiguration configuration, IFileStorage fileStorage,
            INotificationService notificationService)
        {
            _groupData = groupData;
            _batchData = batchData;
            _messageData = messageData;
            _configuration = configuration;
            _fileStorage = fileStorage;
            _notificationService = notificationService;
        }
        
        /// <summary>
        /// Throws on a null annotation before the try block, so that error reaches the caller.
        /// Other failures are logged and sent as a notification instead of being rethrown. If any
        /// listed group is missing, nothing is stored.
        /// </summary>
        public async Task CreateAnnotation(Domain.Annotation annotation)
        {
            if (annotation == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            try
            {
                if (await _groupData.GroupsExist(annotation.GroupIds).ConfigureAwait(false))
                {

                    await StoreAnnotation(annotation).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                Log.Logger.Error("Annotations exception: " + e.Message);
                await _notificationService.AddNotification("Annotations", "Exception: " + e.Message).ConfigureAwait(false);
            }
        }

        private async Task StoreAnnotation(Domain.Annotation annotation)
        {
            // The shared fields are reset for each group here, because the Rec* methods read
            // groupRecord, _annotation and _ulBaseTicks instead of taking parameters.
            foreach (var groupId in annotation.GroupIds)
            {
                groupRecord = await _groupData.GetGroup(groupId).ConfigureAwait(false);
                annotation.GroupId = groupId;
                _bBuffer = new byte[1024];
                _annotation = annotation;
                var baseTicks = new DateTime(BaseYear, 1, 1);
                _ulBaseTicks = (ulong)baseTicks.ToFileTimeUtc();
                var dtTimeStamp = DateTime.Now;
                // The folder is common data path, then archive path, then instrument_MAC, then
                // groupName_groupId.
                var sFilePath = Path.Combine(_fileStorage.GetCommonDataPath(), _configuration.ArchivePath,
                    Utils.NormalizePath(groupRecord.InstrumentName + "_" + groupRecord.MacAddr),
                    Utils.NormalizePath(groupRecord.GroupName + "_" + groupRecord.Id));
                Directory.CreateDirectory(sFilePath);
                // Joins the group name, the annotation's creation time, the MAC address and the
                // current time, so two calls in the same second for the same group collide.
                var sBaseName = Utils.NormalizePath(groupRecord.GroupName) + "~" + annotation.Created.ToString("yyyyMMddHHmmss") + "_" +
                                groupRecord.MacAddr + "_" + dtTimeStamp.ToString("yyyyMMddHHmmss");
                var sExt = ".UHH";
                var bFound = false;
                var sFileName = Path.Combine(sFilePath, sBaseName + sExt);
                // On a collision, a hex suffix is tried, for example _1 to _9, then _A for the
                // tenth. The search stops with bFound still false once the index passes 99999.
                if (File.Exists(sFileName))
                {
                    ulong uiIndex = 0;
                    while (!bFound)
                    {
                        uiIndex++;
                        sFileName = Path.Combine(sFilePath, sBaseName + "_" + String.Format("{0:X}", uiIndex) + sExt);
                        if (!File.Exists(sFileName))
                        {
                            bFound = true;
                        }

                        if (File.Exists(sFileName) && uiIndex > 99999)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    bFound = true;
                }

                if (bFound == true)
                {
                    // The batch status and the stored message are updated before the file is
                    // opened, so their changes remain even if writing the file fails.
                    _annotation.AssociatedBatchName = await UpdateBatchStatusBasedOnAnnotationTypeAndReturnBatchName(dtTimeStamp, annotation).ConfigureAwait(false);
                    await _messageData.CreateAnnotation(dtTimeStamp, annotation).ConfigureAwait(false);
                    _fsUhhFile = new FileStream(sFileName, FileMode.Create, FileAccess.Write);
                    if (_fsUhhFile != null)
                    {
                        // Offsets restart at zero so the back-links written by RecMessage and
                        // RecEnd are relative to this file.
                        _ulBytes = 0;
                        _ulLastMsg = 0;
                        // The record order is fixed: the start record must come first, and the
                        // message's back-link needs _ulLastMsg set to 0 here.
                        RecStart();
                        RecHistoryHeader();
                        RecSegmentHeader();
                        var sStatus = string.Empty;
                        // Annotation types not listed leave the prefix empty.
                        switch (_annotation.AnnotationType)
                        {
                            case AnnotationType.Annotate:
                                sStatus = "Note:";
                                break;
                            case AnnotationType.Reviewed:
                                sStatus = "Reviewed:";
                                break;
                            case AnnotationType.Approved:
                                sStatus = "Approved:";
                                break;
                            case AnnotationType.Released:
                                sStatus = "Released:";
                                break;
                            case AnnotationType.Fail:
                                sStatus = "Fail:";
                                break;
                        }

                        // Example result: "Reviewed:Batch7(10:15:00 AM 1/2/2024) User: jo
                        // Annotation: text", with the time formats following the current culture.
                        var sAnnotation = sStatus + annotation.AssociatedBatchName + "(" + dtTimeStamp.ToLongTimeString() + " " + dtTimeStamp.ToShortDateString() + ") ";
                        if (!String.IsNullOrEmpty(annotation.SignedBy))
                        {
                            sAnnotation += "Signed: " + annotation.SignedBy;
                        }
                        else
                        {
                            sAnnotation += "User: " + annotation.CreatedBy;
                        }

                        if (!String.IsNullOrEmpty(annotation.AuthorizedBy))
                        {
                            sAnnotation += ", Authorized: " + annotation.AuthorizedBy + ",";
                        }

                        sAnnotation += " Annotation: " + _annotation.Content;
                        // Category 0 is passed as the message category.
                        RecMessage(sAnnotation, 0);
                        RecEnd();
                        CloseFile();
                    }
                }
                else
                {
                    Log.Logger.Error("Annotations unable to create unique UHH file: " + sBaseName + sExt);
                    await _notificationService.AddNotification("Annotations", "Unable to create unique file: " + sBaseName + sExt).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Finds the batch near the annotation's creation date, then adds or refreshes that batch's
        /// status entry for the annotation type and saves it. Returns the batch name, or an empty
        /// string when no batch matches.
        /// </summary>
        private async Task<string> UpdateBatchStatusBasedOnAnnotationTypeAndReturnBatchName(DateTime timeNow, Domain.Annotation annotation)
        {
            Data.ElasticSearch.DataModels.Batch batch;
          
            // Map from AnnotationType to BatchStatusType
            
            var annotationStatus = (BatchStatusType)annotation.AnnotationType;

            // Get the batch
            var batches = await _batchData.GetBatchByGroupIdAndSurroundingDate(annotation.GroupId, annotation.Created).ConfigureAwait(false);
            // With a BatchId, only the batch with that id is accepted, and null results if none of
            // the nearby batches has it. Without a BatchId, the first nearby batch is used.
            if (!String.IsNullOrEmpty(annotation.BatchId))
            {
                batch = batches.Where(x => x.Id == annotation.BatchId).FirstOrDefault();
            }
            else
            {
               batch = batches.FirstOrDefault();
            }
            
            if (batch != null)
            {
                // update the batch Status
                if (batch.BatchStatuses == null)
                {
                    batch.BatchStatuses = new List<BatchStatus>
                                {
                                    {
                                        new BatchStatus
                                        {
                                            Date = timeNow,
                                            User = annotation.CreatedBy,
                                            SignedBy = annotation.SignedBy,
                                            AuthorizedBy = annotation.AuthorizedBy,
                                            StatusDetailText = annotation.AnnotationText,
                                            BatchStatusType = annotationStatus,
                                        }
                                    },
                                };
                }
                else
                {
                    // Keeps at most one status per type: an existing entry of the same type is
                    // overwritten instead of adding a second one.
                    var exitingBatchStatus = batch.BatchStatuses.Where(d  => d.BatchStatusType == annotationStatus).FirstOrDefault();
                    if (exitingBatchStatus == null)
                    {
                        batch.BatchStatuses.Add(new BatchStatus
                                                {
                                                    Date       = timeNow,
                                                    User       = annotation.CreatedBy,
                                                    SignedBy   = annotation.SignedBy,
                                                    AuthorizedBy   = annotation.AuthorizedBy,
                                                    StatusDetailText   = annotation.AnnotationText,
                                                    BatchStatusType       = annotationStatus,
                                                });
                    }
                    else
                    {
                        exitingBatchStatus.Date = DateTime.UtcNow;
                        exitingBatchStatus.User = annotation.CreatedBy;
                        exitingBatchStatus.SignedBy = annotation.SignedBy;
                        exitingBatchStatus.AuthorizedBy = annotation.AuthorizedBy;
                        exitingBatchStatus.StatusDetailText = annotation.AnnotationText;
                    }
                }

                await _batchData.UpdateBatch(batch, batch.Id).ConfigureAwait(false);
                
                return batch.BatchName;
            }
            else
            {
                return String.Empty;
            }

        }
        
        /// <summary>
        /// Parses hex pairs from the end of the string into a 6-byte array, so missing leading
        /// bytes stay zero. For "1A2B3C": b[5]=0x3C, b[4]=0x2B, b[3]=0x1A, then i becomes -2 and
        /// the loop stops, leaving b[0..2] zero. An odd length such as "ABC" gives b[5]=0xBC and
        /// b[4]=0x0A. Separators such as ':' are not hex digits and make Convert.ToByte throw.
        /// </summary>
        private byte[] ConvertMacAddressToByteArray(string sMacAddr)
        {
            var b = new Byte[6];
            var i = sMacAddr.Length;
            for (var j = b.Length - 1; j >= 0; j--)
            {
                i -= 2;
                if (i >= 0)
                {
                    b[j] = Convert.ToByte(sMacAddr.Substring(i, 2), 16);
                }
                else
                {
                    if (i == -1)
                    {
                        b[j] = Convert.ToByte(sMacAddr.Substring(0, 1), 16);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Close errors are ignored so one failed close does not stop the remaining groups, and the
        /// field is cleared for the next file.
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
                }
                catch (Exception)
                {
                    /* Swallow exceptions on close */
                }
            }
        }
        /// <summary>
        /// Grows the buffer 1024 bytes at a time when it is full, copying the old contents.
        /// </summary>
        private void AddByteToBuff(byte b)
        {
            if (_iBufSize >= _bBuffer.Length)
            {
                var bNew = new byte[_bBuffer.Length + 1024];
                _bBuffer.CopyTo(bNew, 0);
                _bBuffer = bNew;
            }

            _bBuffer[_iBufSize++] = b;
        }
        /// <summary>
        /// 254 marks a record id in the stream, so data bytes 254 and 255 are escaped as the pairs
        /// 254,252 and 254,253. The checksum adds the written bytes, so 255 adds 507.
        /// </summary>
        private void PutUint8(byte b)
        {
            if (b < 254)
            {
                AddByteToBuff(b);
                _ulCs += b;
            }
            else
            {
                if (b == 254)
                {
                    AddByteToBuff(254);
                    AddByteToBuff(252);
                    _ulCs += 254 + 252;
                }
                else
                {
                    AddByteToBuff(254);
                    AddByteToBuff(253);
                    _ulCs += 254 + 253;
                }
            }
        }

        /// <summary>
        /// Writes the 254 marker and the raw id, and restarts the checksum at 254 + 43 + id. For id
        /// 24 that is 321.
        /// </summary>
        private void PutRecordId(byte b)
        {
            AddByteToBuff(254);
            AddByteToBuff(b);
            _ulCs = 254 + CsSeed + b;
        }

        /// <summary>
        /// Writes the value big-endian, each byte escaped by PutUint8. For -1 that gives four bytes
        /// of 255, each written as 254,253.
        /// </summary>
        private void PutSint32(int i)
        {
            PutUint8((byte)(i >> 24));
            PutUint8((byte)(i >> 16));
            PutUint8((byte)(i >> 8));
            PutUint8((byte)i);
        }

        private void PutUint16(ushort us)
        {
            PutUint8((byte)(us >> 8));
            PutUint8((byte)(us >> 0));
        }

        /// <summary>
        /// Writes 7 bits at a time, low bits first, with 0x80 set on every byte except the last.
        /// For 300: 300 &amp; 0x7F = 0x2C, so 0xAC is written, then the remaining 2 is written as
        /// 0x02. A continuation byte of 0xFE or 0xFF is escaped by PutUint8.
        /// </summary>
        private void PutUintF(ulong ul)
        {
            for (;;)
            {
                var b = (byte)(ul & 0x7F);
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
        /// Each char becomes two bytes, written in the reverse of BitConverter's order, which is
        /// high byte first on a little-endian machine. A char with a 254 or 255 byte is written as
        /// 0,'?'. Two zero bytes end the string. These bytes bypass PutUint8's escaping.
        /// </summary>
        private void PutString(string s)
        {
            foreach (var ch in s)
            {
                var bChar = BitConverter.GetBytes(ch);
                var bObey = true;
                foreach (var b in bChar)
                {
                    if ((b == 254) || (b == 255))
                    {
                        bObey = false;
                    }
                }

                if (bObey)
                {
                    for (var i = bChar.Length - 1; i >= 0; i--)
                    {
                        AddByteToBuff(bChar[i]);
                        _ulCs += bChar[i];
                    }
                }
                else
                {
                    AddByteToBuff(0);
                    var b = Convert.ToByte('?');
                    AddByteToBuff(b);
                    _ulCs += b;
                }
            }

            AddByteToBuff(0);
            AddByteToBuff(0);
        }

        /// <summary>
        /// The checksum byte is escaped like data. Only here is the buffer written to the file, so
        /// _ulBytes changes once per record and Rec* methods can use it as the offset of the record
        /// being built.
        /// </summary>
        private void PutCs()
        {
            PutUint8((byte)_ulCs);
            try
            {
                _fsUhhFile.Write(_bBuffer, 0, _iBufSize);
                _ulBytes += Convert.ToUInt64(_iBufSize);
                _iBufSize = 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// File times count 100 ns units, so dividing by 1,000,000 gives tenths of a second since
        /// 1970. A time 60 s after the base gives 600,000,000 / 1,000,000 = 600.
        /// </summary>
        private ulong GetTicks(DateTime dt)
        {
            var ulTicks = (ulong)dt.ToFileTimeUtc();
            ulTicks -= _ulBaseTicks;
            return (ulTicks / 1000000);
        }

        /// <summary>
        /// The record holds the "UHH" signature with a zero byte, then the value 35, the start
        /// ticks from the annotation's creation time, a zero sample period, a zero int, a
        /// three-byte zero counter and a final zero.
        /// </summary>
        private void RecStart()
        {
            PutRecordId(0);
            PutUint8((byte)'U');
            PutUint8((byte)'H');
            PutUint8((byte)'H');
            PutUint8(0);
            PutUint8(35);
            PutTicks(GetTicks(_annotation.Created)); //Start ticks
            PutTicks(0); //Sample period
            PutSint32(0);
            ulong ulCorrupt = 0;
            PutUint8((byte)((ulCorrupt >> 16) & 0xFF));
            PutUint8((byte)((ulCorrupt >> 8) & 0xFF));
            PutUint8((byte)((ulCorrupt >> 0) & 0xFF));
            PutUint8(0);
            PutCs();
        }

        /// <summary>
        /// Written last: its first back-link runs from _ulLastRefData to this record's start, and
        /// its last runs back to the start of the message record, or is 0 if no message exists.
        /// </summary>
        private void RecEnd()
        {
            PutRecordId(1);
            PutUintF(_ulBytes - _ulLastRefData);
            PutTicks(GetTicks(_annotation.Created)); //End ticks
            PutTicks(0);
            PutUintF(_ulLastMsg != 0 ? (_ulBytes - _ulLastMsg) : 0);
            PutUint8(0);
            PutCs();
        }

        /// <summary>
        /// The MAC always fills six bytes, zero-padded by ConvertMacAddressToByteArray. Only the
        /// low byte of GroupNo is kept.
        /// </summary>
        private void RecHistoryHeader()
        {
            PutRecordId(2);
            PutString(groupRecord.UhhVersion);
            PutUintF((ulong)groupRecord.InstrType);
            var macAddrBytes = ConvertMacAddressToByteArray(groupRecord.MacAddr);
            for (var iMacByte = 0; iMacByte < 6; iMacByte++)
            {
                PutUint8(macAddrBytes[iMacByte]);
            }

            PutUint8((byte)groupRecord.GroupNo);
            // Same year as BaseYear, which GetTicks counts from.
            PutUint16(1970);
            PutUint8(10);
            PutCs();
        }

        /// <summary>
        /// Empty strings still write their two-byte terminator, so field positions stay fixed
        /// whether or not values are present.
        /// </summary>
        private void RecSegmentHeader()
        {
            try
            {
                PutRecordId(3);
                PutString("1.6");
                PutUint8(0);
                PutString(groupRecord.InstrumentName);
                PutString(groupRecord.GroupName);
                PutString(string.Empty);                    //No key
                PutUint16(0);
                PutUintF(0);                         //Not prescan
                PutUintF(0);                         //No alarms
                PutUint8(0);
                PutString(string.Empty);
                PutString(string.Empty);
                PutString(string.Empty);
                // Negating turns the group's stored offset into seconds added to UTC, for example
                // a stored 3600 is written as -3600.
                PutSint32(-1 * groupRecord.TimezoneOffset); //Time zone offset, seconds added to UTC to get local time
                // The flag byte after the two rule strings tells a reader whether daylight saving
                // applies.
                if (groupRecord.DaylightSavingsUse)         //Time zone
                {
                    PutString(groupRecord.DaylightSavingsStart);
                    PutString(groupRecord.DaylightSavingsEnd);
                    PutUint8(1);
                }
                else
                {
                    PutString(string.Empty);
                    PutString(string.Empty);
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
        /// Builds one message record: a zero time, the payload size, message id 4, the text, a
        /// back-link to the previous message, and the category.
        /// </summary>
        private void RecMessage(string sMsg, uint uiMsgCat)
        {
            PutRecordId(24);
            PutTicks(0);             //Msg nak ticks
            // Two bytes for the id plus two per char and two for the terminator. For "Hi" that is
            // 2 + 2 * 3 = 8. Escape bytes are not counted.
            PutUintF((ulong)(2 + 2 * (1 + sMsg.Length)));//PUT SIZE in bytes
            PutUint16(4);//Msg id
            PutString(sMsg);
            PutUintF(_ulLastMsg != 0 ? (_ulBytes - _ulLastMsg) : 0);
            PutUintF(uiMsgCat);
            // Set before PutCs flushes, so _ulLastMsg is this record's starting offset, not its
            // end.
            _ulLastMsg = _ulBytes;
            PutCs();
        }

        /// <summary>
        /// Only marks the object disposed; it releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
