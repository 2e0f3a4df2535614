/*
 * Holds a Uid string and a numeric ServerId for one server.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models;

public class StartStopServerModel
{
    public string Uid { get; set; }
    public int ServerId { get; set; }
}
