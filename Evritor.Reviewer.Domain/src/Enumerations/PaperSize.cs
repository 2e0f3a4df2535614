namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// A4 is 0 and A3 is 1. Letter is 2, Tabloid is 3 and Ledger is 4.
/// </summary>
public enum PaperSize
{
    A4,
    A3,
    Letter = 2,
    Tabloid = 3,
    Ledger = 4,
    A4Landscape = 5,
    LetterLandscape = 6
}
