/*
 * Declares an internal four-value enum of block kinds, numbered zero through three.
 */
namespace Validation;

internal enum BlockKind
{
    UpperA = 0,
    LowerA = 1,
    UpperB = 2,
    LowerB = 3
}
