/*
 * Channel input and output kinds; Boolean has the same value as DigitalIn, and Unknown is
 * int.MaxValue.
 */
namespace Evritor.Reviewer.Domain.Enumerations;

public enum ChannelSubType
{
    AnalogueIn = 0,
    DigitalIn = 1,
    NetworkAnalogueIn = 2,
    NetworkDigitalIn = 3,
    AnalogueOut = 4,
    DigitalOut = 5,
    Boolean = DigitalIn,
    Mono = 7,
    BooleanFloat = 8,
    Unknown = int.MaxValue
}
