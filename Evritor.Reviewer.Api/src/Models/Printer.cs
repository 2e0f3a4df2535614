using System.Diagnostics.CodeAnalysis;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models;

[ExcludeFromCodeCoverage]
public class Printer
{
    /// <summary>
    /// This is tagged with Payload under the name "printerName".
    /// </summary>
    [Payload("printerName")]
    public string PrinterName { get; set; }

    public bool Selected { get; set; }

    public string ServerId { get; set; }

    public bool Removed { get; set; }
    public string Settings { get; set; }

    internal Domain.Printer ToDomainModel()
    {
        return new Domain.Printer
        {
            PrinterName = PrinterName,
            Selected = Selected,
            ServerId = ServerId,
            Removed = Removed,
            Settings = Settings,
        };
    }
}
