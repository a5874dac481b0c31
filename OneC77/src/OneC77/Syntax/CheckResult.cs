using System;
using System.Collections.Generic;

namespace OneC77.Syntax;

/// <summary>
/// Результат проверки
/// </summary>
/// <param name="IsSyntaxValid">true если синтаксис кода корректный, false в противном случае.</param>
/// <param name="IsContextValid">true если контекст кода корректный, false в противном случае.</param>
/// <param name="Diagnostics">Диагностики. Список предупреждений и ошибок, возникающих при проверке кода.</param>
/// <param name="UnresolvedReferences">Перечень ссылок, которые не удалось разрешить в контексте.</param>
public sealed record CheckResult(
    bool IsSyntaxValid,
    bool? IsContextValid,
    IReadOnlyList<Diagnostic> Diagnostics,
    IReadOnlyList<UnresolvedReference> UnresolvedReferences);
