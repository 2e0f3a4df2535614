/*
 * Mutable record of one batch phase: its number, name, start time and who acted.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer
{
	public class BatchPhase
	{
		public int PhaseNo { get; set; }
		public string? PhaseName { get; set; }
		
		public DateTime PhaseStartTime { get; set; }
		
		public string? ActionBy { get; set; }
	}
}
