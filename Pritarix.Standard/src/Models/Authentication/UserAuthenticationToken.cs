/*
 * Plain data holders: a token string paired with a UserInfo that carries the user's identifier,
 * with no validation or behaviour of their own.
 */
namespace Pritarix.Standard.Models.Authentication
{
    /// <summary>
    /// User performing action informaiton
    /// </summary>
    public class UserInfo
    {
        public string UserId { get; set; }
    }

    /// <summary>
    /// Authentication information for a user, or an arbitrary string identifier
    /// </summary>
    public class UserAuthenticationToken
    {
        public UserInfo User { get; set; }

        public string AuthenticationToken { get; set; }
    }
}
