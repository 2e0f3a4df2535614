/*
 * Carries a single user id string and has no validation rules.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class ServiceQuery 
    {
        public string UId { get; set; }
    }
}
