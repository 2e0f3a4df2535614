/*
 * Signed request wrapper whose payload object is a list of Models.Printer, the outer type and not
 * the nested selection type.
 */
using System.Collections.Generic;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    public class PrintersSigned : SignatureValidation
    {
        [PayloadObject]
        public List<Printer> Printers { get; set; }
    }
}
