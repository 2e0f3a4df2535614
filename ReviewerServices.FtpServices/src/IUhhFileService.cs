/*
 * Declares storage for UhhFile records keyed by instrument table id, directory and file name, with
 * per-location details that can be set with a size, read back or removed.
 */
using ReviewerServices.Data.Models;

namespace ReviewerServices.FtpServices;

public interface IUhhFileService
{
    Task<UhhFile> CreateAsync(Instrument instrument, string directory, string name);
    Task<UhhFile> CreateAsync(UhhFile uhhFile);
    Task<UhhFile?> GetAsync(int instrumentTableId, string instrumentDirectory, string fileName);
    Task<UhhFile?> Get(int instrumentTableId, string instrumentDirectory, string fileName);
    Task SaveChangesAsync();
    Task SetFileDetailsAsync(UhhFile uhhFile, string location, int size);
    Task<UhhFileDetail?> GetDetailsForLocationAsync(UhhFile uhhFile, string location);
    Task RemoveDetailsAsync(UhhFile uhhFile, string location);
}
