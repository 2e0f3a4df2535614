using System.ComponentModel.DataAnnotations;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Api.Models
{
    public class UpdatedPointProperties: ValidatedModel
    {
        /// <summary>
        /// The pattern allows one or more letters, digits, '+', '/', '=' or '-'. For example
        /// "Ab3+/=" passes and "a b" fails. RegularExpression treats a null or empty value as
        /// valid, so this check does not force a value to be present. The property is also tagged
        /// with Payload under the name "groupId".
        /// </summary>
        [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
        [Payload("groupId")]
        public string GroupId { get; set; }
        public string ParentGroupId { get; set; }

        [Required]
        public int ChanNo { get; set; }
        /// <summary>
        /// The type is nullable so that a missing channel type binds as null and fails Required.
        /// The property is also tagged with Payload under the name "channelType".
        /// </summary>
        [Required]
        [Payload("channelType")]
        public ChannelHeaderType? ChannelType { get; set; }
        [Required]
        public string GroupName { get; set; }
        [Required]
        public string ChannelName { get; set; }
        /// <summary>
        /// Each Enable* flag sits alongside the values it governs. All of them, like the span and
        /// zone bounds, are copied as sent, with no range or ordering checks here.
        /// </summary>
        public bool EnablePointPropsDeviationMarkers { get; set; }
        public double PointPropsDeviationMarker1 { get; set; }
        public double PointPropsDeviationMarker2 { get; set; }
        public string PointPropsDeviationMarkerStyle { get; set; }
        public string PointPropsDeviationMarkerWidth { get; set; }
        public bool EnablePointPropsDeviationMarkerColor { get; set; }
        public string PointPropsDeviationMarkerColor { get; set; }
        public bool EnablePointPropsChangeSpan { get; set; }
        public double PointPropsSpanHigh { get; set; }
        public double PointPropsSpanLow { get; set; }
        public bool EnablePointPropsChangeZone { get; set; }
        public double PointPropsZoneHigh { get; set; }
        public double PointPropsZoneLow { get; set; }
        public bool EnablePointPropsChangeColor { get; set; }
        public string PointPropsColorA { get; set; }
        public string PointPropsColorB { get; set; }

        public bool EnablePointPropsChangeScaleType { get; set; }
        public bool PointPropsIsLogarithmic { get; set; }

        /// <summary>
        /// The copy is direct and one-to-one. The only derived value is ChannelType, where a null
        /// becomes the enum's zero value through ?? 0.
        /// </summary>
        public Evritor.Reviewer.Domain.PointProperties ToDomainModel()
        {
            return new PointProperties
            {
                GroupId = GroupId,
                ParentGroupId = ParentGroupId,
                ChanNo = ChanNo,
                ChannelType = ChannelType ?? 0,
                GroupName = GroupName,
                ChannelName = ChannelName,
                EnablePointPropsDeviationMarkers = EnablePointPropsDeviationMarkers,
                PointPropsDeviationMarker1 = PointPropsDeviationMarker1,
                PointPropsDeviationMarker2 = PointPropsDeviationMarker2,
                PointPropsDeviationMarkerStyle = PointPropsDeviationMarkerStyle,
                PointPropsDeviationMarkerWidth = PointPropsDeviationMarkerWidth,
                PointPropsDeviationMarkerColor = PointPropsDeviationMarkerColor,
                EnablePointPropsDeviationMarkerColor = EnablePointPropsDeviationMarkerColor,
                EnablePointPropsChangeSpan = EnablePointPropsChangeSpan,
                PointPropsSpanHigh = PointPropsSpanHigh,
                PointPropsSpanLow = PointPropsSpanLow,
                EnablePointPropsChangeZone = EnablePointPropsChangeZone,
                PointPropsZoneHigh = PointPropsZoneHigh,
                PointPropsZoneLow = PointPropsZoneLow,
                EnablePointPropsChangeColor = EnablePointPropsChangeColor,
                PointPropsColorA = PointPropsColorA,
                PointPropsColorB = PointPropsColorB,
                EnablePointPropsChangeScaleType = EnablePointPropsChangeScaleType,
                PointPropsIsLogarithmic = PointPropsIsLogarithmic,
            };
        }
    }
}
