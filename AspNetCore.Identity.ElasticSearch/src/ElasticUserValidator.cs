/*
 * Checks a user's name before it is accepted. A null user fails, and so does a blank name or one
 * under five characters. Each remaining name is checked character by character against a set that
 * depends on whether the login is external. Every failure carries code "1" and differs only in
 * description, and the first failing check is the one returned.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticUserValidator<TUser> : IUserValidator<TUser> where TUser : ElasticUser
    {
        public Task<IdentityResult> ValidateAsync(UserManager<TUser> manager, TUser user)
        {
            if (user == null)
                return Task.FromResult(IdentityResult.Failed(new IdentityError() { Code = "1", Description = $"User is null" }));
            // Length counts UTF-16 chars, so "abcd" fails here and "abcde" passes on to the
            // character checks.
            if ((string.IsNullOrWhiteSpace(user.UserName)) || user.UserName.Length < 5)
                return Task.FromResult(IdentityResult.Failed(new IdentityError() { Code = "1", Description = $"Username is too short" }));
            // External logins may also use a backslash besides letters, digits, underscore, hyphen
            // and period. Non-external names get no backslash.
            if (user.IsExternalLogin && !user.UserName.All(c => isPermittedSpecialCharacter(c)))
                return Task.FromResult(IdentityResult.Failed(new IdentityError() { Code = "1", Description = $"Username is invalid" }));
            if (!user.IsExternalLogin && !user.UserName.All(c => isPermittedExternalSpecialCharacter(c)))
                return Task.FromResult(IdentityResult.Failed(new IdentityError() { Code = "1", Description = $"Username is invalid" }));
            return Task.FromResult(IdentityResult.Success);
        }

        private bool isPermittedSpecialCharacter(char s)
        {
            string special = "_-.";
            return char.IsLetterOrDigit(s) || special.IndexOf(s) > -1 || s.Equals('\\');
        }

        private bool isPermittedExternalSpecialCharacter(char s)
        {
            string special = "_-.";
            return char.IsLetterOrDigit(s) || special.IndexOf(s) > -1;
        }
    }
}
