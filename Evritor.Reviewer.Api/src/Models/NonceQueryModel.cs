/*
 * Query model that carries only the Uuid used when requesting a nonce.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Common;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;

[ExcludeFromCodeCoverage]
public class NonceQueryModel
{
    public string Uuid { get; set; }
}
