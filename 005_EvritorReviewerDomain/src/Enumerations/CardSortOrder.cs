namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// Values are implicit, so reordering changes their integers.
/// </summary>
public enum CardSortOrder
{
    StartDateAscending,
    StartDateDescending,
    EndDateAscending,
    EndDateDescending,
    AlphanumericAscending,
    AlphanumericDescending,

    /// <summary>
    /// Names the Reviewer data layer uses.
    /// </summary>
    Asc_AlphabeticalOrder = 6,
    Asc_DataEnd = 7,
    Asc_DataStart = 8,
    BatchEndtimeAscending = 9,
    BatchEndtimeDescending = 10,
    BatchName = 11,
    BatchNameAscending = 12,
    BatchNameDescending = 13,
    BatchNameDsc = 14,
    BatchStartAndName = 15,
    BatchStartAndNameDescending = 16,
    BatchtimeAscending = 17,
    BatchtimeDescending = 18,
    CardNameAscending = 19,
    CardNameDescending = 20,
    Desc_AlphabeticalOrder = 21,
    Desc_DataEnd = 22,
    Desc_DataStart = 23,
    EndBatchAsc = 24,
    EndBatchDsc = 25,
    EndTimeAscending = 26,
    EndTimeDescending = 27,
    StartBatchAsc = 28,
    StartBatchDsc = 29,
    StartTimeAscending = 30,
    StartTimeDescending = 31
}
