/*
 * Signed request carrying a SyslogConfig, with no validation attributes on it.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;

namespace Evritor.Reviewer.Api.Models;

public class SyslogConfigSigned : SignatureValidation
{
    public SyslogConfig Config { get; set; }
}
