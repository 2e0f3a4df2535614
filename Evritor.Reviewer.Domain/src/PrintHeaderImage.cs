/*
 * A header image held as an encoded string, with its uploading user and upload time.
 */
using System;

namespace Evritor.Reviewer.Domain
{
    public class PrintHeaderImage
    {
        public string EncodedImage { get; set; } = null!;
        public string UserName { get; set; } = null!;
        public DateTime Uploaded { get; set; }
    }
}
