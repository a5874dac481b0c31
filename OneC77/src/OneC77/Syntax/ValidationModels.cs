namespace OneC77.Syntax;

/// <summary>Describes a tabular section available through a dotted identifier.</summary>
/// <param name="Name">Case-insensitive 1C identifier of the tabular section.</param>
/// <param name="Columns">Case-insensitive columns available inside the tabular section.</param>
public sealed record TablePartContract(
    string Name,
    IReadOnlyList<string> Columns);

/// <summary>Carries caller-authored identifier context into validation.</summary>
public sealed record ValidationContext
{
    /// <summary>Authoritative object kind when known; otherwise an honest lack-of-context marker.</summary>
    public string ObjectKind { get; init; } = "unknown";

    /// <summary>Authoritative object name when known; otherwise an honest lack-of-context marker.</summary>
    public string ObjectName { get; init; } = "unknown";

    /// <summary>Active form name, such as "Форма", when known.</summary>
    public string? FormName { get; init; }

    /// <summary>Module or form variables available in the active scope.</summary>
    public IReadOnlyList<string> Variables { get; init; } = Array.Empty<string>();

    /// <summary>Attributes declared directly on the form.</summary>
    public IReadOnlyList<string> FormAttributes { get; init; } = Array.Empty<string>();

    /// <summary>Attributes declared on the object itself.</summary>
    public IReadOnlyList<string> ObjectAttributes { get; init; } = Array.Empty<string>();

    /// <summary>Tabular sections and their known columns.</summary>
    public IReadOnlyList<TablePartContract> TableParts { get; init; } = Array.Empty<TablePartContract>();

    /// <summary>Visible local or imported procedure names.</summary>
    public IReadOnlyList<string> Procedures { get; init; } = Array.Empty<string>();

    /// <summary>Visible global procedure names.</summary>
    public IReadOnlyList<string> GlobalProcedures { get; init; } = Array.Empty<string>();

    /// <summary>Visible global configuration objects/metadata references.</summary>
    public IReadOnlyList<string> MetadataObjects { get; init; } = Array.Empty<string>();

    /// <summary>Visible external component contracts.</summary>
    public IReadOnlyList<ExternalComponentContract> ExternalComponents { get; init; } = Array.Empty<ExternalComponentContract>();

    /// <summary>Caller-asserted completeness. Missing context avoids false unresolved-reference findings.</summary>
    public ContextCompleteness Completeness { get; init; } = ContextCompleteness.Partial;
}

/// <summary>Request for deterministic identifier validation over a module or BSL fragment.</summary>
/// <param name="Text">1C module text or fragment.</param>
/// <param name="Mode">Whether <paramref name="Text"/> is to be validated as code or naming-only query text.</param>
/// <param name="Context">Caller supplied identifier universes.</param>
public sealed record CheckRequest(
    string Text,
    CheckMode Mode,
    ValidationContext Context);

/// <summary>Portable diagnostic emitted by identifier validation.</summary>
/// <param name="Code">Stable diagnostic code.</param>
/// <param name="Severity">Severity level of the diagnostic.</param>
/// <param name="Message">Human-readable explanation.</param>
/// <param name="Line">1-based source line.</param>
/// <param name="Column">0-based UTF-16 column.</param>
/// <param name="Offset">0-based UTF-16 absolute offset.</param>
/// <param name="Length">Identifier length.</param>
/// <param name="Token">Verbatim identifier text.</param>
/// <param name="Origin">Reserved tool-specific origin string; null by default.</param>
public sealed record Diagnostic(
    string Code,
    DiagnosticSeverity Severity,
    string Message,
    int Line,
    int Column,
    int Offset,
    int Length,
    string Token,
    string? Origin = null);

/// <summary>
/// Compatibility unresolved identifier. Prefer <see cref="OneC77.Syntax.Diagnostic"/> for the full portable contract.
/// </summary>
/// <param name="Name">Verbatim identifier text.</param>
/// <param name="Kind">Conservative syntactic identifier role.</param>
/// <param name="Line">1-based source line.</param>
/// <param name="Column">0-based UTF-16 column.</param>
/// <param name="Offset">0-based UTF-16 absolute offset.</param>
/// <param name="Token">Token spelling as written in source.</param>
/// <param name="Code">Diagnostic code; UNR001 by default.</param>
public sealed record UnresolvedReference(
    string Name,
    UnresolvedReferenceKind Kind,
    int Line,
    int Column,
    int Offset,
    string Token,
    string Code = "UNR001");
