/*
 * Exercises SyntaxChecker's public entry points end to end: text and file checks, single-routine
 * mode, the parse tree, routine order, context checks by completeness and documents from a
 * provider. It also covers NativeOracleClassifier. A shared sample module is the valid input, and
 * a copy with one block end removed is the failing input for both text and file checks.
 */
using System.Text;
using OneC77.Syntax;
using StringData;

namespace OneC77.Tests;

/// <summary>One test a job, through the public entry.</summary>
public class SyntaxCheckerTests
{
    /// <summary>
    /// Covers a global variable, an exported procedure, Знач and default parameters, If, While, For
    /// and Try. It also has a string continued on a pipe line after a comment line. The module is
    /// expected to check clean.
    /// </summary>
    private const string Module = """
        Перем Итог;

        Процедура Показать(Текст) Экспорт
            Сообщить(Текст);
        КонецПроцедуры

        Функция Сумма(Знач А, Б = 0)
            Если А > 0 Тогда
                Итог = А;
            КонецЕсли;
            Пока Б < 10 Цикл
                Б = Б + 1;
            КонецЦикла;
            Для Н = 1 По 3 Цикл
                Попытка
                    Показать("раз
                    // между частями
                    |два");
                Исключение
                    Итог = 0;
                КонецПопытки;
            КонецЦикла;
            Возврат А + Б;
        КонецФункции

        Показать(Сумма(1, 2));
        """;

    private static readonly string BrokenModule = Module.Replace("    КонецЕсли;\n", string.Empty);

    [Fact]
    public void ModuleIsValidAndAMissingBlockEndIsReported()
    {
        Assert.True(SyntaxChecker.Check(Module, "m.txt").IsValid);

        var result = SyntaxChecker.Check(BrokenModule, "m.txt");

        var diagnostic = Assert.Single(result.Diagnostics);
        Assert.Equal(StringTable.DecodedText4(), diagnostic.Code);
        Assert.Equal((23, 1), (diagnostic.Line, diagnostic.Column));
    }

    [Fact]
    public void ProcedureModeChecksOneRoutine()
    {
        Assert.True(SyntaxChecker.Check("Функция Ф(А)\nВозврат А;\nКонецФункции", "f", SyntaxCheckMode.Procedure).IsValid);

        var noHeader = SyntaxChecker.Check("А = 1;", "f", SyntaxCheckMode.Procedure);
        var trailing = SyntaxChecker.Check("Процедура П()\nКонецПроцедуры\nА = 1;", "f", SyntaxCheckMode.Procedure);

        Assert.Equal(StringTable.DecodedText2(), Assert.Single(noHeader.Diagnostics).Message);
        Assert.Equal((StringTable.DecodedText3(), 3), (Assert.Single(trailing.Diagnostics).Message, trailing.Diagnostics[0].Line));
    }

    [Fact]
    public void CheckFileReadsWindows1251AndUtf8UnderAuto()
    {
        // Code page 1251 is not available from Encoding.GetEncoding on .NET until this provider is
        // registered.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        foreach (var encoding in new[] { Encoding.GetEncoding(1251), new UTF8Encoding(false) })
        {
            var path = Path.GetTempFileName();
            // UTF-8 is written without a byte order mark, yet CheckFile must give the same single
            // diagnostic, with token and path, for both encodings.
            File.WriteAllText(path, BrokenModule, encoding);

            var diagnostic = Assert.Single(SyntaxChecker.CheckFile(path).Diagnostics);

            Assert.Equal(("КонецФункции", path), (diagnostic.Token, diagnostic.FilePath));
            File.Delete(path);
        }
    }

    [Fact]
    public void ParseModuleHandsBackTheTree()
    {
        var parsed = SyntaxChecker.ParseModule(Module, "m.txt");

        Assert.True(parsed.Syntax.IsValid);
        // Показать and Сумма are the two routines exposed under methods().
        Assert.Equal(2, parsed.Module.methods().method().Length);
    }

