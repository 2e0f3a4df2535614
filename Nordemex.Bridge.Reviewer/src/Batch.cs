/*
 * Mutable data holder for one batch: its name, start and end times, who started and stopped it,
 * field lists, phases and a completion flag.
 */
namespace Nordemex.Bridge.Reviewer;

public class Batch
{
	public string? BatchName { get; set; } 
	public DateTime BatchStart { get; set; }
	public DateTime BatchEnd { get; set; }
	public string? StartActionBy { get; set; }
	public string? StopActionBy { get; set; }
	public List<string>? FieldData { get; set; }
	public List<string>? FieldDescriptors { get; set; }
	public List<BatchPhase>? BatchPhases { get; set; }
	public bool Completed { get; set; }
}
