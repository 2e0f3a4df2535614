/*
 * Declares instrument persistence and lookup: create, read by table id or by instrument id, write,
 * list all and save, plus building InstrumentInfo from a file stream or a file name.
 */
using ReviewerServices.Data.Models;

namespace ReviewerServices.FtpServices;

public interface IInstrumentService
{
    Task<Instrument> CreateAsync(FtpServerGroup group, string name, int instrumentId, string directory, string instrumentType);
    Task<Instrument?> ReadAsync(int id);
    Task<Instrument?> FindByInstrumentIdAsync(int id);
    Task WriteAsync(Instrument instrument);
    Task SaveChangesAsync();
    Task<IEnumerable<Instrument>> GetAllAsync();
    /// <summary>
    /// fromNewInstrument is optional and defaults to false.
    /// </summary>
    Task<InstrumentInfo> GetInstrumentInfo(System.IO.BinaryReader uhhDataStream, string uhhFileName, bool fromNewInstrument = false);
    Task<InstrumentInfo> GetInstrumentInfo(string uhhFileName);
    Task<List<int>> GetDeletedAsync(int instrumentId, string netAddress);
}
