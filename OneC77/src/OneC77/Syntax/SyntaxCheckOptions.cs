using System.Runtime.CompilerServices;
using System.Text;

namespace OneC77.Syntax;

/// <summary>
/// Configures syntax-check execution independently of the individual member being checked.
/// </summary>
/// <remarks>
/// This record deliberately exposes neither tokenizer nor parser internals, preserving one-way ownership in the facade.
/// Pipeline changes must preserve diagnostic order, limits, and module/procedure parser mode semantics.
/// </remarks>
public sealed record SyntaxCheckOptions(
    SourceEncoding Encoding = SourceEncoding.Auto,
    bool StopAfterFirstError = false,
    int MaxDiagnostics = 0);
