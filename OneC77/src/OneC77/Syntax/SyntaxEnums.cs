/*
 * Declares enums for diagnostic severity, source encoding choice and syntax check mode, each
 * numbered from zero.
 */
namespace OneC77.Syntax;

public enum DiagnosticSeverity
{
    Error = 0,
    Warning = 1,
    Info = 2
}

public enum SourceEncoding
{
    Auto = 0,
    Windows1251 = 1,
    Utf8 = 2
}

public enum SyntaxCheckMode
{
    Module = 0,
    Procedure = 1,
    Fragment = 2,
    Corpus = 3
}
