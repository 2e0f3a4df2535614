/*
 * ChannelHeader holds one channel's display and alarm properties, with Elasticsearch mapping
 * attributes. A header can be built empty, from optional arguments, or as a copy of another
 * header. The argument constructor creates fresh lists and a fresh PvRep, and the copy constructor
 * also passes each AbDisplaySettings and the PvRep through their copy constructors. GetChannelKey
 * turns the channel number and header type into a short key, and ToString writes the properties
 * out as one comma-separated line.
 */
using Evritor.Data;
using Evritor.Data.Uhh.FileRecord;
using Nest;
using Evritor.Reviewer.Data.ElasticSearch;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// Channel properties as defined in the file header
    /// </summary>
    public class ChannelHeader
    {
        /// <summary>
        /// Leaves every property at its default, so AbPars, AlarmTypes and PvRepresentation start
        /// null. AbPars and AlarmTypes must be set before ToString is called.
        /// </summary>
        public ChannelHeader()
        {

        }

        /// <summary>
        /// Every argument is optional; with none, the header is an unused Pv channel 0 with 8
        /// decimal places and empty strings.
        /// </summary>
        public ChannelHeader(int channelNo = 0, ChannelType channelType = ChannelType.Unused, ChannelHeaderType channelHeaderType = ChannelHeaderType.Pv, List<AbDisplaySettings> abPars = null, PvRep pvRepresentation = null, PvDisplayFormat pvFmt = PvDisplayFormat.Normal, int pvDecPl = 8, string descriptor = "", string units = "", string active = "", string inactive = "", int numAlarms = 0, List<XxxAlarmType> alarmTypes = null, int scaleDivsMinorA = 0, int scaleDivsMinorB = 0, string block = "", string field = "", string subfield = "")
        {
            ChanNo = channelNo;
            ChanType = channelType;
            ChannelHeaderType = channelHeaderType;

            AbPars = new List<AbDisplaySettings>();
            if (abPars != null)
                foreach (var ab in abPars)
                    AbPars.Add(ab);

            // Only ChannelDataValue is taken from the passed PvRep into a new PvRep, and a null
            // argument leaves a default one.
            PvRepresentation = new PvRep();
            if (pvRepresentation != null)
                PvRepresentation.ChannelDataValue = pvRepresentation.ChannelDataValue;

            PvDecPl = pvDecPl;
            Descriptor = descriptor;
            Units = units;
            Active = active;
            Inactive = inactive;
            NumAlms = numAlarms;
            PvFmt = pvFmt;

            AlarmTypes = new List<XxxAlarmType>();
            if (alarmTypes != null)
                foreach (var alarmType in alarmTypes)
                    AlarmTypes.Add(alarmType);

            ScaleDivsMinorA = scaleDivsMinorA;
            ScaleDivsMinorB = scaleDivsMinorB;

            Block = block;

            Field = field;
            Subfield = subfield;
        }

        /// <summary>
        /// The channel header copy constructor
        /// </summary>
        /// <param name="channelHeader">The source channel header</param>
        public ChannelHeader(ChannelHeader channelHeader)
        {
            if (channelHeader == null)
                throw new ArgumentNullException("channelHeader");

            ChanNo = channelHeader.ChanNo;
            ChanType = channelHeader.ChanType;

            this.AbPars = new List<AbDisplaySettings>();

            // Each entry is passed through AbDisplaySettings' copy constructor instead of being
            // added as is.
            foreach (AbDisplaySettings item in channelHeader.AbPars)
            {
                this.AbPars.Add(new AbDisplaySettings(item));
            }
            this.PvRepresentation = new PvRep(channelHeader.PvRepresentation);

            PvFmt = channelHeader.PvFmt;
            PvDecPl = channelHeader.PvDecPl;
            Descriptor = channelHeader.Descriptor;
            Units = channelHeader.Units;
            Active = channelHeader.Active;
            Inactive = channelHeader.Inactive;
            NumAlms = channelHeader.NumAlms;
            // A new list of the same alarm types, so adding to or removing from one header's list
            // leaves the other header's list unchanged.
            AlarmTypes = new List<XxxAlarmType>(channelHeader.AlarmTypes);

            ScaleDivsMinorA = channelHeader.ScaleDivsMinorA;
            ScaleDivsMinorB = channelHeader.ScaleDivsMinorB;
            Block = channelHeader.Block;
            Field = channelHeader.Field;
            Subfield = channelHeader.Subfield;

            // GetChannelKey on the copy depends on this value, so it must match the source for
            // both headers to produce the same key.
            ChannelHeaderType = channelHeader.ChannelHeaderType;
        }



        public string GetChannelKey()
        {
            // Pads ChanNo to three digits and adds a suffix for the header type: channel 7 gives
            // "007_r" as Pv, "007_d" as Digital, "007_t" as Transition and "007_c" as Chart.
            // Channel 1234 keeps all its digits ("1234_r"), and any other header type gives an
            // empty string.
            switch (ChannelHeaderType)
            {
                case ChannelHeaderType.Pv:
                    return $"{ChanNo:D3}_r";
                case ChannelHeaderType.Digital:
                    return $"{ChanNo:D3}_d";
                case ChannelHeaderType.Transition:
                    return $"{ChanNo:D3}_t";
                case ChannelHeaderType.Chart:
                    return $"{ChanNo:D3}_c";

            }
            return string.Empty;
        }


        [Number(NumberType.Integer)]
        public int ChanNo { get; set; }

        [Keyword]
        public ChannelType ChanType { get; set; }

        /// <summary>
        /// Has no mapping attribute, unlike ChanType, so Nest infers its mapping.
        /// </summary>
        public ChannelHeaderType ChannelHeaderType { get; set; }

        public List<AbDisplaySettings> AbPars { get; set; }
        /// <summary>
        /// A nested mapping with IncludeInParent also copies the PvRep fields into the parent
        /// document, so they can be queried without a nested query.
        /// </summary>
        [Nested(IncludeInParent = true)]
        public PvRep PvRepresentation { get; set; }

        [Keyword]
        public PvDisplayFormat PvFmt { get; set; }

        [Number(NumberType.Integer)]
        public int PvDecPl { get; set; }

        [Keyword]
        public string Descriptor { get; set; }

        [Keyword]
        public string Units { get; set; }

        [Keyword]
        public string Active { get; set; }

        [Keyword]
        public string Inactive { get; set; }

        [Number(NumberType.Integer)]
        public int NumAlms { get; set; }

        /// <summary>
        /// Each alarm type in the list is indexed as a keyword value of this one field.
        /// </summary>
        [Keyword]
        public List<XxxAlarmType> AlarmTypes { get; set; }

        [Number(NumberType.Integer)]
        public int ScaleDivsMinorA { get; set; }

        [Number(NumberType.Integer)]
        public int ScaleDivsMinorB { get; set; }

        [Keyword]
        public string Block { get; set; }

        [Keyword]
        public string Field { get; set; }

        [Keyword]
        public string Subfield { get; set; }

        /// <summary>
        /// Returns a string of this written as comma seperated values.
        /// For format details see the individual property summaries.
        /// </summary>
        public override string ToString()
        {
            // Eighteen parts are joined with commas, and the AbPars and AlarmTypes parts are
            // themselves comma-joined, so the number of values varies. An empty list still leaves
            // one empty value, two AbPars fill that slot with two values, and a null
            // PvRepresentation leaves an empty value.
            return string.Join(",",
                ChanNo.ToStringOrEmpty(),
                ChanType.ToStringOrEmpty(),
                ChannelHeaderType.ToStringOrEmpty(),
                string.Join(",", AbPars.Select(ab => ab.ToString())),
                this.PvRepresentation == null ? string.Empty : this.PvRepresentation.ToString(),
                PvFmt.ToStringOrEmpty(),
                PvDecPl.ToStringOrEmpty(),
                Descriptor.ToStringOrEmpty(),
                Units.ToStringOrEmpty(),
                Active.ToStringOrEmpty(),
                Inactive.ToStringOrEmpty(),
                NumAlms.ToStringOrEmpty(),
                string.Join(",", AlarmTypes.Select(a => a.ToStringOrEmpty())),
                ScaleDivsMinorA.ToStringOrEmpty(),
                ScaleDivsMinorB.ToStringOrEmpty(),
                Block.ToStringOrEmpty(),
                Field.ToStringOrEmpty(),
                Subfield.ToStringOrEmpty());
        }
    }
}
