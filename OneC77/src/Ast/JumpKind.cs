/*
 * Declares an internal enum in the Ast namespace with no members.
 */
namespace Ast
{
    internal enum JumpKind
    {
    }
}
