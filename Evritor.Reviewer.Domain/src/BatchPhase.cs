/*
 * Plain record of one batch phase: its number, name, start time and acting user.
 */
using System;

namespace Evritor.Reviewer.Domain
{
    public class BatchPhase
    {
        public DateTime PhaseStartTime { get; set; }
        public string ActionBy { get; set; } = null!;
        public string PhaseName { get; set; } = null!;
        public int PhaseNo { get; set; }
    }
}
