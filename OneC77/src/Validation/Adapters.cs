using Antlr4.Runtime;
using OneC77.Syntax;
using OneC77.Syntax.Generated;
using StringData;

namespace Validation;

/// <summary>
/// Error strategy that resynchronizes at statement separators and block end tokens.
/// </summary>
internal sealed class ResyncErrorStrategy : DefaultErrorStrategy
{
    /// <summary>
    /// Consumes tokens until parser can resume from a statement or block boundary.
    /// </summary>
    /// <param name="recognizer">Parser that detected error.</param>
    /// <param name="e">Recognition exception.</param>
    public override void Recover(Parser recognizer, RecognitionException e)
    {
        // The boundary token is left in the stream so the enclosing statement or block rule can
        // match it and parsing resumes there; EOF always ends the loop.
        var input = recognizer.InputStream;
        while (input.LA(1) != TokenConstants.EOF && !IsRecoveryToken(input.LA(1)))
        {
            recognizer.Consume();
        }
    }

    /// <summary>
    /// Skips ANTLR sync logic when current token is recovery boundary.
    /// </summary>
    /// <param name="recognizer">Recognizer being synchronized.</param>
    public override void Sync(Parser recognizer)
    {
        // At a boundary the default sync is skipped, so it cannot delete or skip past the token
        // that Recover stops on.
        if (!IsRecoveryToken(recognizer.CurrentToken.Type))
        {
            base.Sync(recognizer);
        }
    }

    /// <summary>
    /// Recognizes tokens where resuming is safe.
    /// </summary>
    /// <param name="tokenType">ANTLR token type.</param>
    /// <returns><see langword="true"/> for semicolon or a block end token.</returns>
    private static bool IsRecoveryToken(int tokenType)
    {
        // Every token type numbered from ENDDO through ENDTRY counts as a block end, so the
        // grammar must keep those token types contiguous.
        return tokenType == OneC77Parser.SEMICOLON ||
               tokenType is >= OneC77Parser.ENDDO and <= OneC77Parser.ENDTRY;
    }
}

/// <summary>
/// Mutable collector with optional diagnostic cap.
/// </summary>
/// <remarks>
/// Keeping this outside the pipeline lets fatal tokenizer, ANTLR, and custom visitor diagnostics share one ordered result list.
/// </remarks>
internal sealed class DiagnosticCollector(int maxDiagnostics)
{
    public List<SyntaxDiagnostic> Items { get; } = new();

    /// <summary>
    /// Adds diagnostic unless cap has been reached.
    /// </summary>
    /// <param name="diagnostic">Diagnostic to add.</param>
    public void Add(SyntaxDiagnostic diagnostic)
    {
        // A cap of zero or less means unlimited. Once the cap is reached, later diagnostics are
        // dropped without notice, so the earliest in pipeline order are kept.
        if (maxDiagnostics <= 0 || Items.Count < maxDiagnostics)
        {
            Items.Add(diagnostic);
        }
    }
}

/// <summary>
/// Converts parser syntax errors into domain diagnostics.
/// </summary>
internal sealed class ParserErrorListener(string source, string filePath, DiagnosticCollector collector) : BaseErrorListener
{
    /// <summary>
    /// Converts one parser syntax error to diagnostic.
    /// </summary>
    /// <remarks>
    /// Missing start index falls back to end-of-source so fatal errors still have a stable position.
    /// </remarks>
    public override void SyntaxError(TextWriter output, IRecognizer recognizer, IToken? offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException? e)
    {
        // ANTLR reports StartIndex -1 for tokens it makes up during recovery, so these, like a
        // missing symbol, are placed at end of source.
        var index = offendingSymbol is null || offendingSymbol.StartIndex < 0 ? source.Length : offendingSymbol.StartIndex;
        // Length is never below 1, so an EOF or empty token still marks one character.
        var length = offendingSymbol is null || offendingSymbol.Type == TokenConstants.EOF ? 1 : Math.Max(1, offendingSymbol.Text.Length);
        var position = PositionCalculator.GetPosition(source, index);
        collector.Add(new SyntaxDiagnostic(
            CreateCode(offendingSymbol, msg), DiagnosticSeverity.Error, msg, filePath, position.Line, position.Column, index, length, offendingSymbol?.Text));
    }

    /// <summary>
    /// Selects diagnostic code from the offending token type and the parser message.
    /// </summary>
    private static string CreateCode(IToken? token, string msg)
    {
        // Checks run in order and the first match wins. Block end tokens get the same code that
        // BlockStructureVisitor uses for a missing block end.
        if (token?.Type is >= OneC77Parser.ENDDO and <= OneC77Parser.ENDTRY)
        {
            return StringTable.DecodedText4();
        }

        if (token?.Type == OneC77Parser.STRING)
        {
            return StringTable.DecodedText0();
        }

        // This must stay before the range check below, because DOLLAR also falls in that range and
        // would take the other code.
        if (token?.Type == OneC77Parser.DOLLAR &&
            (msg.Contains(StringTable.DecodedText5(), StringComparison.OrdinalIgnoreCase) ||
             msg.Contains(StringTable.DecodedText6(), StringComparison.OrdinalIgnoreCase) ||
             msg.Contains(StringTable.DecodedText7(), StringComparison.Ordinal)))
        {
            return StringTable.DecodedText8();
        }

        // Covers four token types in a row, starting at DOLLAR.
        if (token?.Type is >= OneC77Parser.DOLLAR and <= OneC77Parser.DOLLAR + 3 ||
            msg.Contains(StringTable.DecodedText9(), StringComparison.Ordinal))
        {
            return StringTable.DecodedText10();
        }

        if (msg.Contains(StringTable.DecodedText11(), StringComparison.Ordinal))
        {
            return StringTable.DecodedText10();
        }

        return StringTable.DecodedText12();
    }
}

/// <summary>
/// Converts tokenizer diagnostics into syntax-check diagnostics.
/// </summary>
internal sealed class LexerErrorListener(string source, string filePath, DiagnosticCollector collector) : IAntlrErrorListener<int>
{
    /// <summary>
    /// Converts one token-stream error to diagnostic.
    /// </summary>
    /// <remarks>
    /// The source index is recovered from the reported line and column by scanning the original source.
    /// </remarks>
    public void SyntaxError(TextWriter output, IRecognizer recognizer, int offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException? e)
    {
        var index = Math.Min(source.Length, Math.Max(0, source.Split('\n').Take(Math.Max(0, line - 1)).Sum(x => x.Length + 1) + charPositionInLine));
        var position = PositionCalculator.GetPosition(source, index);
        // At end of source there is no character to show, so this is null.
        var found = index < source.Length ? source[index].ToString() : null;
        collector.Add(new SyntaxDiagnostic(StringTable.DecodedText0(), DiagnosticSeverity.Error, msg, filePath, position.Line, position.Column, index, 1, found));
    }
}
