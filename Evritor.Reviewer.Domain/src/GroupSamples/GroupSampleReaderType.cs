/*
 * What a group sample reader reads; Both is Message OR Sample, which equals 3.
 */
namespace Evritor.Reviewer.Domain.GroupSamples;

public enum GroupSampleReaderType
{
    Message = 1,
    Sample = 2,
    Both = Message | Sample
}
