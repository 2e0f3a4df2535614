/*
 * Validates a candidate password against the identity settings, which are fetched from the options
 * store on every call. The checks run in a fixed order: length, digits, lowercase, uppercase,
 * non-alphanumeric characters, then reuse of recent hashes. The first failing rule returns a
 * single error, so later rules are not reported.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticPasswordValidator<TUser, TRole> : IPasswordValidator<TUser>
        where TUser : ElasticUser where TRole : ElasticRole
    {
        private readonly ElasticIdentityOptionsStore<TUser, TRole> _option;

        public ElasticPasswordValidator(ElasticIdentityOptionsStore<TUser, TRole> option)
        {
            _option = option;
        }

        public async Task<IdentityResult> ValidateAsync(UserManager<TUser> manager, TUser user, string password)
        {
            var options = await _option.GetAsync().ConfigureAwait(false);

            // Length counts UTF-16 characters. With RequiredLength 12, "abc123" (length 6) fails
            // here.
            if (password.Length < options.Password.RequiredLength)
            {
                return IdentityResult.Failed(new IdentityError()
                {
                    Code = "PasswordLength",
                    Description =
                        $"Password must contain at least {options.Password.RequiredLength} characters."
                });
            }

            // Example: with RequireDigit 2, "password1word" contains one digit and fails.
            if (options.Password.RequireDigit > 0)
            {
                var res = password.Count(char.IsDigit);
                if (res < options.Password.RequireDigit)
                {
                    return IdentityResult.Failed(new IdentityError()
                    {
                        Code = "PasswordDigit",
                        Description = $"Password must contain at least {options.Password.RequireDigit} digit."
                    });
                }
            }

            if (options.Password.RequireLowercase > 0)
            {
                var res = password.Count(char.IsLower);
                if (res < options.Password.RequireLowercase)
                {
                    return IdentityResult.Failed(new IdentityError()
                    {
                        Code = "PasswordLower",
                        Description = $"Password must contain at least {options.Password.RequireLowercase} lowercase characters."
                    });
                }
            }

            if (options.Password.RequireUppercase > 0)
            {
                var res = password.Count(char.IsUpper);
                if (res < options.Password.RequireUppercase)
                {
                    return IdentityResult.Failed(new IdentityError()
                    {
                        Code = "PasswordUpper",
                        Description = $"Password must contain at least {options.Password.RequireUppercase} uppercase character."
                    });
                }
            }

            if (options.Password.RequireNonAlphanumeric > 0)
            {
                // Any character that is neither a letter nor a digit counts, including spaces.
                // "P@ss w0rd" counts 2 (the @ and the space).
                var res = password.Count(c => !char.IsLetterOrDigit(c));
                if (res < options.Password.RequireNonAlphanumeric)
                {
                    return IdentityResult.Failed(new IdentityError()
                    {
                        Code = "PasswordNonAlphaNumeric",
                        Description =
                            $"Password must contain at least {options.Password.RequireNonAlphanumeric} non alphanumeric character."
                    });
                }
            }

            // Example: with PasswordHistoryStore 3 and five stored hashes, only the three with the
            // newest dates are checked.
            if ((options.Password.PasswordHistoryStore > 0) &&
                user.Passwords != null &&
                (user.Passwords.Count > 0))
            {
                // Only test the most recent PasswordHistoryStore passwords
                var pwdList = user.Passwords.OrderByDescending(x => x.Date)
                    .Select(x => x.PasswordHash)
                    .Take(options.Password.PasswordHistoryStore).ToList();

                // A hasher with default options verifies the candidate against each selected hash;
                // the first match fails validation.
                var hasher = new PasswordHasher<TUser>();
                if (pwdList.Any(x =>
                        hasher.VerifyHashedPassword(user, x, password) == PasswordVerificationResult.Success))
                {
                    return IdentityResult.Failed(new IdentityError()
                    {
                        Code = "CantReuseOldPassword",
                        Description =
                            $"You cannot select one of your {options.Password.PasswordHistoryStore} previous passwords."
                    });
                }
            }


            return IdentityResult.Success;
        }
    }
}
