/*
 * Models one stored document of seven display values: a colour number, two low/high pairs of
 * doubles, a scale type and a major-division count. Nest attributes fix the integer and double
 * field mappings. An instance is built empty, from explicit values, or as a copy of another, and
 * ToString flattens the values into one comma-separated line.
 */
using System;
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    [ElasticsearchType(RelationName = "abDisplaySettings")]
    public class AbDisplaySettings : BaseRecord
    {
        #region constructor

        /// <summary>
        /// A call with no arguments binds here rather than to the all-optional constructor, and
        /// every property keeps its type default, which matches that constructor's defaults anyway.
        /// </summary>
        public AbDisplaySettings()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AbDisplaySettings(int colour = 0, double spanLo = 0.0, double spanHi = 0.0, double zoneLo = 0.0, double zoneHi = 0.0, AbScaleType scaleType = AbScaleType.Linear, int scaleDivsMajor = 0)
        {
            Colour = colour;
            SpanLo = spanLo;
            SpanHi = spanHi;
            ZoneLo = zoneLo;
            ZoneHi = zoneHi;
            ScaleType = scaleType;
            ScaleDivsMajor = scaleDivsMajor;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="ab">Instance to copy</param>
        public AbDisplaySettings(AbDisplaySettings ab)
        {
            // Every copied property is a value type, so the new instance shares nothing with the
            // source once built.
            if (ab == null)
            {
                throw new ArgumentNullException("ab");
            }

            Colour = ab.Colour;
            SpanLo = ab.SpanLo;
            SpanHi = ab.SpanHi;
            ZoneLo = ab.ZoneLo;
            ZoneHi = ab.ZoneHi;
            ScaleType = ab.ScaleType;
            ScaleDivsMajor = ab.ScaleDivsMajor;
        }

        #endregion

        #region public methods

        [Number(NumberType.Integer)]
        public int Colour { get; set; }

        [Number(NumberType.Double)]
        public double SpanLo { get; set; }

        [Number(NumberType.Double)]
        public double SpanHi { get; set; }

        [Number(NumberType.Double)]
        public double ZoneLo { get; set; }

        [Number(NumberType.Double)]
        public double ZoneHi { get; set; }

        /// <summary>
        /// Carries no mapping attribute, so the field type for the enum is left to Nest's
        /// inference.
        /// </summary>
        public AbScaleType ScaleType { get; set; }

        [Number(NumberType.Integer)]
        public int ScaleDivsMajor { get; set; }

        /// <summary>
        /// Values are written in property order with the invariant culture, so colour 3, spans 0.5
        /// and 10, zones 1 and 2, Linear and 5 give "3,0.5,10,1,2,Linear,5" under any machine
        /// locale.
        /// </summary>
        public override string ToString()
        {
          return string.Join(",", new[] { Colour.ToStringOrEmpty(), SpanLo.ToStringOrEmpty(), SpanHi.ToStringOrEmpty(), ZoneLo.ToStringOrEmpty(), ZoneHi.ToStringOrEmpty(), ScaleType.ToStringOrEmpty(), ScaleDivsMajor.ToStringOrEmpty() });
        }

        #endregion
    }
}
