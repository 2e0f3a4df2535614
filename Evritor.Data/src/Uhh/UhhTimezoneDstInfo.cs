namespace Evritor.Data.Uhh;

/// <summary>
/// Used to store information of the timezone/DST and language from the UHH file
/// </summary>
public class UhhTimezoneDstInfo
{
  /// <summary>
  /// Language and country read from the file; the initializer only silences nullable warnings, so
  /// they are set during parsing.
  /// </summary>
  public string Language { get; set; } = null!;

  public string CountryCode { get; set; } = null!;

  public int Offset { get; set; }

  public string StartRule { get; set; } = null!;

  public string EndRule { get; set; } = null!;

  /// <summary>
  /// True when the start and end rules should be applied to the offset.
  /// </summary>
  public bool UseDst { get; set; }
}
