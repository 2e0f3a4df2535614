/*
 * Pairs an open BinaryReader with the file name it reads; both are set only by the constructor.
 */
using System.Reflection.PortableExecutable;

namespace ReviewerServices.FtpServices
{
    public class ReaderAndName
    {
        public ReaderAndName(string filename, BinaryReader reader)
        {
            this.Reader = reader;
            this.Filename = filename;
        }

        public BinaryReader Reader { get; private set; }
        public string Filename { get; private set; }
    }
}
