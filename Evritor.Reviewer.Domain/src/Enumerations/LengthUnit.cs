/*
 * The two length units, millimetre and inch, valued 0 and 1.
 */
namespace Evritor.Reviewer.Domain.Enumerations;

public enum LengthUnit { Millimeter, Inch }
