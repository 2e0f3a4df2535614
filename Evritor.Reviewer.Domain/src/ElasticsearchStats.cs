/*
 * Snapshot of server load at a time: process and OS CPU percentages, and heap used and maximum in
 * bytes held as doubles.
 */
namespace Evritor.Reviewer.Domain
{
    public class ElasticsearchStats
    {
        public System.DateTime Timastamp { get; set; }
        public int Cpu_percent { get; set; }
        public int Os_Cpu_Percent { get; set; }
        public double Heap_used_in_bytes { get; set; }
        public double Heap_max_in_bytes { get; set; }
    }
}
