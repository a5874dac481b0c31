/*
 * Wraps the generated lexer so a string literal that continues across lines comes out as one
 * STRING token. At an opening quote it scans ahead without consuming anything. A literal qualifies
 * only if some line break inside it leads, past blanks, blank lines and // comment lines, to a
 * '|'. On success it consumes the characters, blanks the comment text inside the token and sets
 * Line and Column by hand. Otherwise the base lexer reads the input and four keyword texts get new
 * token types.
 */
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using OneC77.Syntax.Generated;
using StringData;

namespace Validation;

internal sealed class MultilineStringTokenSource : OneC77Lexer, ITokenSource {
    /// <summary>
    /// Holds the token built by the last successful TryReadMultilineString. It is read only right
    /// after that call returns true.
    /// </summary>
    private IToken pendingStringToken;

    public MultilineStringTokenSource(ICharStream input) : base(input)
    {
    }

    /// <summary>
    /// LA(1) is the current character, so the scan starts only at an opening quote. A one-line
    /// string fails the scan and falls through to the base lexer.
    /// </summary>
    public IToken NextCustomToken() =>
        this.InputStream.LA(1) == '"' && this.TryReadMultilineString() ? this.pendingStringToken : RemapKeyword(base.NextToken());

    IToken ITokenSource.NextToken() => NextCustomToken();

    /// <summary>
    /// Non-CommonToken tokens and tokens without text pass through unchanged. A token whose
    /// lowercased text matches none of the four table texts keeps its lexer type.
    /// </summary>
    private static IToken RemapKeyword(IToken token)
    {
        if (token is not CommonToken commonToken || commonToken.Text == null)
        {
            return token;
        }

        var text = commonToken.Text.ToLowerInvariant();
        if (text == StringTable.DecodedText263())
        {
            commonToken.Type = 20;
        }
        else if (text == StringTable.DecodedText264())
        {
            commonToken.Type = 21;
        }
        else if (text == StringTable.DecodedText265())
        {
            commonToken.Type = 35;
        }
        else if (text == StringTable.DecodedText266())
        {
            commonToken.Type = 37;
        }

        return commonToken;
    }

    private bool TryReadMultilineString()
    {
        // LA(1) is the opening quote, so scanning starts at the character after it.
        int offset = 2;
        bool hasContinuation = false;
        while (true)
        {
            int current = this.InputStream.LA(offset);
            if (current == IntStreamConstants.EOF)
                return false;
            if (current == '"')
            {
                // A doubled quote is an escaped quote inside the literal, so both characters are
                // skipped.
                if (this.InputStream.LA(offset + 1) == '"')
                {
                    offset += 2;
                    continue;
                }
                // A closing quote reached without any continuation is an ordinary one-line string,
                // so the base lexer handles it.
                if (!hasContinuation)
                    return false;
                // Nothing has been consumed yet and offset points at the closing quote. Consuming
                // offset characters therefore takes the opening quote through the closing one. The
                // start position is captured first so the token reports where the opening quote
                // sits.
                int start = this.InputStream.Index;
                int line = Line, column = Column;
                for (int consumed = 0; consumed < offset; consumed++) this.InputStream.Consume();
                var token = new CommonToken(OneC77Lexer.STRING, ((ICharStream)InputStream).GetText(Interval.Of(start, this.InputStream.Index - 1))) { StartIndex = start, StopIndex = this.InputStream.Index - 1, Line = line, Column = column, Channel = TokenConstants.DefaultChannel };
                // Comments are replaced by spaces of the same length, so the text still matches
                // StartIndex and StopIndex.
                token.Text = BlankContinuationComments(token.Text ?? string.Empty);
                pendingStringToken = token;
                var text = token.Text ?? string.Empty;
                // Line and Column are set from the token text. For example, a token with one
                // newline whose last line is |x" gives Line = line + 1 and Column = 3, the number
                // of characters after that newline.
                Line = line + text.Count(ch => ch == '\n');
                Column = text.LastIndexOf('\n') >= 0 ? text.Length - text.LastIndexOf('\n') - 1 : column + text.Length;
                return true;
            }
            // At a line break, skip blanks, further blank lines and whole // comment lines. The
            // literal continues only if the first other character is '|'.
            if (current == '\n' || current == '\r')
            {
                // CRLF counts as a single break, and a lone CR is also treated as a break.
                int next = current == '\r' && this.InputStream.LA(offset + 1) == '\n' ? offset + 2 : offset + 1;
                while (true)
                {
                    int ch = this.InputStream.LA(next);
                    if (ch == '\t' || ch == ' ')
                    {
                        next++;
                        continue;
                    }
                    // A comment runs to the end of its line. The loop then meets that line break
                    // and moves to the next line, or stops at end of input, which fails the '|'
                    // check.
                    if (this.InputStream.LA(next) == '/' && this.InputStream.LA(next + 1) == '/')
                    {
                        while (true)
                        {
                            ch = this.InputStream.LA(next);
                            if (ch == -1 || ch == '\n' || ch == '\r')
                                break;
                            next++;
                        }
                    }
                    else
                    {
                        ch = this.InputStream.LA(next);
                        if (!(ch == '\n' || ch == '\r'))
                            break;
                        next = this.InputStream.LA(next) == '\r' && this.InputStream.LA(next + 1) == '\n' ? next + 2 : next + 1;
                    }
                }
                if (this.InputStream.LA(next) != '|')
                    return false;
                hasContinuation = true;
                // Scanning resumes after the '|', so the break, blanks, comment lines and '|' all
                // become part of the token text.
                offset = next + 1;
            }
            else
                offset++;
        }
    }

    /// <summary>
    /// After each line break and its leading blanks, overwrites a // comment up to the next line
    /// break with spaces. All other characters, including the '|' markers, are kept.
    /// </summary>
    private static string BlankContinuationComments(string text)
    {
        char[] chars = text.ToCharArray();
        for (int index = 0; index < chars.Length; index++)
        {
            char current = chars[index];
            if (current != '\n' && current != '\r')
                continue;

            int next = chars[index] == '\r' && index + 1 < chars.Length && chars[index + 1] == '\n' ? index + 2 : index + 1;
            while (next < chars.Length && (chars[next] == '\t' || chars[next] == ' '))
                next++;

            if (next + 1 < chars.Length && chars[next] == '/' && chars[next + 1] == '/')
            {
                while (next < chars.Length && chars[next] != '\n' && chars[next] != '\r')
                    chars[next++] = ' ';
                // Resumes at the line break that ends the comment, so the following line is
                // examined as well.
                index = next - 1;
            }
        }
        return new string(chars);
    }
}
