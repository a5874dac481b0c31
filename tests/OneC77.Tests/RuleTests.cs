/*
 * Checks single checker rules through SyntaxChecker: recovery caps, lexical codes, line breaks in
 * comments, logical returns and context resolution. Expected codes and messages come from
 * StringTable.
 */
using OneC77.Syntax;
using StringData;

namespace OneC77.Tests;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Null options leave the checker on its defaults, and only the diagnostics list is returned.
    /// </summary>
    private static IReadOnlyList<SyntaxDiagnostic> Diagnostics(string text, SyntaxCheckOptions? options = null) =>
        SyntaxChecker.Check(text, "m.txt", options: options).Diagnostics;

    [Fact]
    public void RecoveryAtSemicolonReportsEachBrokenStatementUpToTheCap()
    {
        const string text = "А = ;\nБ = * 2;\nВ = ;\nГ = 1;";

        Assert.Equal([1, 2, 3], Diagnostics(text).Select(d => d.Line));
        Assert.Equal(1, Assert.Single(Diagnostics(text, new SyntaxCheckOptions(StopAfterFirstError: true))).Line);
        Assert.Equal([1, 2], Diagnostics(text, new SyntaxCheckOptions(MaxDiagnostics: 2)).Select(d => d.Line));
    }

    [Fact]
    public void LexicalFaultsGetTheirCodes()
    {
        // The unclosed string still gives a single diagnostic, placed at the opening quote: four
        // characters precede it, so column 5.
        var unterminated = Assert.Single(Diagnostics("А = \"текст;\nБ = 1;"));
        var stray = Assert.Single(Diagnostics("А = $;"));

        Assert.Equal((StringTable.DecodedText0(), 1, 5), (unterminated.Code, unterminated.Line, unterminated.Column));
        Assert.Equal(StringTable.DecodedText10(), stray.Code);
    }

    [Fact]
    public void LoneCarriageReturnInCommentIsReportedUnlessAPipeLineContinuesIt()
    {
        var diagnostic = Assert.Single(Diagnostics("А = 1; // раз\rдва\nБ = 2;"));

        // Offset is zero-based, and the lone carriage return follows the 13 characters of "А = 1;
        // // раз". A pipe right after it, or a CRLF pair, raises nothing.
        Assert.Equal((StringTable.DecodedText1(), 13), (diagnostic.Message, diagnostic.Offset));
        Assert.Empty(Diagnostics("А = 1; // раз\r|два\nБ = 2;"));
        Assert.Empty(Diagnostics("А = 1; // раз\r\nБ = 2;\r\n"));
    }

    [Fact]
    public void ReturnOfALogicalExpressionIsReported()
    {
        foreach (var expression in new[] { "А = 1", "А И Б", "А ИЛИ Б" })
        {
            // Comparison, И and ИЛИ at the top of a Возврат expression each give exactly one
            // diagnostic with the same code.
            Assert.Equal(StringTable.DecodedText21(), Assert.Single(Diagnostics($"Функция Ф(А, Б)\nВозврат {expression};\nКонецФункции")).Code);
        }

        Assert.Empty(Diagnostics("Функция Ф(А)\nВозврат (А = 1) + А;\nКонецФункции"));
    }

    [Fact]
    public void MembersAreCheckedAgainstTheirOwners()
    {
        // The known metadata entry joins this root, another table string and Склады, so
        // root.Склады resolves and root.Нет does not.
        var metadataRoot = StringTable.DecodedText90();
        var context = new ValidationContext
        {
            FormName = "Форма",
            ObjectName = "Объект",
            FormAttributes = ["Поле"],
            ObjectAttributes = ["Реквизит"],
            TableParts = [new TablePartContract("Товары", ["Цена"])],
            ExternalComponents = [new ExternalComponentContract("Компонента", ["Метод"], [])],
            MetadataObjects = [metadataRoot + StringTable.DecodedText81() + "Склады"],
            Completeness = ContextCompleteness.Complete,
        };
        var text = $"""
            Компонента.Метод(Компонента.Нет);
            Товары.Цена = Товары.Нет;
            Форма.Поле = Форма.Нет;
            Объект.Реквизит = Объект.Нет;
            А = {metadataRoot}.Склады + {metadataRoot}.Нет;
            """;

        // Each line pairs a known member with Нет on the same owner, so one unresolved reference
        // per kind is expected, in source order.
        var result = SyntaxChecker.Check(new CheckRequest(text, CheckMode.SyntaxAndContext, context));

        Assert.Equal(
            [UnresolvedReferenceKind.ExternalComponentMember, UnresolvedReferenceKind.TablePartColumn, UnresolvedReferenceKind.FormAttribute, UnresolvedReferenceKind.ObjectAttribute, UnresolvedReferenceKind.MetadataObject],
            result.UnresolvedReferences.Select(r => r.Kind));
        Assert.All(result.UnresolvedReferences, r => Assert.Equal("Нет", r.Name));
        Assert.Equal(
            [StringTable.DecodedText85(), StringTable.DecodedText88(), StringTable.DecodedText86(), StringTable.DecodedText87(), StringTable.DecodedText89()],
            result.Diagnostics.Select(d => d.Code));
    }

    [Fact]
    public void LocalsDoNotLeakBetweenMethods()
    {
        const string text = "Процедура А()\nЛокальная = 1;\nКонецПроцедуры\nПроцедура Б()\nСообщить(Локальная);\nКонецПроцедуры";

        var reference = Assert.Single(SyntaxChecker.Check(new CheckRequest(text, CheckMode.SyntaxAndContext, new ValidationContext())).UnresolvedReferences);

        Assert.Equal(("Локальная", 5), (reference.Name, reference.Line));
    }
}
