/*
 * Declares parsing of a file name into its components or an instrument id.
 */
namespace ReviewerServices.FtpServices;

public interface IUhhFilename
{
    string InstrumentId(string fileName);
    UhhFileNameComponents Parse(string fileName);
}
