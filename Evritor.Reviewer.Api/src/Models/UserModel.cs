/*
 * Maps user records between the stored ReviewerUser type and the API. The constructor copies every
 * listed field from a ReviewerUser. ToReviewerUser writes only a subset back onto an existing or a
 * new ReviewerUser. MustChangePassword is computed on each read from PasswordNeverExpires and
 * ChangePasswordDate.
 */
using System;
using System.Collections.Generic;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Data;

namespace Evritor.Reviewer.Api.Models;

public class UserModel
{
    /// <summary>
    /// A null user leaves all properties at their defaults. Groups and Sites take the same list
    /// instances as the user, so a change made through either object shows in both.
    /// </summary>
    public UserModel(ReviewerUser user)
    {
        if (user != null)
        {
            this.Id = user.Id;
            this.UserName = user.UserName;
            this.Normalized = user.Normalized;
            this.Email = user.Email;
            this.PhoneNumber = user.PhoneNumber;
            this.IsTwoFactorEnabled = user.IsTwoFactorEnabled;
            this.IsLockoutEnabled = user.IsLockoutEnabled;
            this.IsLocked = user.IsLocked;
            this.SetPasswordDate = user.SetPasswordDate;
            this.ChangePasswordDate = user.ChangePasswordDate;
            this.IsSuperAdmin = user.IsSuperAdmin;
            this.IsAutologin = user.IsAutologin;
            this.IsExternalLogin = user.IsExternalLogin;
            this.Groups = user.Groups;
            this.Sites = user.Sites;
            this.PasswordNeverExpires = user.PasswordNeverExpires;
            this.Retired = user.Retired;
            this.Deleted = user.Deleted;
            this.RetirementDate = user.RetirementDate;
        }
    }

    public string Id { get; set; }

    public string UserName { get; set; }

    public string Normalized { get; set; }

    public ElasticConfirmation Email { get; set; }

    public ElasticConfirmation PhoneNumber { get; set; }

    public bool IsTwoFactorEnabled { get; set; }

    public bool IsLockoutEnabled { get; set; }

    public bool IsLocked { get; set; }

    public bool Deleted { get; set; }

    public bool Retired { get; set; }

    public DateTime? RetirementDate { get; set; }

    public DateTimeOffset? SetPasswordDate { get; set; }

    public DateTimeOffset? ChangePasswordDate { get; set; }

    public bool IsSuperAdmin { get; set; }

    public bool IsAutologin { get; set; }

    public bool IsExternalLogin { get; set; }

    public List<ElasticUserRoleGroup> Groups { get; set; }

    public List<ElasticUserSiteOption> Sites { get; set; }

    /// <summary>
    /// Returns false when the password never expires and ChangePasswordDate holds a real date.
    /// Otherwise it is true only if ChangePasswordDate is set and earlier than now. For example,
    /// with never-expires set and a date of DateTimeOffset.MinValue, the first branch is skipped
    /// and MinValue is before now, so the result is true. A null date gives false.
    /// </summary>
    public bool MustChangePassword => (PasswordNeverExpires && ChangePasswordDate.HasValue && ChangePasswordDate.Value != DateTimeOffset.MinValue) ? false : (ChangePasswordDate.HasValue && ChangePasswordDate < DateTime.Now);

    public bool PasswordNeverExpires { get; set; }

    /// <summary>
    /// The user argument must not be null, or the first assignment throws. SetPasswordDate,
    /// ChangePasswordDate, IsSuperAdmin, IsAutologin and IsExternalLogin are not written, so an
    /// existing reviewerUser keeps them and a new one gets defaults.
    /// </summary>
    public static ReviewerUser ToReviewerUser(ReviewerUser reviewerUser, UserModel user)
    {
        if (reviewerUser == null) { reviewerUser = new ReviewerUser(); }

        reviewerUser.Id = user.Id;
        reviewerUser.UserName = user.UserName;
        reviewerUser.Normalized = user.Normalized;
        reviewerUser.Email = user.Email;
        reviewerUser.PhoneNumber = user.PhoneNumber;
        reviewerUser.IsTwoFactorEnabled = user.IsTwoFactorEnabled;
        reviewerUser.IsLockoutEnabled = user.IsLockoutEnabled;
        reviewerUser.IsLocked = user.IsLocked;
        reviewerUser.Groups = user.Groups;
        reviewerUser.Sites = user.Sites;
        reviewerUser.PasswordNeverExpires = user.PasswordNeverExpires;
        reviewerUser.Retired = user.Retired;
        reviewerUser.Deleted = user.Deleted;
        reviewerUser.RetirementDate = user.RetirementDate;

        return reviewerUser;
    }
}
