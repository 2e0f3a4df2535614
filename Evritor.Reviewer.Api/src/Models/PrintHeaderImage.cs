using System.ComponentModel.DataAnnotations;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Data;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;

[ExcludeFromCodeCoverage]
public class PrintHeaderImage : ValidatedModel
{
    /// <summary>
    /// The limit counts encoded characters, not bytes. In Base64, 4 characters carry 3 bytes, so
    /// 66500 characters decode to at most 66500 / 4 × 3 = 49875 bytes.
    /// </summary>
    [Required(ErrorMessage = "The image data is required")]
    [MaxLength(66500, ErrorMessage = "The image must not be longer than 66500 characters encoded")]
    public string EncodedImage { get; set; }

    /// <summary>
    /// The decode is attempted only to test whether it succeeds, and the bytes are discarded. Any
    /// exception gives false, and that covers a null EncodedImage as well as malformed Base64.
    /// </summary>
    internal bool IsBase64Encoded()
    {
        try
        {
            _ = Convert.FromBase64String(EncodedImage);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// The user name comes from currentUser, so the caller must pass a non-null user.
    /// </summary>
    internal Domain.PrintHeaderImage ToDomainModel(ReviewerUser currentUser)
    {
        return new Domain.PrintHeaderImage
        {
            EncodedImage = EncodedImage,
            UserName = currentUser.UserName
        };
    }
}
