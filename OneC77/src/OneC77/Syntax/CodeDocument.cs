namespace OneC77.Syntax;

/// <summary>
/// Код с указанием его источника
/// </summary>
/// <param name="Text">Код</param>
/// <param name="Origin">Источник кода (например, абсолютный путь к файлу)</param>
/// <param name="Context">Контекст проверки кода.</param>
public sealed record CodeDocument(string Text, string Origin, ValidationContext? Context = null);
