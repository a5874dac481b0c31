namespace OneC77.Syntax;

/// <summary>
/// Ссылка на код
/// </summary>
/// <param name="Origin">Источник ссылки в коде</param>
public sealed record CodeReference(string Origin);
