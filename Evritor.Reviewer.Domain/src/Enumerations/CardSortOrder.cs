/*
 * Defines six card sort orders numbered 0 to 5, then gives each of them several alias names that
 * share the same integer, so an alias and its base order compare equal.
 */
namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// Values are implicit, so reordering changes their integers.
/// </summary>
public enum CardSortOrder
{
    /// <summary>
    /// The first member gets 0 and each next one adds one, so StartDateAscending is 0 and
    /// AlphanumericDescending is 5.
    /// </summary>
    StartDateAscending,
    StartDateDescending,
    EndDateAscending,
    EndDateDescending,
    AlphanumericAscending,
    AlphanumericDescending,

    /// <summary>
    /// Names the Reviewer data layer uses for the orders above.
    /// </summary>
    Asc_AlphabeticalOrder = AlphanumericAscending,
    /// <summary>
    /// An alias holds its base order's value, so converting a value to text may return any of the
    /// names that share it.
    /// </summary>
    Asc_DataEnd = EndDateAscending,
    Asc_DataStart = StartDateAscending,
    BatchEndtimeAscending = EndDateAscending,
    BatchEndtimeDescending = EndDateDescending,
    BatchName = AlphanumericAscending,
    BatchNameAscending = AlphanumericAscending,
    BatchNameDescending = AlphanumericDescending,
    BatchNameDsc = AlphanumericDescending,
    BatchStartAndName = AlphanumericAscending,
    BatchStartAndNameDescending = AlphanumericDescending,
    BatchtimeAscending = StartDateAscending,
    BatchtimeDescending = StartDateDescending,
    CardNameAscending = AlphanumericAscending,
    CardNameDescending = AlphanumericDescending,
    Desc_AlphabeticalOrder = AlphanumericDescending,
    Desc_DataEnd = EndDateDescending,
    Desc_DataStart = StartDateDescending,
    EndBatchAsc = EndDateAscending,
    EndBatchDsc = EndDateDescending,
    EndTimeAscending = EndDateAscending,
    EndTimeDescending = EndDateDescending,
    StartBatchAsc = StartDateAscending,
    StartBatchDsc = StartDateDescending,
    StartTimeAscending = StartDateAscending,
    StartTimeDescending = StartDateDescending
}
