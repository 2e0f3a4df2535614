/*
 * Whether a chart shift button replaces the view or adds to it.
 */
namespace Evritor.Reviewer.Domain.Enumerations;

public enum ChartShiftButtonFunction
{
    ShiftView = 0,
    AddToView = 1
}
