using System.Reflection;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using OneC77.Syntax;
using OneC77.Syntax.Generated;
using StringData;

namespace Validation;

/// <summary>
/// Coordinates tokenizer findings, custom lexical checks, ANTLR parser diagnostics, and structure validation for one
/// associated-file snapshot.
/// </summary>
/// <remarks>
/// Diagnostics are emitted in pipeline order: tokenizer output, special-comment checks, parser diagnostics, then
/// stack-based structure checks.
/// </remarks>
internal sealed class SourceChecker(string source, string filePath, SyntaxCheckOptions options)
{
    /// <summary>
    /// StopAfterFirstError overrides MaxDiagnostics with a cap of 1, and tokenizer errors count
    /// toward the cap too.
    /// </summary>
    private readonly DiagnosticCollector collector = new(options.StopAfterFirstError ? 1 : options.MaxDiagnostics);

    /// <summary>
    /// Runs syntax check and returns diagnostics found.
    /// </summary>
    /// <param name="mode">Module or procedure parser entry point.</param>
    /// <param name="treeObserver">Optional internal callback for a completely parsed production context.</param>
    /// <param name="adaptTokens">Optional internal callback for the final tokenizer token list. It runs before the
    /// parser consumes it.</param>
    /// <returns>Syntax-check result.</returns>
    public SyntaxCheckResult Check(SyntaxCheckMode mode = SyntaxCheckMode.Module, Action<ParserRuleContext>? treeObserver = null, Action<List<IToken>>? adaptTokens = null)
    {
        var inputStream = CharStreams.fromString(source);
        var lexer = new MultilineStringTokenSource(inputStream);
        var lexerListener = new LexerErrorListener(source, filePath, collector);
        // The default console listener is removed so errors reach only the collector.
        lexer.RemoveErrorListeners();
        lexer.AddErrorListener(lexerListener);

        var tokens = new List<IToken>();
        IToken token;
        // The whole token list is built up front, so every tokenizer error is collected before any
        // parser error and adaptTokens sees the complete list. The EOF token is kept as the last
        // element.
        do
        {
            token = lexer.NextCustomToken();
            tokens.Add(token);
        }
        while (token.Type != TokenConstants.EOF);
        adaptTokens?.Invoke(tokens);

        var tokenStream = new CommonTokenStream(new ListTokenSource(tokens));
        // GetTokens returns only tokens already buffered, so without Fill the comment check would
        // see none.
        tokenStream.Fill();
        // Comment checks run before parsing so their diagnostics come before parser diagnostics.
        CheckSpecialComments(tokenStream);
        var parser = new OneC77Parser(tokenStream);
        var parserListener = new ParserErrorListener(source, filePath, collector);
        parser.RemoveErrorListeners();
        parser.AddErrorListener(parserListener);
        parser.ErrorHandler = new ResyncErrorStrategy();

        ParserRuleContext tree = mode == SyntaxCheckMode.Procedure ? ParseProcedureOrFunction(parser) : parser.module();
        treeObserver?.Invoke(tree);
        // This runs even after parser errors, over the tree left by error recovery.
        new BlockStructureVisitor(source, filePath, collector).Visit(tree);
        // Success means nothing was collected. A cap never hides failure, because at least the
        // first diagnostic is always kept.
        return new SyntaxCheckResult(collector.Items.Count == 0, collector.Items);
    }

