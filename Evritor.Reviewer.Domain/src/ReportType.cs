/*
 * Report kinds: end of batch, scheduled or saved, valued 0 to 2.
 */
namespace Evritor.Reviewer.Domain;

public enum ReportType { EndOfBatch, ScheduledReport, SavedReport }
