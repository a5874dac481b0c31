namespace Ast
{
    internal enum ShortCode
    {
    }
}
