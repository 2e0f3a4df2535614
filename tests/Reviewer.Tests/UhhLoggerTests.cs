using System.Text;
using Evritor.Reviewer.UhhLogger;
using Xunit;

namespace Reviewer.Tests;

[Collection("web service")]
public class UhhLoggerTests
{
    [Fact]
    public void AuditMessageIsWrittenToTheGroupsUhhFile()
    {
        string dir = Path.Combine(Path.GetTempPath(), "uhhlog-" + Guid.NewGuid().ToString("N"));
        try
        {
            using (var logger = new UhhLogger(dir))
            {
                Assert.True(logger.LogMessage("Audit", "admin logged in", 0, DateTime.Now));
            }

            string file = Assert.Single(Directory.GetFiles(dir, "Audit~~*.uhh"));
            byte[] content = File.ReadAllBytes(file);
            // Records start with the FE marker, and the message text is stored as UTF-16, high byte first.
            Assert.Equal(0xFE, content[0]);
            byte[] text = Encoding.BigEndianUnicode.GetBytes("admin logged in");
            Assert.True(content.AsSpan().IndexOf(text) > 0);
            // The file context is saved beside it, encrypted.
            Assert.Single(Directory.GetFiles(dir, "Audit_*.dat"));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
