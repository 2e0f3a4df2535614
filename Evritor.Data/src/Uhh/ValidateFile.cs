using System;
using System.IO;

namespace Evritor.Data.Uhh;

/// <summary>
/// Checks whether a stream and file name look like a UHH archive before any records are decoded.
/// </summary>
public class ValidateFile
{
  public bool IsUhh(UhhArchiveStream uhhArchiveStream, string fileName)
  {
    if (uhhArchiveStream == null)
    {
      return false;
    }

    // The extension is checked before the stream so a wrongly named file consumes no bytes.
    if (!ExtensionIsUhh(fileName))
    {
      return false;
    }

    // This reads from the current stream position, so the stream must be at the start of the file.
    return FileStartsWithUhhIdentifier(uhhArchiveStream);
  }

  /// <summary>
  /// Validates that the uhh file is valid by ensuring that there is at least
  /// one START record present
  /// </summary>
  /// <param name="uhhArchiveStream"></param>
  /// <param name="fileName"></param>
  public void IsValidUhhFile(UhhArchiveStream uhhArchiveStream, string fileName)
  {
    // Unlike IsUhh, a null stream here is an error rather than a false result.
    if (uhhArchiveStream == null)
    {
      throw new ArgumentNullException(nameof(uhhArchiveStream));
    }

    UhhDataValidator uhhDataValidator = new();
    // The whole stream is consumed, so it must be rewound or reopened before records are decoded.
    while (!uhhArchiveStream.IsEndOfStream())
    {
      uint currentValue = uhhArchiveStream.ReadNext();
      // Only record identifiers go through the state machine; plain data bytes are skipped.
      if (IsMetabyte(currentValue))
      {
        uhhDataValidator.IsTransitionValid(currentValue);
      }
    }

    // A state still at its default value after the whole file means no START record was accepted.
    if (uhhDataValidator.CurrentFsmState == default)
    {
      throw new RecordedDataFileInvalidException(FormattableString.Invariant($"No start record found in file '{fileName}'"));
    }
  }

  private bool IsMetabyte(uint recordId)
  {
    // Values above one byte are record identifiers; 0x00 to 0xFF are data.
    return recordId > 0xFF;
  }

  /// <summary>
  /// UHH files start with 0xFE, 0x00, 0x55, 0x48, 0x48, 0x00 so check first.
  /// </summary>
  /// <param name="uhhStream">The UHH stream.</param>
  /// <returns></returns>
  private bool FileStartsWithUhhIdentifier(UhhArchiveStream uhhStream)
  {
    // The six header bytes are always read with &= rather than stopping at the first mismatch, so
    // the stream advances exactly six bytes either way.
    bool fileIsUhhValid = uhhStream.RawReadByte() == 0xFE;
    fileIsUhhValid &= uhhStream.RawReadByte() == 0x00;
    byte[] uhh = { 0x55, 0x48, 0x48, 0x00 };
    foreach (byte b in uhh)
    {
      fileIsUhhValid &= uhhStream.RawReadByte() == b;
    }

    return fileIsUhhValid;
  }

  private bool ExtensionIsUhh(string fileName)
  {
    string extension = Path.GetExtension(fileName);
    // Case-insensitive, so ".UHH" also passes; a name without an extension gives an empty string
    // and fails.
    return extension != null && extension.ToLowerInvariant() == ".uhh";
  }
}
