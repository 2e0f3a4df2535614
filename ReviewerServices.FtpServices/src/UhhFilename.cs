/*
 * Splits data file names into their parts and extracts the instrument id from them. InstrumentId
 * checks the injected IInstrumentIdCache first and stores every id it works out there, including
 * an empty one. Parse tries three anchored patterns in a fixed order and returns the components
 * from the first pattern that matches, or null if none does. DefinitelyNotADataFile is a static
 * check on the extension alone.
 */
using System;
using System.Text.RegularExpressions;

namespace ReviewerServices.FtpServices
{
    public class UhhFilename : IUhhFilename
    {
        /// <summary>
        /// Set once by the constructor; InstrumentId reads from it and writes to it.
        /// </summary>
        private IInstrumentIdCache instrumentIdCache;

        public UhhFilename(IInstrumentIdCache instrumentIdCache) => this.instrumentIdCache = instrumentIdCache;

        /// <summary>
        /// Copies each named group's text into a UhhFileNameComponents. A group that the pattern in
        /// use lacks, or that did not match, yields an empty string.
        /// </summary>
        private UhhFileNameComponents SetNameFields(Match match)
        {
            GroupCollection groups = match.Groups;

            UhhFileNameComponents uhhFileComponent = new UhhFileNameComponents()
            {
                Group = groups["group"].Value,
                Batch = groups["batch"].Value,
                Review = groups["review"].Value,
                Year = groups["year"].Value,
                Month = groups["month"].Value,
                Day = groups["day"].Value,
                InstId = groups["instid"].Value,
                Lr = groups["lr"].Value,
                Ps = groups["ps"].Value,
                UhhSeq = groups["uhhseq"].Value,
                GroupNo = groups["groupno"].Value,
                SeqNo = groups["seqno"].Value
            };

            return uhhFileComponent;
        }

        /// <summary>
        /// Returns true unless the name ends with .uhh or .pkd, compared without regard to case.
        /// For example, "a.UHH" gives false and "a.txt" gives true. A null name throws.
        /// </summary>
        public static bool DefinitelyNotADataFile(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            return !fileName.EndsWith(".uhh", StringComparison.OrdinalIgnoreCase) && !fileName.ToLowerInvariant().EndsWith(".pkd");
        }

        /// <summary>
        /// A non-null cached value is returned at once. Otherwise, if the name has no underscore,
        /// the six characters after the last '~' are taken: "grp~0a1b2c0102000001.uhh" gives
        /// "0a1b2c". With neither underscore nor tilde the id is empty, and with an underscore
        /// GetId decides.
        /// </summary>
        public string InstrumentId(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            string id;
            try
            {
                id = this.instrumentIdCache.GetFromCache(fileName);
                if (id != null)
                {
                    return id;
                }
                id = String.Empty;

                int underscorePosition = fileName.LastIndexOf('_');
                if (underscorePosition == -1)
                {
                    int tildePosition = fileName.LastIndexOf('~');
                    if (tildePosition >= 0)
                    {
                        id = fileName.Substring(tildePosition + 1, 6);
                    }
                }
                else
                {
                    id = this.GetId(fileName, underscorePosition);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                id = String.Empty;
            }

            this.instrumentIdCache.SetInCache(fileName, id);
            return id;
        }

        /// <summary>
        /// The patterns are tried in order, and only the first one with any match is used. Within
        /// it, a later match overwrites an earlier one, and a name accepted by none returns null.
        /// All three expressions are rebuilt on every call.
        /// </summary>
        public UhhFileNameComponents Parse(string fileName)
        {
            // Accepts a group name, an optional batch ending in '~', an optional review ending in
            // '_', and an eight-digit date. It then takes either the instrument block (the id,
            // optional channel letters, and two fields of two hex digits each) or nothing,
            // followed by a six-hex-digit sequence.
            Regex groupPath = new Regex(@"
^(?<group>[^\s\/\\]*?)[~_] (?# The name of the group. The ? stops a greedy match which would consume the batch name. )
((?<batch>[^\s\/\\]*)~|)  (?# The batch name might not be present. )
((?<review>.*)_)?
(?<year>\d{4})(?<month>\d{2})(?<day>\d{2})_
(                         (?# The alarm manager omits this chunk and only has the sequence number. )
(?<instid>[0-9a-f]{6,12})
(?<lr>l|r|x|)           (?# This is optional. )
(?<ps>p|s|x|)           (?# This is optional. )
(?<uhhseq>[0-9a-f]{2})
(?<groupno>[0-9a-f]{2})
|)
(?<seqno>[0-9a-f]{6}).uhh$", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

            // Accepts a two-character group, six hex digits and a '~', then the same optional
            // instrument block and sequence as the last pattern, with no date.
            Regex reviewPath = new Regex(@"^(?<group>\S{2})[\da-fA-F]{6}~((?<instid>[0-9a-f]{6,12})(?<uhhseq>[0-9a-f]{2})(?<groupno>[0-9a-f]{2})|)(?<seqno>[0-9a-f]{6}).uhh$", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
            // Accepts any group name without whitespace or slashes before '~', then the optional
            // instrument block and sequence, with no date.
            Regex path = new Regex(@"^(?<group>[^\s\/\\]*?)~((?<instid>[0-9a-f]{6,12})(?<uhhseq>[0-9a-f]{2})(?<groupno>[0-9a-f]{2})|)(?<seqno>[0-9a-f]{6}).uhh$", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
            UhhFileNameComponents uhhFileComponent = null;

            MatchCollection groups = groupPath.Matches(fileName);
            if (groups.Count > 0)
            {
                foreach (Match match in groups)
                {
                    uhhFileComponent = SetNameFields(match);
                    // A review-style name without the instrument block gets the id "ffffff", the
                    // same value GetId gives names starting with "Review".
                    if (!String.IsNullOrEmpty(uhhFileComponent.Review) && String.IsNullOrEmpty(uhhFileComponent.InstId))
                    {
                        uhhFileComponent.InstId = "ffffff";
                    }
                }
            }
            else
            {
                groups = reviewPath.Matches(fileName);
                if (groups.Count > 0)
                {
                    foreach (Match match in groups)
                    {
                        uhhFileComponent = SetNameFields(match);
                    }
                }
                else
                {
                    groups = path.Matches(fileName);
                    foreach (Match match in groups)
                    {
                        uhhFileComponent = SetNameFields(match);
                    }
                }
            }

            return uhhFileComponent;
        }

        /// <summary>
        /// Names starting with "$" give an empty id, and names starting with "Review" give
        /// "ffffff". Otherwise only the text after the last underscore is examined, extension
        /// included. If it contains none of the lowercase letters x, r, l, p or s, the id is its
        /// first six characters; otherwise it is the first twelve. So "_0a1b2c0102000001.uhh" gives
        /// "0a1b2c", while a .pkd extension contains p and takes twelve characters.
        /// </summary>
        private string GetId(string fileName, int underscorePosition)
        {
            if (fileName.StartsWith("$", StringComparison.InvariantCulture))
            {
                return string.Empty;
            }

            if (fileName.StartsWith("Review", StringComparison.InvariantCulture))
            {
                return "ffffff";
            }

            char[] channelChars = new char[] { 'x', 'r', 'l', 'p', 's' };
            if (fileName.Substring(underscorePosition + 1).IndexOfAny(channelChars) == -1)
            {
                return fileName.Substring(underscorePosition + 1, 6);
            }
            
            return fileName.Substring(underscorePosition + 1, 12);
        }
    }
}