    [Fact]
    public void CallBeforeDefinitionIsReportedUnlessDeclaredForward()
    {
        const string body = "Процедура А()\n Б();\nКонецПроцедуры\nПроцедура Б()\nКонецПроцедуры";

        var early = SyntaxChecker.AnalyzeRoutineOrder(body, "m");
        var forward = SyntaxChecker.AnalyzeRoutineOrder("Процедура Б() Далее\n" + body, "m");

        Assert.Equal((StringTable.DecodedText107(), 2, 2), (Assert.Single(early.Diagnostics).Code, early.Diagnostics[0].Line, early.Diagnostics[0].Column));
        Assert.Empty(forward.Diagnostics);
        Assert.Equal(3, forward.Declarations.Count);
    }

    [Fact]
    public void UndeclaredNameIsAWarningUnderPartialAndAnErrorUnderCompleteContext()
    {
        const string text = "А = Б;";

        // The same undefined name is a warning with valid context under the default partial
        // context and an error under Complete. Syntax mode skips context, giving null and no
        // diagnostics.
        var partial = SyntaxChecker.Check(new CheckRequest(text, CheckMode.SyntaxAndContext, new ValidationContext()));
        var complete = SyntaxChecker.Check(new CheckRequest(text, CheckMode.SyntaxAndContext, new ValidationContext { Completeness = ContextCompleteness.Complete }));
        var syntaxOnly = SyntaxChecker.Check(new CheckRequest(text, CheckMode.Syntax, new ValidationContext()));

        Assert.Equal((true, DiagnosticSeverity.Warning), (partial.IsContextValid, Assert.Single(partial.Diagnostics).Severity));
        Assert.Equal((false, DiagnosticSeverity.Error), (complete.IsContextValid, Assert.Single(complete.Diagnostics).Severity));
        Assert.Equal("Б", Assert.Single(complete.UnresolvedReferences).Name);
        Assert.Null(syntaxOnly.IsContextValid);
        Assert.Empty(syntaxOnly.Diagnostics);
    }

    [Fact]
    public void DocumentFromProviderIsCheckedAndAnUnknownReferenceIsAnError()
    {
        var provider = new DocumentProvider();

        // The found document has one unknown name, reported with the reference origin. A reference
        // the provider cannot supply fails syntax, leaves context null and is named in the
        // message.
        var found = SyntaxChecker.Check(new CodeReference("Модуль"), provider, CheckMode.SyntaxAndContext);
        var missing = SyntaxChecker.Check(new CodeReference("Нет"), provider, CheckMode.SyntaxAndContext);

        Assert.Equal("Модуль", Assert.Single(found.Diagnostics).Origin);
        Assert.False(missing.IsSyntaxValid);
        Assert.Null(missing.IsContextValid);
        Assert.Contains("Нет", Assert.Single(missing.Diagnostics).Message);
    }

    [Fact]
    public void ClassifierGivesEachResult()
    {
        var blocked = StringTable.DecodedText96();
        var accepted = StringTable.DecodedText101();

        // A false first argument gives the same result as unrecognised output. Output holding both
        // table strings differs from the accepted string alone.
        Assert.Equal(StringTable.DecodedText95(), NativeOracleClassifier.Classify(false, true, blocked));
        Assert.Equal(StringTable.DecodedText97(), NativeOracleClassifier.Classify(true, true, $" {accepted} {blocked} "));
        Assert.Equal(StringTable.DecodedText104(), NativeOracleClassifier.Classify(true, true, accepted));
        Assert.Equal(StringTable.DecodedText95(), NativeOracleClassifier.Classify(true, true, "иное"));
    }

    private sealed class DocumentProvider : ICodeDocumentProvider
    {
        /// <summary>
        /// Returns a one-line document only for Модуль and null for any other origin.
        /// </summary>
        public CodeDocument? GetDocument(CodeReference reference) =>
            reference.Origin == "Модуль" ? new CodeDocument("А = Неизвестно;", reference.Origin) : null;
    }
}