    /// <summary>
    /// Reports line breaks inside single-line comment tokens that are not continued by a `|` line.
    /// </summary>
    /// <param name="tokens">Original-source complete token stream.</param>
    /// <remarks>
    /// Blank lines and `//` comment lines between the line break and the continuation are skipped.
    /// </remarks>
    private void CheckSpecialComments(BufferedTokenStream tokens)
    {
        foreach (var token in tokens.GetTokens())
        {
            if (token.Type != OneC77Lexer.SINGLE_COMMENT || token.Text is null)
            {
                continue;
            }

            for (var i = 0; i < token.Text.Length; i++)
            {
                if (token.Text[i] is '\n' or '\r')
                {
                    var lineStart = Math.Clamp(token.StartIndex + i, 0, source.Length);
                    // The source after the break is checked first; the scan below looks only at
                    // the token's own text.
                    if (IsContinuedByPipe(source, lineStart))
                    {
                        continue;
                    }

                    // CRLF counts as one break.
                    var scanned = token.Text[i] == '\r' && i + 1 < token.Text.Length && token.Text[i + 1] == '\n' ? i + 2 : i + 1;
                    while (true)
                    {
                        while (scanned < token.Text.Length && token.Text[scanned] is '\t' or ' ')
                        {
                            scanned++;
                        }

                        if (scanned + 1 < token.Text.Length && token.Text[scanned] == '/' && token.Text[scanned + 1] == '/')
                        {
                            while (scanned < token.Text.Length && token.Text[scanned] is not '\n' and not '\r')
                            {
                                scanned++;
                            }
                        }
                        else
                        {
                            // The scan stops at the first line that is neither blank nor a `//`
                            // comment, or at the end of the token.
                            if (scanned >= token.Text.Length || token.Text[scanned] is not ('\n' or '\r'))
                            {
                                break;
                            }

                            scanned = token.Text[scanned] == '\r' && scanned + 1 < token.Text.Length && token.Text[scanned + 1] == '\n' ? scanned + 2 : scanned + 1;
                        }
                    }

                    if (scanned < token.Text.Length && token.Text[scanned] == '|')
                    {
                        // The loop then moves past the `|`, so the breaks already skipped are not
                        // reported.
                        i = scanned;
                        continue;
                    }

                    // These indexes are original-character offsets from the complete tokenized source; they must not
                    // be remapped through hidden input or token-stream indexes.
                    var index = Math.Clamp(token.StartIndex + i, 0, source.Length);
                    var position = PositionCalculator.GetPosition(source, index);
                    collector.Add(new SyntaxDiagnostic(
                        StringTable.DecodedText0(), DiagnosticSeverity.Error, StringTable.DecodedText1(), filePath, position.Line, position.Column, index, 1, token.Text[i].ToString()));

                    // A CRLF break is reported once, at its CR.
                    if (token.Text[i] == '\r' && i + 1 < token.Text.Length && token.Text[i + 1] == '\n')
                    {
                        i++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks whether the source after the line break at the given index, skipping blank and `//` comment lines,
    /// continues with `|`.
    /// </summary>
    private static bool IsContinuedByPipe(string text, int index)
    {
        var position = index;
        // Exactly one break at index is consumed. If index is not at a break, scanning starts at
        // index itself.
        if (position < text.Length && text[position] == '\r' && position + 1 < text.Length && text[position + 1] == '\n')
        {
            position += 2;
        }
        else if (position < text.Length && text[position] == '\n')
        {
            position++;
        }

        while (true)
        {
            while (position < text.Length && text[position] is '\t' or ' ')
            {
                position++;
            }

            if (position + 1 < text.Length && text[position] == '/' && text[position + 1] == '/')
            {
                // This stops at the line break, which the next pass consumes as a blank-line step.
                while (position < text.Length && text[position] is not '\n' and not '\r')
                {
                    position++;
                }
            }
            else
            {
                if (position >= text.Length || text[position] is not ('\n' or '\r'))
                {
                    // End of text counts as not continued.
                    return position < text.Length && text[position] == '|';
                }

                position += text[position] == '\r' && position + 1 < text.Length && text[position + 1] == '\n' ? 2 : 1;
            }
        }
    }

    /// <summary>
    /// Parses a single procedure or function, reporting a missing header or trailing tokens.
    /// </summary>
    /// <returns>Parsed context.</returns>
    private static ParserRuleContext ParseProcedureOrFunction(OneC77Parser parser)
    {
        ParserRuleContext? tree;
        // LA(1) only peeks, so the chosen rule still sees the header token.
        if (parser.InputStream.LA(1) == OneC77Parser.PROCEDURE)
        {
            tree = parser.procedure();
        }
        else if (parser.InputStream.LA(1) == OneC77Parser.FUNCTION)
        {
            tree = parser.function();
        }
        else
        {
            // Without a header the error is reported and the input is parsed as a module, so the
            // rest still gets diagnostics.
            parser.NotifyErrorListeners(StringTable.DecodedText2());
            tree = parser.module();
        }

        if (parser.InputStream.LA(1) != TokenConstants.EOF)
        {
            // Trailing tokens are reported once and never consumed.
            parser.NotifyErrorListeners(StringTable.DecodedText3());
        }

        return tree;
    }
}
