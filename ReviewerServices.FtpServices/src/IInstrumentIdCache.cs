/*
 * Declares a string cache that maps a file name to an instrument id.
 */
namespace ReviewerServices.FtpServices;

public interface IInstrumentIdCache
{
    string GetFromCache(string fileName);
    void SetInCache(string fileName, string instrumentId);
}
