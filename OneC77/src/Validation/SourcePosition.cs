namespace Validation;

/// <summary>
/// Line and column use one-based numbering.
/// </summary>
internal readonly record struct SourcePosition(int Line, int Column);
