/*
 * Wraps one FeatureInfoModel in a FeatureInfo property so it travels as one object.
 */
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Api.Models
{
    public class FeatureModel
    {
        public FeatureInfoModel FeatureInfo { get; set; }
    }
}
