/*
 * Pairs a login outcome with the user's details, which may be null.
 */
using Garretor.User.Enums;

namespace Garretor.User.Entities.User;

public class LoginResult
{
    public LoginResultType LoginResultType { get; set; }
    public UserInfo? UserInfo { get; set; }
}
