/*
 * Reports calls to procedures or functions that appear before the routine is declared in the
 * module text. Declarations are collected in source order and split by case-insensitive name into
 * full definitions and forward declarations. Every parenthesized call in the tree is recorded and
 * checked against them. A call gets an error when its name has a definition, none starts before
 * the call, and no forward declaration precedes it either. The result holds all declarations, the
 * calls sorted by offset and these diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using OneC77.Syntax;
using OneC77.Syntax.Generated;
using StringData;

namespace Validation;

internal static class RoutineOrderAnalyzer
{
    internal static RoutineOrderAnalysis AnalyzeModule(OneC77Parser.ModuleContext module)
    {
        // Method nodes that are neither procedure nor function, or that lack a name or keyword
        // token, become null and are dropped. Sorting by keyword offset makes each group's first
        // entry its earliest declaration.
        RoutineDeclaration[] declarations = module.methods().method().Select(ToDeclaration).Where(declaration => declaration != null).Cast<RoutineDeclaration>().OrderBy(declaration => declaration.StartOffset).ToArray();
        var definitions = declarations.Where(declaration => !declaration.IsForwardDeclaration).GroupBy(declaration => declaration.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(group => group.Key, group => group.ToArray(), StringComparer.OrdinalIgnoreCase);
        var forwardDeclarations = declarations.Where(declaration => declaration.IsForwardDeclaration).GroupBy(declaration => declaration.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(group => group.Key, group => group.ToArray(), StringComparer.OrdinalIgnoreCase);
        var calls = new List<RoutineCall>();
        var diagnostics = new List<SyntaxDiagnostic>();
        foreach (OneC77Parser.MethodCallContext call in Descendants<OneC77Parser.MethodCallContext>(module))
        {
            // Only a call whose first postfix opens with a parenthesis counts as a routine call.
            // Any other call form is ignored.
            if (call.postfix().Length != 0 && call.postfix(0).LPAREN() != null)
            {
                IToken nameToken = call.IDENTIFIER().Symbol;
                string name = nameToken.Text ?? string.Empty;
                // A negative start index is clamped to zero, just as declaration offsets are.
                // Adding one to ANTLR's zero-based column matches the one-based declaration
                // columns.
                int callOffset = Math.Max(0, nameToken.StartIndex);
                calls.Add(new RoutineCall(name, callOffset, nameToken.Line, nameToken.Column + 1));
                // Names with no definition in the module produce no diagnostic. For example, a
                // definition at offset 500 and a call at offset 120 reach the next check, which
                // passes only if a forward declaration starts before 120.
                if (definitions.TryGetValue(name, out var matchingDefinitions) && !matchingDefinitions.Any(declaration => declaration.StartOffset < callOffset))
                {
                    if (!forwardDeclarations.TryGetValue(name, out var matchingForwards) || !matchingForwards.Any(declaration => declaration.StartOffset < callOffset))
                    {
                        // The message cites the earliest definition, which the sort places first.
                        RoutineDeclaration declaration = matchingDefinitions[0];
                        string reference = declaration.Kind + StringTable.DecodedText105() + declaration.Name + StringTable.DecodedText106();
                        // The span covers the call's name token and is at least one character
                        // long.
                        diagnostics.Add(new SyntaxDiagnostic(StringTable.DecodedText107(), DiagnosticSeverity.Error, $"{declaration.Name}{StringTable.DecodedText108()}{nameToken.Line}{StringTable.DecodedText109()}{reference}{StringTable.DecodedText110()}", null, nameToken.Line, nameToken.Column + 1, callOffset, Math.Max(1, nameToken.StopIndex - nameToken.StartIndex + 1), declaration.Name));
                    }
                }
            }
        }
        // The success flag is always true here. Problems are reported only through the diagnostics
        // list.
        return new RoutineOrderAnalysis(true, declarations, calls.OrderBy(routineCall => routineCall.Offset).ToArray(), diagnostics);
    }

    private static RoutineDeclaration? ToDeclaration(OneC77Parser.MethodContext method)
    {
        OneC77Parser.ProcedureContext procedure = method.procedure();
        if (procedure != null)
            return CreateDeclaration(procedure.methodHeader(), procedure.PROCEDURE()?.Symbol, procedure.FORWARD() != null, StringTable.DecodedText111());
        OneC77Parser.FunctionContext function = method.function();
        if (function != null)
            return CreateDeclaration(function.methodHeader(), function.FUNCTION()?.Symbol, function.FORWARD() != null, StringTable.DecodedText112());
        return null;
    }

    private static RoutineDeclaration? CreateDeclaration(OneC77Parser.MethodHeaderContext? header, IToken? keyword, bool isForward, string kind)
    {
        IToken? nameToken = header?.IDENTIFIER()?.Symbol;
        if (nameToken == null || keyword == null)
            return null;
        return new RoutineDeclaration(nameToken.Text ?? string.Empty, kind, isForward, Math.Max(0, keyword.StartIndex), keyword.Line, keyword.Column + 1);
    }

    /// <summary>
    /// A depth-first walk that yields a node before its children, so calls nested inside other
    /// calls or their arguments are found too.
    /// </summary>
    private static IEnumerable<T> Descendants<T>(IParseTree node) where T : class, IParseTree
    {
        if (node is T match)
        {
            yield return match;
        }

        for (int index = 0; index < node.ChildCount; index++)
        {
            foreach (T descendant in Descendants<T>(node.GetChild(index)))
            {
                yield return descendant;
            }
        }
    }
}
