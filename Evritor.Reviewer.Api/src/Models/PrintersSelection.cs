using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Api.Models;

public class PrintersSelection : ValidatedModel
{
    public List<Printer> Printers { get; set; }
    /// <summary>
    /// Only the name, Selected and ServerId are set, so Removed and Settings keep the domain type's
    /// defaults. A null Printers list makes Select throw.
    /// </summary>
    public List<Domain.Printer> ToDomainModel()
    {
        return Printers.Select(x => new Domain.Printer
        {
            PrinterName = x.PrinterName,
            Selected = x.Selected,
            ServerId = x.ServerId
        }).ToList();
    }

    /// <summary>
    /// Because this type is nested, Printer inside this class means this type rather than
    /// Models.Printer.
    /// </summary>
    public class Printer
    {
        [Required(ErrorMessage = "The printer name is required")]
        public string PrinterName { get; set; }
        public bool Selected { get; set; }
        [Required(ErrorMessage = "The Server ID is required")]
        public string ServerId { get; set; }
    }
}
