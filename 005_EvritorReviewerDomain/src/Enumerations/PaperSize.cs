namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// A4 is 0 and A3 is 1. Letter is 2 and Ledger is 4, so 3 is unassigned.
/// </summary>
public enum PaperSize
{
    A4,
    A3,
    Letter = 2,
    Ledger = 4
}
