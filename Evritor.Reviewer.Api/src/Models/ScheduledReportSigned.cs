/*
 * Signed request wrapper whose payload object is a scheduler ScheduledReportItem.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Evritor.Reviewer.Services.Scheduler.Data;

namespace Evritor.Reviewer.Api.Models
{
    public class ScheduledReportSigned: SignatureValidation
    {
        [PayloadObject]
        public ScheduledReportItem ScheduledReportItem { get; set; }
    }
}
