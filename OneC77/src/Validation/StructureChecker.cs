using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using OneC77.Syntax;
using OneC77.Syntax.Generated;
using StringData;

namespace Validation;

/// <summary>
/// Describes expected closing marker and displayed name for parse tree block role.
/// </summary>
/// <remarks>
/// Stack entries are supplied only by block visitors.
/// </remarks>
internal readonly record struct BlockFrame(BlockKind Kind, int ClosingToken, string Name);

/// <summary>
/// Validates non-lexical construct roles that require stack context rather than token recovery.
/// </summary>
internal sealed class BlockStructureVisitor(string source, string filePath, DiagnosticCollector collector) : OneC77ParserBaseVisitor<object?>
{
    private readonly Stack<BlockFrame> stack = new();

    /// <summary>
    /// Visits if block and reports missing end token on success or failure.
    /// </summary>
    public override object? VisitIfBlock(OneC77Parser.IfBlockContext context) => VisitBlock(context, BlockKind.UpperA, OneC77Parser.ENDIF, StringTable.DecodedText18());

    /// <summary>
    /// Visits while block and reports missing end token on success or failure.
    /// </summary>
    public override object? VisitWhileBlock(OneC77Parser.WhileBlockContext context) => VisitBlock(context, BlockKind.LowerA, OneC77Parser.ENDDO, StringTable.DecodedText19());

    /// <summary>
    /// Visits for block and reports missing end token on success or failure.
    /// </summary>
    public override object? VisitForBlock(OneC77Parser.ForBlockContext context) => VisitBlock(context, BlockKind.UpperB, OneC77Parser.ENDDO, StringTable.DecodedText19());

    /// <summary>
    /// Visits try block and reports missing end token on success or failure.
    /// </summary>
    public override object? VisitTryBlock(OneC77Parser.TryBlockContext context) => VisitBlock(context, BlockKind.LowerB, OneC77Parser.ENDTRY, StringTable.DecodedText20());

    /// <summary>
    /// Reports return expression whose top-level logic contains or, and, or comparison operators.
    /// </summary>
    /// <param name="context">Operator parse context.</param>
    public override object? VisitOperator(OneC77Parser.OperatorContext context)
    {
        // One report per return covers OR at this level, AND in any of its and-expressions, or any
        // comparator in their comparison expressions. It is anchored at the start of the
        // expression.
        if (context.RETURN() is not null)
        {
            var logic = context.expression()?.logic()?.orExpression();
            if (logic is not null && (logic.OR().Length != 0 ||
                logic.andExpression().Any(and => and.AND().Length != 0 || and.comparisonExpression().Any(comparison => comparison.comparator().Length != 0))))
            {
                Report(StringTable.DecodedText21(), StringTable.DecodedText22(), context.expression()!.Start);
            }
        }

        // Children are still visited so blocks nested in the expression are checked.
        return base.VisitOperator(context);
    }

    /// <summary>
    /// Pushes expected block marker, visits children, and reports missing marker.
    /// </summary>
    private object? VisitBlock(ParserRuleContext context, BlockKind kind, int closingToken, string name)
    {
        stack.Push(new BlockFrame(kind, closingToken, name));
        // Children are visited before the check, so a missing end in an inner block is reported
        // before one in the outer block.
        var result = VisitChildren(context);
        var popped = stack.Pop();
        // GetTokens looks only at direct terminal children, so an end token that belongs to a
        // nested block does not satisfy this one.
        if (!context.GetTokens(popped.ClosingToken).Any())
        {
            // Stop can be null when the rule matched no tokens, so Start is used instead.
            var anchor = context.Stop ?? context.Start;
            // Kind appears in the message by its enum member name.
            Report(StringTable.DecodedText4(), $"{StringTable.DecodedText23()}{popped.Name}{StringTable.DecodedText24()}{popped.Kind}{StringTable.DecodedText25()}", anchor);
        }

        return result;
    }

    /// <summary>
    /// Adds structure diagnostic at ANTLR token source index.
    /// </summary>
    private void Report(string code, string message, IToken token)
    {
        // Tokens made up by recovery have StartIndex -1 and are placed at end of source.
        var index = token.StartIndex < 0 ? source.Length : token.StartIndex;
        var position = PositionCalculator.GetPosition(source, index);
        collector.Add(new SyntaxDiagnostic(
            code, DiagnosticSeverity.Error, message, filePath, position.Line, position.Column, index, Math.Max(1, token.Text?.Length ?? 1), token.Text));
    }
}
