/*
 * Immutable records carry parser check results: positioned diagnostics, a validity flag with its
 * diagnostics, a parsed module with that result, and routine declarations and calls gathered for
 * order analysis.
 */
using System.Collections.Generic;

namespace OneC77.Syntax;

/// <summary>
/// Syntax diagnostic emitted by file-only parser checks.
/// </summary>
public sealed record SyntaxDiagnostic(
    string Code,
    DiagnosticSeverity Severity,
    string Message,
    string FilePath,
    int Line,
    int Column,
    int Offset,
    int Length,
    string Token);

/// <summary>
/// The record does not itself check that IsValid agrees with the diagnostics list.
/// </summary>
public sealed record SyntaxCheckResult(
    bool IsValid,
    IReadOnlyList<SyntaxDiagnostic> Diagnostics);

public sealed record ParsedModuleResult(
    SyntaxCheckResult Syntax,
    Generated.OneC77Parser.ModuleContext Module);

/// <summary>
/// Kind is an unconstrained string.
/// </summary>
public sealed record RoutineDeclaration(
    string Name,
    string Kind,
    bool IsForwardDeclaration,
    int StartOffset,
    int Line,
    int Column);

public sealed record RoutineCall(
    string Name,
    int Offset,
    int Line,
    int Column);

/// <summary>
/// Keeps the syntax-validity flag beside the collected declarations, calls and diagnostics.
/// </summary>
public sealed record RoutineOrderAnalysis(
    bool IsSyntaxValid,
    IReadOnlyList<RoutineDeclaration> Declarations,
    IReadOnlyList<RoutineCall> Calls,
    IReadOnlyList<SyntaxDiagnostic> Diagnostics);
