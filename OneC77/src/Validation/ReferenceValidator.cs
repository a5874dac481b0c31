/*
 * Checks identifiers in a parsed OneC77 module against the names the module declares and the names
 * a ValidationContext supplies, and reports each one it cannot match. Validate first collects
 * every procedure and function name in the tree and all module-level variables. It then runs
 * Resolve on each method body and on the module's top-level statements, gathering
 * UnresolvedReference records. Each record becomes a Diagnostic: a warning by default, or an error
 * with a mapped code when the context is marked Complete. Name lookups ignore case. Declaring
 * identifiers are also tracked by token index, so the declaration itself is never reported.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using OneC77.Syntax;
using OneC77.Syntax.Generated;
using StringData;

namespace Validation;

internal sealed class ReferenceValidator
{
    /// <summary>
    /// Owner names whose dotted members are looked up in the context's metadata list as owner,
    /// separator and member joined. A root name on its own also counts as a known simple name.
    /// </summary>
    private static readonly HashSet<string> MetadataRoots = new(StringComparer.OrdinalIgnoreCase)
    {
        StringTable.DecodedText90(),
        StringTable.DecodedText91(),
        StringTable.DecodedText92(),
        StringTable.DecodedText93(),
        StringTable.DecodedText94(),
    };

    /// <summary>
    /// Returns the diagnostics, the raw references they were built from, and whether any reference
    /// was raised to an error.
    /// </summary>
    public (IReadOnlyList<Diagnostic> Diagnostics, IReadOnlyList<UnresolvedReference> References, bool ContextClosedError) Validate(IParseTree tree, ValidationContext context)
    {
        // Method names are gathered from the whole tree before any body is checked, so a call to a
        // method defined further down the module still resolves.
        var currentProcedures = new HashSet<string>(context.Procedures, StringComparer.OrdinalIgnoreCase);
        foreach (var method in Descendants<ParserRuleContext>(tree).Where(IsMethodContext))
        {
            var name = MethodHeader(method)?.IDENTIFIER()?.Symbol.Text;
            if (name is not null)
                currentProcedures.Add(name);
        }

        // Context variables plus the module's own vars section. Each method's scope starts from a
        // copy of this set.
        var moduleVariables = new HashSet<string>(context.Variables, StringComparer.OrdinalIgnoreCase);
        var moduleDeclaredTokenIndexes = new HashSet<int>();
        if (tree is OneC77Parser.ModuleContext module)
            Add(module.vars(), moduleVariables, moduleDeclaredTokenIndexes);

        var references = new List<UnresolvedReference>();
        foreach (var method in Descendants<ParserRuleContext>(tree).Where(IsMethodContext))
            Resolve(method, moduleVariables, currentProcedures, context, references);

        // Runs after the method loop and passes the module set itself rather than a copy.
        // Assignment targets it adds therefore never reach method scopes, which were already
        // copied. The null token set makes Resolve start a fresh one.
        if (tree is OneC77Parser.ModuleContext moduleRoot && moduleRoot.statements() is { } statements)
            Resolve(statements, moduleVariables, currentProcedures, context, references, null);

        var diagnostics = new List<Diagnostic>();
        var contextClosedError = false;
        foreach (var reference in references)
        {
            // A reference carrying the unknown-call code (StringTable.DecodedText74) only counts
            // as a closed-context candidate when SyntaxKeywords.IsComplete holds. While the
            // keyword list is incomplete, unknown calls stay warnings.
            var contextClosedCandidate = reference.Code != StringTable.DecodedText74() || SyntaxKeywords.IsComplete;
            // Example: with a Complete context, an unresolved variable becomes an error with the
            // code from ErrorCode. With any other completeness, every reference stays a warning
            // with its original code.
            var treatAsError = context.Completeness == ContextCompleteness.Complete && contextClosedCandidate;
            if (treatAsError)
                contextClosedError = true;

            var code = treatAsError ? ErrorCode(reference.Code) : reference.Code;
            var severity = treatAsError ? DiagnosticSeverity.Error : DiagnosticSeverity.Warning;
            diagnostics.Add(new Diagnostic(
                code,
                severity,
                reference.Name + StringTable.DecodedText75(),
                reference.Line,
                reference.Column,
                reference.Offset,
                TokenLength(reference.Token),
                reference.Token,
                null));
        }

        return (diagnostics, references, contextClosedError);
    }

    /// <summary>
    /// Builds one method's scope from a copy of the module variables, the method's own name, its
    /// parameters and its local var declarations. It records the token index of each declaring
    /// identifier, then hands the scope to the scanning overload. It returns early if the method
    /// has no header.
    /// </summary>
    private static void Resolve(ParserRuleContext method, HashSet<string> moduleVariables, HashSet<string> currentProcedures, ValidationContext context, List<UnresolvedReference> references)
    {
        var declared = new HashSet<string>(moduleVariables, StringComparer.OrdinalIgnoreCase);
        var declaredTokens = new HashSet<int>();
        var header = MethodHeader(method);
        if (header is null)
            return;

        // Adding the method's own name lets a bare use of that name inside its body resolve.
        Add(header.IDENTIFIER(), declared, declaredTokens);
        if (header.parameters() is { } parameters)
        {
            foreach (var parameter in parameters.parameter())
                Add(parameter.IDENTIFIER(), declared, declaredTokens);
        }

        if (MethodVars(method) is { } localVars)
        {
            foreach (var declaration in localVars.variableDeclaration())
                Add(declaration, declared, declaredTokens);
        }

        Resolve(method, declared, currentProcedures, context, references, declaredTokens);
    }

    /// <summary>
    /// Scans the method's tokens twice in source order. The first pass checks simple names and
    /// calls. The second pass checks members written after a dot against the owner's known members.
    /// Both passes append to references and never stop early.
    /// </summary>
    private static void Resolve(ParserRuleContext method, HashSet<string> available, HashSet<string> currentProcedures, ValidationContext context, List<UnresolvedReference> references, HashSet<int>? declaredTokenIndexes = null)
    {
        declaredTokenIndexes ??= [];

        // Any assignment to a plain identifier declares it for the whole method, wherever it
        // occurs. Example: x read at the top and first assigned ten lines later is treated as
        // declared in both places.
        foreach (var assignment in Descendants<OneC77Parser.OperatorContext>(method))
        {
            if (assignment.ASSIGN() is not null && assignment.assignable()?.IDENTIFIER() is { } identifier)
            {
                available.Add(identifier.Symbol.Text ?? string.Empty);
                declaredTokenIndexes.Add(identifier.Symbol.TokenIndex);
            }
        }

        foreach (var loop in Descendants<OneC77Parser.ForBlockContext>(method))
            Add(loop.IDENTIFIER(), available, declaredTokenIndexes);

        // Tokens off the default channel are dropped, so the neighbour checks below see the real
        // previous and next tokens. Sorting by token index restores source order after the
        // depth-first walk.
        var terminals = Terminals(method).Where(t => t.Symbol.Channel == TokenConstants.DefaultChannel).OrderBy(t => t.Symbol.TokenIndex).ToArray();
        var formAttributes = new HashSet<string>(context.FormAttributes, StringComparer.OrdinalIgnoreCase);
        var objectAttributes = new HashSet<string>(context.ObjectAttributes, StringComparer.OrdinalIgnoreCase);
        var tableParts = context.TableParts.ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);
        var components = context.ExternalComponents.ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);
        var metadata = new HashSet<string>(context.MetadataObjects, StringComparer.OrdinalIgnoreCase);

        for (var i = 0; i < terminals.Length; i++)
        {
            var terminal = terminals[i];
            // Skips non-identifiers and the tokens that themselves declare a name.
            if (terminal.Symbol.Type != OneC77Parser.IDENTIFIER || declaredTokenIndexes.Contains(terminal.Symbol.TokenIndex))
                continue;
            // An identifier right after a dot is a member access, and the second pass handles it.
            if (i > 0 && terminals[i - 1].Symbol.Type == OneC77Parser.DOT)
                continue;
            // An identifier before a dot is an owner and must itself be a known simple name.
            if (i + 1 < terminals.Length && terminals[i + 1].Symbol.Type == OneC77Parser.DOT)
            {
                if (!KnownSimpleName(terminal.Symbol.Text, available, formAttributes, objectAttributes, tableParts, components, metadata, context))
                    Unresolved(references, terminal.Symbol, UnresolvedReferenceKind.LocalVariable, StringTable.DecodedText76());
            }
            else if (i + 1 < terminals.Length && terminals[i + 1].Symbol.Type == OneC77Parser.LPAREN)
            {
                // A name followed by an opening parenthesis is treated as a call. It resolves
                // against module methods, the context's global procedures or the keyword list. It
                // is never checked against variables.
                if (!currentProcedures.Contains(terminal.Symbol.Text)
                    && !context.GlobalProcedures.Contains(terminal.Symbol.Text, StringComparer.OrdinalIgnoreCase)
                    && !SyntaxKeywords.Keywords.Contains(terminal.Symbol.Text))
                {
                    Unresolved(references, terminal.Symbol, UnresolvedReferenceKind.CurrentProcedure, StringTable.DecodedText74());
                }
            }
            else if (!KnownSimpleName(terminal.Symbol.Text, available, formAttributes, objectAttributes, tableParts, components, metadata, context))
            {
                Unresolved(references, terminal.Symbol, UnresolvedReferenceKind.LocalVariable, StringTable.DecodedText76());
            }
        }

        // Starts at index two because each member needs a dot and an owner token before it. Only
        // the token right before the dot is the owner. In a.b.c, the owner of c is b, and after
        // f().x the owner is the closing parenthesis, which matches nothing. The first branch
        // whose owner matches and whose member is missing reports. A matching owner with a known
        // member falls through to the later branches.
        for (var i = 2; i < terminals.Length; i++)
        {
            var member = terminals[i];
            if (terminals[i - 1].Symbol.Type != OneC77Parser.DOT)
                continue;
            var ownerName = terminals[i - 2].Symbol.Text;
            if (ownerName is null)
                continue;
            if (components.TryGetValue(ownerName, out var component) && !component.Methods.Contains(member.Symbol.Text, StringComparer.OrdinalIgnoreCase)
                && !component.Properties.Contains(member.Symbol.Text, StringComparer.OrdinalIgnoreCase))
            {
                Unresolved(references, member.Symbol, UnresolvedReferenceKind.ExternalComponentMember, StringTable.DecodedText77());
            }
            else if (tableParts.TryGetValue(ownerName, out var part) && !part.Columns.Contains(member.Symbol.Text, StringComparer.OrdinalIgnoreCase))
            {
                Unresolved(references, member.Symbol, UnresolvedReferenceKind.TablePartColumn, StringTable.DecodedText78());
            }
            else if (ownerName.Equals(context.FormName, StringComparison.OrdinalIgnoreCase) && !formAttributes.Contains(member.Symbol.Text))
            {
                Unresolved(references, member.Symbol, UnresolvedReferenceKind.FormAttribute, StringTable.DecodedText79());
            }
            else if (ownerName.Equals(context.ObjectName, StringComparison.OrdinalIgnoreCase) && !objectAttributes.Contains(member.Symbol.Text))
            {
                Unresolved(references, member.Symbol, UnresolvedReferenceKind.ObjectAttribute, StringTable.DecodedText80());
            }
            else if (MetadataRoots.Contains(ownerName) && !metadata.Contains(ownerName + StringTable.DecodedText81() + member.Symbol.Text))
            {
                Unresolved(references, member.Symbol, UnresolvedReferenceKind.MetadataObject, StringTable.DecodedText82());
            }
        }
    }

    /// <summary>
    /// A name is known if any scope contains it, or if it equals the form or object name ignoring
    /// case. A null name is never known.
    /// </summary>
    private static bool KnownSimpleName(string? name, HashSet<string> available, HashSet<string> formAttributes, HashSet<string> objectAttributes, Dictionary<string, TablePartContract> tableParts, Dictionary<string, ExternalComponentContract> components, HashSet<string> metadata, ValidationContext context)
    {
        return name is not null
            && (available.Contains(name) || formAttributes.Contains(name) || objectAttributes.Contains(name)
                || tableParts.ContainsKey(name) || components.ContainsKey(name) || MetadataRoots.Contains(name)
                || metadata.Contains(name) || name.Equals(context.FormName, StringComparison.OrdinalIgnoreCase)
                || name.Equals(context.ObjectName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Only procedure and function nodes count as methods for scoping and name collection.
    /// </summary>
    private static bool IsMethodContext(ParserRuleContext context) => context is OneC77Parser.ProcedureContext or OneC77Parser.FunctionContext;

    private static OneC77Parser.MethodHeaderContext? MethodHeader(ParserRuleContext context) => context switch
    {
        OneC77Parser.ProcedureContext procedure => procedure.methodHeader(),
        OneC77Parser.FunctionContext function => function.methodHeader(),
        _ => null,
    };

    private static OneC77Parser.MethodVarsContext? MethodVars(ParserRuleContext context) => context switch
    {
        OneC77Parser.ProcedureContext procedure => procedure.methodVars(),
        OneC77Parser.FunctionContext function => function.methodVars(),
        _ => null,
    };

    private static void Add(OneC77Parser.VarsContext? vars, HashSet<string> declared, HashSet<int> declaredTokens)
    {
        if (vars is null)
            return;
        foreach (var declaration in vars.variableDeclaration())
            Add(declaration, declared, declaredTokens);
    }

    private static void Add(OneC77Parser.VariableDeclarationContext declaration, HashSet<string> declared, HashSet<int> declaredTokens)
    {
        foreach (var variable in declaration.variables().variable())
            Add(variable.IDENTIFIER(), declared, declaredTokens);
    }

    /// <summary>
    /// Records the declared name and its token index. A missing terminal, which can occur in a
    /// partial parse, is ignored.
    /// </summary>
    private static void Add(ITerminalNode? terminal, HashSet<string> declared, HashSet<int> declaredTokens)
    {
        if (terminal is null)
            return;
        declared.Add(terminal.Symbol.Text ?? string.Empty);
        declaredTokens.Add(terminal.Symbol.TokenIndex);
    }

    /// <summary>
    /// The column is shifted to one-based. The start index is clamped to zero, so a negative value
    /// never reaches a diagnostic.
    /// </summary>
    private static void Unresolved(List<UnresolvedReference> references, IToken token, UnresolvedReferenceKind kind, string code)
    {
        references.Add(new UnresolvedReference(
            token.Text ?? string.Empty,
            kind,
            token.Line,
            token.Column + 1,
            Math.Max(0, token.StartIndex),
            token.Text,
            code));
    }

    /// <summary>
    /// A null or empty token still yields a span one character wide.
    /// </summary>
    private static int TokenLength(string token) => Math.Max(1, token?.Length ?? 0);

    /// <summary>
    /// Lazy depth-first, pre-order walk that yields only leaf tokens, left subtree first.
    /// </summary>
    private static IEnumerable<ITerminalNode> Terminals(IParseTree tree)
    {
        if (tree is ITerminalNode terminal)
            yield return terminal;
        for (var i = 0; i < tree.ChildCount; i++)
        {
            foreach (var child in Terminals(tree.GetChild(i)))
                yield return child;
        }
    }

    /// <summary>
    /// Yields the node itself when it matches T, then matching nodes in every subtree. A method
    /// nested inside another would be returned as well.
    /// </summary>
    private static IEnumerable<T> Descendants<T>(IParseTree tree) where T : class, IParseTree
    {
        if (tree is T item)
            yield return item;
        for (var i = 0; i < tree.ChildCount; i++)
        {
            foreach (var child in Descendants<T>(tree.GetChild(i)))
                yield return child;
        }
    }

    /// <summary>
    /// Maps each warning code to its error code. Any code not listed falls back to the same error
    /// code used for unresolved variables.
    /// </summary>
    private static string ErrorCode(string warningCode) => warningCode switch
    {
        _ when warningCode == StringTable.DecodedText76() => StringTable.DecodedText83(),
        _ when warningCode == StringTable.DecodedText74() => StringTable.DecodedText84(),
        _ when warningCode == StringTable.DecodedText77() => StringTable.DecodedText85(),
        _ when warningCode == StringTable.DecodedText79() => StringTable.DecodedText86(),
        _ when warningCode == StringTable.DecodedText80() => StringTable.DecodedText87(),
        _ when warningCode == StringTable.DecodedText78() => StringTable.DecodedText88(),
        _ when warningCode == StringTable.DecodedText82() => StringTable.DecodedText89(),
        _ => StringTable.DecodedText83(),
    };
}
