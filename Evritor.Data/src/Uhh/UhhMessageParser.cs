/*
 * Turns one binary message record from an archive stream into a readable, translated line of text.
 * Parse reads a byte-length prefix and then calls ParseNextMessagePair repeatedly; each call reads
 * a 16-bit pair type and hands off to a reader for that type. Key-text and alarm-list pairs call
 * ParseNextMessagePair again for their embedded pairs, and each nested call lowers a depth budget.
 * Translation tables for all supported languages are loaded once into a static map shared by every
 * instance, and Parse selects the one for the requested language. The stream, message record, time
 * zone, alarm lookup and channel list are instance fields set by Parse, so the private readers
 * depend on Parse having set them first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Evritor.Data.Properties;
using Evritor.Data.Uhh.FileRecord;

namespace Evritor.Data.Uhh
{
    public class UhhMessageParser
    {
        /// <summary>
        /// Language-to-table map shared by every instance. It is filled by the first constructor
        /// call and is not reloaded afterwards.
        /// </summary>
        private static Dictionary<UhhLanguage, Dictionary<string, string>> dictionaries = null;
        /// <summary>
        /// Depth budget given to each top-level pair. ParseNextMessagePair throws at zero, so 5
        /// allows a top-level pair plus four levels of embedded pairs.
        /// </summary>
        private readonly int maxNestingDepth;

        private UhhArchiveStream uhhStream = null;
        /// <summary>
        /// Active table for the current language. Parse sets it, GetTranslation also overwrites it,
        /// and every translating reader reads it.
        /// </summary>
        private Dictionary<string, string> translations = null;
        private UhhTimezoneDstInfo tzDstInfo = null;
        /// <summary>
        /// Recreated empty by each Parse and filled by ParseMsgPairKeyText. It is null until the
        /// first Parse.
        /// </summary>
        private List<int> channelIds = null;
        /// <summary>
        /// Record that receives the Message, the Timestamp and the alarm type during a parse.
        /// </summary>
        private UhhMessageRecord msg = null;
        /// <summary>
        /// Keyed by "channelType,channelNo". The first entry of the inner map holds the channel
        /// name and the alarm types indexed by level.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<UhhAlarmType>>> alarmTypes;

        /// <summary>
        /// Creates a new UhhMessageParser
        /// </summary>
        public UhhMessageParser()
        {
            maxNestingDepth = 5;

            // Only the first instance pays the cost of reading every language resource; later
            // instances reuse the static map.
            if (dictionaries == null)
            {
                dictionaries = LoadDictionaries();
            }
        }

        /// <summary>
        /// Get all found channel IDs in message
        /// </summary>
        public List<int> DetectedChannelIds
        {
            // Returns the list built by the latest Parse, not a copy; a later Parse builds a new
            // list.
            get { return channelIds; }
        }

        private Dictionary<UhhLanguage, Dictionary<string, string>> LoadDictionaries()
        {
            Dictionary<UhhLanguage, Dictionary<string, string>> dictionaries = new Dictionary<UhhLanguage, Dictionary<string, string>>();
            // Each resource is a byte array of "key = value" lines. A duplicate key in any of them
            // makes the constructor throw DictionaryException.
            dictionaries[UhhLanguage.English] = LoadDictionary(Resources.dict_en);
            dictionaries[UhhLanguage.French] = LoadDictionary(Resources.dict_fr);
            dictionaries[UhhLanguage.Italian] = LoadDictionary(Resources.dict_it);
            dictionaries[UhhLanguage.German] = LoadDictionary(Resources.dict_de);
            dictionaries[UhhLanguage.Spanish] = LoadDictionary(Resources.dict_es);
            dictionaries[UhhLanguage.Dutch] = LoadDictionary(Resources.dict_nl);
            dictionaries[UhhLanguage.Portuguese] = LoadDictionary(Resources.dict_pt);
            dictionaries[UhhLanguage.Russian] = LoadDictionary(Resources.dict_ru);
            dictionaries[UhhLanguage.Chinese] = LoadDictionary(Resources.dict_zh);
            return dictionaries;
        }


        /// <summary>
        /// Gets a single translation
        /// </summary>
        /// <param name="language">the dictionary</param>
        /// <param name="key">the lookup key</param>
        /// <returns></returns>
        public string GetTranslation(UhhLanguage language, string key)
        {
            string translation = string.Empty;
            try
            {
                // Side effect: this replaces the instance's active table. Readers called later use
                // this language until Parse selects a table again. An unknown language makes the
                // indexer throw, and that exception is rewrapped below.
                translations = dictionaries[language];
            }
            catch (Exception)
            {
                throw new DictionaryException(string.Format(CultureInfo.InvariantCulture, "There is no known dictionary for {0}", language));
            }

            try
            {
                // A missing key raises KeyNotFoundException from the indexer, which is reported as
                // DictionaryException with both the language and the key.
                translation = translations[key];
            }
            catch (Exception)
            {
                throw new DictionaryException(string.Format(CultureInfo.InvariantCulture, "There is no known translation for dictionary {0} key {1}", language, key));
            }
            return translation;
        }


        /// <summary>
        /// Determines whether a key token prefix represents the channel number
        /// </summary>
        /// <param name="key">the token key</param>
        /// <param name="tokenPosition">the key token position</param>
        /// <returns>true if the channel is the token at tokenPosition</returns>
        public bool IsTokenAChannelId(string key, int tokenPosition)
        {
            // Both lists are rebuilt on every call. The result depends on the key being in a list
            // and on the exact position. For example, "MATH_{1}" at position 1 returns true, but
            // at position 0 it returns false.
            List<string> tokenKeys = new List<string>();
            tokenKeys.Add("groupContentItemKey");
            tokenKeys.Add("defaultMathDescriptor");

            List<string> tokenKeys2 = new List<string>();
            tokenKeys2.Add("alarmIdKey");
            tokenKeys2.Add("CHANNEL_{1}");
            tokenKeys2.Add("CHANNEL_{1}_ALARM_{3}");
            tokenKeys2.Add("CHANNEL_{1}_MCOMMS_{3}");
            tokenKeys2.Add("CHANNEL_{1}_ALARM_{3}_JOB_{5}");
            tokenKeys2.Add("MATH_{1}");
            tokenKeys2.Add("MATH_{1}_ALARM_{3}");
            tokenKeys2.Add("MATH_{1}_ALARM_{3}_JOB_{5}");
            tokenKeys2.Add("OPCHANNEL_{1}");
            tokenKeys2.Add("OPCHANNEL_{1}_MCOMMS_{3}");
            tokenKeys2.Add("AdjustFirstChannelDescriptor");
            tokenKeys2.Add("AdjustLastChannelDescriptor");
            tokenKeys2.Add("ThermocoupleLifeIdKey");

            bool found = false;

            // Keys in the first list carry the channel in the first token (position 0); keys in
            // the second list carry it in the second token (position 1).
            if (tokenKeys.Contains(key) && tokenPosition == 0)
            {
                found = true;
            }
            else if (tokenKeys2.Contains(key) && tokenPosition == 1)
            {
                found = true;
            }

            return found;
        }


        private Dictionary<string, string> LoadDictionary(byte[] translationFile)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            try
            {
                // StreamReader honours a byte order mark and otherwise decodes the bytes as UTF-8.
                using (MemoryStream stream = new MemoryStream(translationFile))
                using (StreamReader reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // The key must start with a letter or underscore and be at least two
                        // characters long, and the value group is optional. For "IDS_PV_OVER =
                        // Over range" the key is "IDS_PV_OVER" and the value is "Over range".
                        Match keyValuePair = Regex.Match(line, @"^\s*([a-zA-Z_][a-zA-Z_0-9]+)\s*=\s*(.+)?");
                        if (keyValuePair.Groups.Count == 3)
                        {
                            string key = string.Empty;
                            try
                            {
                                key = keyValuePair.Groups[1].ToString().Trim();
                                // An absent value group yields an empty string, so "KEY =" stores
                                // an empty translation.
                                string value = keyValuePair.Groups[2].ToString().Trim();
                                // Dictionary.Add rejects a repeated key with ArgumentException,
                                // which is caught below and reported with the key name.
                                dict.Add(key, value);
                            }
                            catch (ArgumentNullException ex)
                            {

                                throw new DictionaryException("UHH Dictionary key is null", ex);
                            }
                            catch (ArgumentException ex)
                            {

                                throw new DictionaryException(string.Format(CultureInfo.InvariantCulture, "Duplicate UHH dictionary key '{0}'", key), ex);
                            }
                        }
                    }
                }
            }

            catch (Exception ex) when (ex is NotSupportedException || ex is FileNotFoundException || ex is IOException || ex is System.Security.SecurityException || ex is UnauthorizedAccessException)
            {
                // Only the listed I/O-style exceptions are wrapped here; any other exception
                // propagates unchanged.
                throw new DictionaryException(string.Format(CultureInfo.InvariantCulture, "Dictionary file {0} cannot be read", translationFile), ex);
            }

            return dict;
        }


        /// <summary>
        /// Parses the given message data bytes as a recorded file message
        /// </summary>
        /// <param name="uhhDataStream">the message data stream</param>
        /// <param name="language">the language of the message</param>
        /// <param name="timeZoneDstInfo">The time zone and DST setting</param>
        /// <param name="msgRecord">Message record</param>
        /// <param name="uhhAlarmTypes">Alarm type lookup dictionary</param>
        /// <exception cref="ParserException">if the given byte array cannot be parsed</exception>
        public void Parse(UhhArchiveStream uhhDataStream, UhhLanguage language, UhhTimezoneDstInfo timeZoneDstInfo, UhhMessageRecord msgRecord,
            Dictionary<string, Dictionary<string, List<UhhAlarmType>>> uhhAlarmTypes)
        {
            if (uhhDataStream == null)
            {
                throw new ArgumentNullException("uhhDataStream");
            }

            // These fields are the state every private reader relies on, so they must be set
            // before the first pair is read.
            msg = msgRecord;
            alarmTypes = uhhAlarmTypes;
            uhhStream = uhhDataStream;

            string message = string.Empty;
            // A fresh list for each message, so channel IDs never carry over from an earlier
            // parse.
            channelIds = new List<int>();
            tzDstInfo = timeZoneDstInfo;

            try
            {
                translations = dictionaries[language];
            }
            catch (Exception)
            {
                throw new DictionaryException(string.Format(CultureInfo.InvariantCulture, "There is no known dictionary for {0}", language));
            }


            // Number of bytes taken up by the pairs that follow. The loop compares it with how far
            // Position has moved since this point, which is why the stream must be seekable.
            ulong msgPairLength = uhhStream.ReadUIntF();
            if (!uhhDataStream.CanSeek)
            {
                throw new ParserException("Unsupported stream type in Parse.");
            }
            long startPosition = uhhDataStream.Position;
            // Each iteration consumes one whole top-level pair, including everything nested in it.
            // Segments are joined with single spaces; for example, segments "Alarm" and "High"
            // give "Alarm High". The loop stops once the consumed byte count reaches the prefix
            // length.
            while ((uhhDataStream.Position - startPosition) < (int)msgPairLength)
            {
                var seg = ParseNextMessagePair(maxNestingDepth);
                if (string.IsNullOrEmpty(message))
                {
                    message = seg;
                }
                else
                {
                    message += " " + seg;
                }
            }
            msg.Message = message;
        }

        /// <summary>
        /// Reads the value as milliseconds and drops any fraction, and days are folded into hours.
        /// Below 100 hours the result is hh:mm:ss, e.g. 3723000 gives "01:02:03". From 100 hours
        /// on, seconds are dropped and hours are padded to five digits, e.g. 360000000 gives
        /// "00100:00".
        /// </summary>
        private static string ProcessElapsedStatus(double rawValue)
        {
            var time = new TimeSpan((long)rawValue * TimeSpan.TicksPerMillisecond);
            int vmins = time.Minutes;
            int vhours = time.Hours + (time.Days * 24);
            int vsec = time.Seconds;
            string processval;
            if (vhours >= 100)
            {
                processval = vhours.ToString("00000", CultureInfo.InvariantCulture) + ":" + vmins.ToString("00", CultureInfo.InvariantCulture);
            }
            else
            {
                processval = vhours.ToString("00", CultureInfo.InvariantCulture) + ":" + vmins.ToString("00", CultureInfo.InvariantCulture) + ":" + vsec.ToString("00", CultureInfo.InvariantCulture);
            }
            return processval;
        }

        /// <summary>
        /// Builds a custom format with fractDigit optional digits after the point and a three-digit
        /// exponent, then removes the exponent's leading zero. For 12345 with 2 digits, the pattern
        /// {0:0.##E+000} gives "1.23E+004", which becomes "1.23E+04". Because '#' drops trailing
        /// zeros, 10000 gives "1E+04". Exponents of 100 or more keep all three digits.
        /// </summary>
        private static string ProcessScientificFormat(byte fractDigit, double rawValue)
        {
            string strformat;
            string convertedStr;

            if (fractDigit < 1)
            {
                fractDigit = 0;
            }

            if (fractDigit > 8)
            {
                // Limit precision to a maximum of 8
                fractDigit = 8;
            }

            strformat = "{0:0.";
            for (int nCnt = 0; nCnt < fractDigit; nCnt++)
            {
                strformat += "#";
            }
            strformat += "E+000}";

            try
            {
                convertedStr = string.Format(CultureInfo.InvariantCulture, strformat, rawValue);
                // Index Length-3 is the first exponent digit, because the pattern always emits
                // exactly three exponent digits; this holds for negative exponents too, e.g.
                // "1.23E-003" becomes "1.23E-03".
                if ('0' == convertedStr[convertedStr.Length - 3])
                {
                    // Numberic quirk of MC works : always two digit exponent
                    // Eg 1.00E+099
                    convertedStr = convertedStr.Remove(convertedStr.Length - 3, 1);
                }
            }
            catch
            {
                throw new RecordedDataFileInvalidException(string.Format(CultureInfo.InvariantCulture,
                            "Unable to convert message value {0} to scientific format with {1} fractional digits", rawValue, fractDigit));
            }
            return convertedStr;
        }

        /// <summary>
        /// Uses fixed '0' placeholders, so the result shows exactly fractDigit decimals (at most
        /// 6), rounded. For example, 3.14159 with 3 gives "3.142", and 2.5 with 3 gives "2.500".
        /// </summary>
        private static string ProcessDefaultPvValueFormat(byte fractDigit, double rawValue)
        {
            string strformat;
            string dataString;

            // Limit precision to a maximum of 6
            if (fractDigit > 6)
            {
                fractDigit = 6;
            }

            strformat = "{0:0.";
            for (int nCnt = 0; nCnt < fractDigit; nCnt++)
            {
                strformat += "0";
            }
            strformat += "}";
            dataString = string.Empty;
            try
            {
                dataString = string.Format(CultureInfo.InvariantCulture, strformat, rawValue);
            }
            catch
            {
                throw new RecordedDataFileInvalidException(string.Format(CultureInfo.InvariantCulture,
                            "Unable to convert message value {0} to PV format with {1} fractional digits", rawValue, fractDigit));
            }
            return dataString;
        }



        /// <summary>
        /// Parses the date of the message pair
        /// </summary>
        /// <returns>the date string</returns>
        private string ParseMsgPairPvDateTime()
        {
            // The stored double is truncated to an unsigned whole number before being passed, with
            // 1970 and 1000, to GetDateTime.
            ulong uhhTime = (ulong)uhhStream.ReadDouble(8);
            DateTimeOffset uhhDateTime = ArchiveStream.GetDateTime(1970, uhhTime, 1000);

            // store the UTC date time
            msg.Timestamp = uhhDateTime;
            // Only the returned text is shifted to local time; the record keeps the value from
            // GetDateTime.
            return ToLocale(uhhDateTime, tzDstInfo);
        }


        /// <summary>
        /// Shifts the instant using the recorded offset and DST rules, then formats it with a
        /// culture built from the language and country codes. For example, " de " and "at" become
        /// "de-AT".
        /// </summary>
        private string ToLocale(DateTimeOffset utcDate, UhhTimezoneDstInfo timeZoneDstInfo)
        {
            // convert the UTC date time to local date time
            var localDateTimeV = TimeZoneAndDst.ConvertToLocalTime(
                utcDate,
                timeZoneDstInfo.Offset,
                timeZoneDstInfo.UseDst,
                timeZoneDstInfo.StartRule,
                timeZoneDstInfo.EndRule);

            CultureInfo cultInfo;
            string langCountry = timeZoneDstInfo.Language.Trim().ToLower(CultureInfo.InvariantCulture) + "-" + timeZoneDstInfo.CountryCode.Trim().ToUpper(CultureInfo.InvariantCulture);

            try
            {
                // If the runtime rejects the built name and throws CultureNotFoundException, en-GB
                // is used instead.
                cultInfo = new CultureInfo(langCountry);
            }
            catch (CultureNotFoundException)
            {
                //If not find a suitable country or language use GB English as the default
                cultInfo = new CultureInfo("en-GB");
            }
            // DateTime.ToString(IFormatProvider) uses the culture's general date and long time
            // pattern. The returned text always ends with a space.
            var localDateTimeStr = localDateTimeV.DateTime.ToString(cultInfo);
            return localDateTimeStr + " ";
        }

        /// <summary>
        /// Parses PV Value (required special parsing)
        /// </summary>
        ///<returns>the value string</returns>
        private string ParseMsgPairPvValue()
        {
            // Fixed layout: an 8-byte value, a format selector byte, a digit-count byte named
            // unused, then a status byte. All three bytes are consumed even when they are not
            // needed, which keeps the stream positioned at the next pair.
            double dvalue = uhhStream.ReadDouble(8);
            byte fractDigit = uhhStream.ReadUInt8();
            byte unused = uhhStream.ReadUInt8();
            byte status1 = uhhStream.ReadUInt8();



            string dataString = string.Empty;

            // Status 0 marks a valid reading, which is then formatted according to the selector.
            if (status1 == 0)
            {
                switch (fractDigit)
                {
                    case 1: //UHH_FORMAT_DescriptorValue - return converted message
                        // Shows the value as a boolean with a threshold of 0.5: 0.49 gives "0" and
                        // 0.5 gives "1".
                        dataString = (dvalue < 0.5) ? "0" : "1";
                        break;
                    case 2: //UHH_FORMAT_ElapsedStatus
                        dataString = ProcessElapsedStatus(dvalue);
                        break;
                    case 3://UHH_FORMAT_ScientificFormat
                        // Here and in the default case, the digit count comes from the second
                        // byte, not from the selector.
                        dataString = ProcessScientificFormat(unused, dvalue);
                        break;
                    case 4://UHH_FORMAT_DateTimeDateTime
                    case 5://UHH_FORMAT_DateTimeTimeOnly
                        // Same conversion as ParseMsgPairPvDateTime, but msg.Timestamp is left
                        // untouched, and both selectors produce the same full date-time text.
                        DateTimeOffset uhhDateTime = ArchiveStream.GetDateTime(1970, (ulong)dvalue, 1000);
                        dataString = ToLocale(uhhDateTime, tzDstInfo);
                        break;
                    default:
                        dataString = ProcessDefaultPvValueFormat(unused, dvalue);
                        break;
                }
            }
            else
            {
                // error condition
                try
                {
                    // Status 1 to 10 maps to a translated state word. A missing key surfaces as
                    // KeyNotFoundException and is rewrapped. Any other status leaves dataString
                    // empty.
                    dataString = DetermineErrorStatusString(status1, dataString);
                }
                catch (Exception ex)
                {
                    throw new RecordedDataFileInvalidException("Key not found in translation file: IDS_PV_*", ex);
                }

                // exception handling
                if (status1 > 0 && status1 <= 10)
                {
                    //status is a valid error code
                }
                else
                {
                    // Reached for a status of 0 or above 10, after the lookup has returned the
                    // string unchanged.
                    throw new RecordedDataFileInvalidException(string.Format(CultureInfo.InvariantCulture, "Status value for PV message is {0}", status1));
                }
            }
            return dataString;
        }

        /// <summary>
        /// For codes outside 1 to 10 it returns rawMessage unchanged, so the caller decides whether
        /// that is an error.
        /// </summary>
        private string DetermineErrorStatusString(byte status, string rawMessage)
        {
            switch (status)
            {
                case 1:
                    rawMessage = translations["IDS_PVSTATES_0"];
                    break;

                case 2:
                    rawMessage = translations["IDS_PV_OVER"];
                    break;

                case 3:
                    rawMessage = translations["IDS_PV_UNDER"];
                    break;

                case 4:
                    rawMessage = translations["IDS_PV_ERROR"];
                    break;

                case 5:
                    rawMessage = translations["IDS_PV_RANGING"];
                    break;

                case 6:
                    rawMessage = translations["IDS_PV_OVERFLOW"];
                    break;

                case 7:
                    rawMessage = translations["IDS_PV_ERROR2"];
                    break;

                case 8:
                    rawMessage = translations["IDS_PV_BADRANGE"];
                    break;

                case 9:
                    rawMessage = translations["IDS_PV_NODATA"];
                    break;

                case 10:
                    rawMessage = translations["IDS_PV_BADLIN"];
                    break;

                default:
                    break;
            }

            return rawMessage;
        }

        /// <summary>
        /// Parses message of type KeyText
        /// </summary>
        /// <param name="type">the message type</param>
        /// <param name="maxDepth">the maximum allowed nested message depth</param>
        /// <returns>the message string</returns>
        private string ParseMsgPairKeyText(UhhMessagePairType type, int maxDepth)
        {
            string message = string.Empty;
            // Layout: a token count, the key text, then that many nested pairs, which are parsed
            // in order.
            int tokenCount = uhhStream.ReadUInt16();
            string keyText = uhhStream.ReadString();
            string translatedText;

            // Only KeyText looks the key up, and a missing key falls back to the raw text rather
            // than failing. FixedTextWithEmbedded uses its text directly as the template.
            if (type == UhhMessagePairType.KeyText)
            {
                if (translations.TryGetValue(keyText, out translatedText))
                {
                    translatedText = translations[keyText];
                }
                else
                {
                    translatedText = keyText;
                }
            }
            else
            {
                translatedText = keyText;
            }

            // Loop through tokens
            List<string> tokenValues = new List<string>();
            // Every token must be read here, even if the template never refers to it, because each
            // one occupies bytes in the stream.
            for (int tokenPosition = 0; tokenPosition < tokenCount; tokenPosition++)
            {
                string tokenValue = ParseNextMessagePair(maxDepth - 1);
                tokenValues.Add(tokenValue);
                // Only numeric token values are recorded. For example, a "CHANNEL_{1}" message
                // whose second token reads "7" adds 7.
                if (IsTokenAChannelId(keyText, tokenPosition))
                {
                    if (int.TryParse(tokenValue, out int tokenIntValue))
                    {
                        channelIds.Add(tokenIntValue);
                    }
                }
            }

            // Each {n} with n below tokenCount is replaced by token n. For the template "Channel
            // {1} alarm {0}" with tokens "Hi" and "3", the result is "Channel 3 alarm Hi".
            // Placeholders whose index is too high or not numeric are skipped and stay in the
            // text.
            var iStart = 0;
            var iEnd = 0;
            // Ends when no further '{' exists, when no '}' follows it, or when the scan passes the
            // end of the text.
            while (iStart != -1 && iEnd != -1 && iStart < translatedText.Length)
            {
                iStart = translatedText.IndexOf('{', iStart);
                if (iStart >= 0)
                {
                    iEnd = translatedText.IndexOf('}', iStart);
                    if (iEnd >= 0)
                    {
                        // Strips the braces and the surrounding spaces, so "{ 2 }" also selects
                        // token 2.
                        string tokenNumString = translatedText.Substring(iStart, iEnd - iStart + 1);
                        tokenNumString = tokenNumString.Remove(0, 1);
                        tokenNumString = tokenNumString.Remove(tokenNumString.Length - 1, 1);
                        tokenNumString = tokenNumString.Trim();
                        if (!string.IsNullOrEmpty(tokenNumString))
                        {
                            try
                            {
                                int tokenNum = 0;
                                if (int.TryParse(tokenNumString, out tokenNum))
                                {
                                    if (tokenNum < tokenCount)
                                    {
                                        var tokenValue = tokenValues[tokenNum];
                                        translatedText = translatedText.Remove(iStart, iEnd - iStart + 1);
                                        // iStart stays at the insertion point, so the next search
                                        // begins at the start of the inserted value.
                                        translatedText = translatedText.Insert(iStart, tokenValue);
                                    }
                                    else
                                    {
                                        // Moving to the closing brace leaves this placeholder in
                                        // place and resumes the scan after it.
                                        iStart = iEnd;
                                    }
                                }
                                else
                                {
                                    // Non-numeric content such as "{x}" is skipped in the same way
                                    // as an out-of-range index.
                                    iStart = iEnd;
                                }
                            }
                            catch
                            {
                                iStart++;
                            }
                        }
                    }
                }
            }

            message = translatedText;
            return message;
        }

        /// <summary>
        /// Parses message of type AlarmList
        /// </summary>
        /// <param name="maxDepth">the maximum allowed nested message depth</param>
        /// <returns>the message string</returns>
        private string ParseMsgPairAlarmList(int maxDepth)
        {
            // Layout: an alarm count, one 16-bit descriptor per alarm, then two nested pairs for
            // the message type and the label.
            int alarmCount = uhhStream.ReadUInt16();
            string translatedText = string.Empty;

            for (int alarmIdx = 0; alarmIdx < alarmCount; alarmIdx++)
            {
                int alarmDesc = uhhStream.ReadUInt16();

                // Descriptor bits: the high byte is the channel type, bits 4-7 the zero-based
                // channel number, and bits 0-3 one flag per alarm level. For example, 0x0125 gives
                // type 1, channel 2 and state 5, meaning levels 1 and 3 are active.
                int channelType = (alarmDesc >> 8);
                int channelNo = ((alarmDesc >> 4) & 0xF);
                int alarmState = (alarmDesc & 0xF);

                // Get the alarm string translation
                string alarmHumanText;
                try
                {
                    alarmHumanText = translations["alarmIdKey"];
                }
                catch (Exception)
                {
                    throw new RecordedDataFileInvalidException("Key 'alarmIdKey' not found in translation file");
                }

                // Check the format has the correct tokens
                var tokens = Regex.Matches(alarmHumanText, "{[0-9]+}");
                // The template must contain exactly three numbered placeholders, such as "{0} {1}
                // has alarm {2}". Only the count is checked, not which numbers appear.
                if (tokens.Count != 3) // wrong number of tokens
                {
                    throw new RecordedDataFileInvalidException(string.Format(CultureInfo.InvariantCulture, "Keytext malformed, wrong number ({0}) of tokens (should be 3)", tokens.Count));
                }

                // An absent key throws KeyNotFoundException, and an empty inner map makes First
                // throw InvalidOperationException.
                KeyValuePair<string, List<UhhAlarmType>> item = alarmTypes[$"{channelType},{channelNo}"]
                    .First();
                string channelName = item.Key;
                // Process: ##1 on ##2 has ##3

                // 1. Replace token 1 with the alarm channel text
                alarmHumanText = GenerateAlarmHumanText(channelType, alarmHumanText, channelNo, channelName);

                // 2. Replace token 3 with the alarm level
                for (int i = 0; i < 4; i++)
                {
                    // Appends one copy of the template for each active level, with {2} set to the
                    // 1-based level and a trailing space. State 5 therefore appends two copies,
                    // one with 1 and one with 3.
                    if (((alarmState >> i & 0x01) == 0x01))
                    {
                        translatedText = translatedText + alarmHumanText.Replace("{2}", (i + 1).ToString(CultureInfo.InvariantCulture)) + " ";
                        if (alarmTypes != null && alarmTypes.Count > i)
                        {
                            // Overwritten for every active level, so the last level written,
                            // across all alarms, decides the stored type.
                            msg.UhhAlarmType1 = item.Value[i];
                        }
                    }
                }
            }

            // Both trailing pairs are read after all descriptors. The result is the type text,
            // then the alarm phrases, then the label.
            string messageType = ParseNextMessagePair(maxDepth - 1);
            string label = ParseNextMessagePair(maxDepth - 1);
            return messageType + " " + translatedText + label;
        }


        /// <summary>
        /// {0} receives the channel-type word for types 0 to 3, and any other type is rejected. {1}
        /// gets the channel number plus one, so channelNo 2 shows as 3. The channel name is
        /// appended after a space.
        /// </summary>
        private string GenerateAlarmHumanText(int channelType, string alarmHumanText, int channelNo, string channelName)
        {
            switch (channelType)
            {
                case 0:
                    alarmHumanText = alarmHumanText.Replace("{0}", translations["ANALOG_INPUT_PV"]);
                    break;
                case 1:
                    alarmHumanText = alarmHumanText.Replace("{0}", translations["MATH_PV"]);
                    break;
                case 2:
                    alarmHumanText = alarmHumanText.Replace("{0}", translations["TOTALISER_PV"]);
                    break;
                case 3:
                    alarmHumanText = alarmHumanText.Replace("{0}", translations["COUNTER_PV"]);
                    break;
                default:
                    throw new RecordedDataFileInvalidException(string.Format(CultureInfo.InvariantCulture, "Unknown channel type {0}", channelType));
            }

            alarmHumanText = alarmHumanText.Replace("{1}", (channelNo + 1).ToString(CultureInfo.InvariantCulture));
            alarmHumanText = alarmHumanText + " " + channelName;

            return alarmHumanText;
        }

        /// <summary>
        /// Parses next message segment pair
        /// </summary>
        /// <param name="maxDepth">the max allowed nested message depth</param>
        /// <returns>the message pair string</returns>
        public string ParseNextMessagePair(int maxDepth)
        {
            string message = string.Empty;
            // Each nested reader passes maxDepth - 1, so a chain of embedded pairs deeper than the
            // starting budget ends here with an exception.
            if (maxDepth == 0) //prevent stack overflow exception since other programming languages have different limits on the maximum stack depth.
            {
                throw new RecordedDataFileInvalidException("Too many nested message pairs");
            }

            // Running out of data before a pair type is read is treated as an error, not as an
            // empty result.
            if (!uhhStream.IsEndOfStream())
            {
                // The 16-bit value is cast without a range check; values with no matching case
                // reach the default branch and throw.
                UhhMessagePairType type = (UhhMessagePairType)uhhStream.ReadUInt16();
                switch (type)
                {
                    case UhhMessagePairType.TimeDate:
                        message = ParseMsgPairPvDateTime();
                        break;
                    case UhhMessagePairType.PvValue:
                        message = ParseMsgPairPvValue();
                        break;
                    case UhhMessagePairType.KeyText:
                    case UhhMessagePairType.FixedTextWithEmbedded: //both have same structure so combined
                        message = ParseMsgPairKeyText(type, maxDepth);
                        break;
                    case UhhMessagePairType.FixedText:
                        // FixedText is a bare string with no tokens and no translation.
                        message = uhhStream.ReadString();
                        break;
                    case UhhMessagePairType.AlarmList:
                        message = ParseMsgPairAlarmList(maxDepth);
                        break;
                    case UhhMessagePairType.Enum:
                        // Enum pairs are not translated; the output shows the raw number and class
                        // name, e.g. "enumValue:3, className:Mode".
                        int enumValue = uhhStream.ReadUInt16();
                        string enumClassName = uhhStream.ReadString();
                        message = "enumValue:" + enumValue + ", className:" + enumClassName;
                        break;
                    default:
                        throw new RecordedDataFileInvalidException(string.Format(CultureInfo.InvariantCulture, "Unknown message pair type {0}", type));
                }
            }
            else
            {
                throw new RecordedDataFileInvalidException("Unexpected end of file parsing message");
            }
            return message;
        }
    }
}
