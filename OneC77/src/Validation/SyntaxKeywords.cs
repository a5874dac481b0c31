namespace Validation;

/// <summary>
/// Built-in global procedures and functions that a module calls without declaring them.
/// </summary>
internal static class SyntaxKeywords
{
    /// <summary>
    /// The common built-ins, in Russian and English spelling, compared case-insensitively.
    /// </summary>
    public static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "Сообщить", "Message",
        "Предупреждение", "DoMessageBox",
        "Вопрос", "DoQueryBox",
        "СоздатьОбъект", "CreateObject",
        "Строка", "String",
        "Число", "Number",
        "Дата", "Date",
        "ТекущаяДата", "CurDate",
        "СокрЛП", "TrimAll",
        "СокрЛ", "TrimL",
        "СокрП", "TrimR",
        "Лев", "Left",
        "Прав", "Right",
        "Сред", "Mid",
        "Найти", "Find",
        "СтрЗаменить", "StrReplace",
        "СтрДлина", "StrLen",
        "Врег", "Upper",
        "Нрег", "Lower",
        "Окр", "Round",
        "Цел", "Int",
        "Макс", "Max",
        "Мин", "Min",
        "Формат", "Format",
        "ТипЗначения", "ValueType",
        "ПустоеЗначение", "EmptyValue",
    };

    /// <summary>
    /// The list above is not the whole built-in set, so calls it lacks are not raised to errors.
    /// </summary>
    public static bool IsComplete => false;
}
