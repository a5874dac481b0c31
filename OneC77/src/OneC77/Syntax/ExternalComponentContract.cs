/*
 * Immutable record holding a component's name and the names of its methods and properties.
 */
using System.Collections.Generic;

namespace OneC77.Syntax;

public sealed record ExternalComponentContract(
    string Name,
    IReadOnlyList<string> Methods,
    IReadOnlyList<string> Properties);
