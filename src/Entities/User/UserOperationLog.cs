/*
 * An Entity holding one operation log row as nullable strings; the role is stored as text, not as
 * a RoleType.
 */
using Garretor.Entities;

namespace Garretor.User.Entities.User
{
    public class UserOperationLog : Entity
    {
        public string? UserName { get; set; }
        public string? DicName { get; set; }
        public string? Role { get; set; }
        public string? OperateMachine { get; set; }
        public string? UserOperation { get; set; }

    }
}
