/*
 * Decides whether a user counts as confirmed. A null user is not confirmed, a user with no email
 * or an empty address is confirmed, and otherwise the email's own Confirmed flag decides.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticUserConfirmator<TUser> : IUserConfirmation<TUser> where TUser : ElasticUser
    {
        public Task<bool> IsConfirmedAsync(UserManager<TUser> manager, TUser user)
        {
            if (user == null)
                return Task.FromResult(false);
            if (user.Email == null || string.IsNullOrEmpty(user.Email.Value))
                return Task.FromResult(true);

            if (user.Email.Confirmed)
                return Task.FromResult(true);

            return Task.FromResult(false);
        }
    }
}
