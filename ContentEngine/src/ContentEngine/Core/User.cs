/*
 * Declares User and UserRole as classes with no members.
 */
using ContentEngine.Core.Assets;
using ContentEngine.Core.Interfaces;
using ContentEngine.Core.Queries;
using ContentEngine.Core.References;

namespace ContentEngine.Core
{
    public class User
    {
    }

    public class UserRole
    {
    }
}
