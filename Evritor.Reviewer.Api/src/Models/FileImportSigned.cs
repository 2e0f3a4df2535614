/*
 * Carries a collection of uploaded form files in a model derived from SignatureValidation.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;

namespace Evritor.Reviewer.Api.Models
{
    public class FileImportSigned: SignatureValidation
	{
		public ICollection<IFormFile> Files { get; set; }
	}
}
