using System.Text;
using System.Text.Unicode;
using OneC77.Syntax.Generated;
using Validation;

namespace OneC77.Syntax;

/// <summary>
/// Public entry: syntax checks, the parse tree, routine order and identifier context.
/// </summary>
public static class SyntaxChecker
{
    /// <summary>Checks the syntax of a module, or of one procedure or function.</summary>
    public static SyntaxCheckResult Check(string text, string filePath, SyntaxCheckMode mode = SyntaxCheckMode.Module, SyntaxCheckOptions? options = null) =>
        new SourceChecker(text, filePath, options ?? new()).Check(mode);

    /// <summary>Reads the file in the encoding the options name, then checks it.</summary>
    public static SyntaxCheckResult CheckFile(string filePath, SyntaxCheckMode mode = SyntaxCheckMode.Module, SyntaxCheckOptions? options = null)
    {
        options ??= new();
        return Check(Decode(File.ReadAllBytes(filePath), options.Encoding), filePath, mode, options);
    }

    /// <summary>Checks a module and hands back its parse tree.</summary>
    public static ParsedModuleResult ParseModule(string text, string filePath, SyntaxCheckOptions? options = null)
    {
        OneC77Parser.ModuleContext? module = null;
        var syntax = new SourceChecker(text, filePath, options ?? new()).Check(SyntaxCheckMode.Module, tree => module = (OneC77Parser.ModuleContext)tree);
        return new ParsedModuleResult(syntax, module!);
    }

    /// <summary>Finds calls made before their routine is defined; a module with syntax errors is not analysed.</summary>
    public static RoutineOrderAnalysis AnalyzeRoutineOrder(string text, string filePath, SyntaxCheckOptions? options = null)
    {
        var parsed = ParseModule(text, filePath, options);
        return parsed.Syntax.IsValid
            ? RoutineOrderAnalyzer.AnalyzeModule(parsed.Module)
            : new RoutineOrderAnalysis(false, [], [], parsed.Syntax.Diagnostics);
    }

    /// <summary>Checks the syntax and, in SyntaxAndContext mode, the identifiers of a syntax-valid module.</summary>
    public static CheckResult Check(CheckRequest request)
    {
        var parsed = ParseModule(request.Text, string.Empty);
        var diagnostics = parsed.Syntax.Diagnostics
            .Select(d => new Diagnostic(d.Code, d.Severity, d.Message, d.Line, d.Column, d.Offset, d.Length, d.Token))
            .ToList();
        if (request.Mode != CheckMode.SyntaxAndContext || !parsed.Syntax.IsValid)
        {
            return new CheckResult(parsed.Syntax.IsValid, null, diagnostics, []);
        }

        var (contextDiagnostics, references, contextClosedError) = new ReferenceValidator().Validate(parsed.Module, request.Context);
        diagnostics.AddRange(contextDiagnostics);
        return new CheckResult(true, !contextClosedError, diagnostics, references);
    }

    /// <summary>Checks a document; its diagnostics carry the document's origin.</summary>
    public static CheckResult Check(CodeDocument document, CheckMode mode)
    {
        var result = Check(new CheckRequest(document.Text, mode, document.Context ?? new ValidationContext()));
        return result with { Diagnostics = result.Diagnostics.Select(d => d with { Origin = document.Origin }).ToList() };
    }

    /// <summary>Checks the document the provider gives for the reference, or reports that it gives none.</summary>
    public static CheckResult Check(CodeReference reference, ICodeDocumentProvider provider, CheckMode mode)
    {
        var document = provider.GetDocument(reference);
        return document is not null
            ? Check(document, mode)
            : new CheckResult(false, null, [new Diagnostic("DOC001", DiagnosticSeverity.Error, $"No document for {reference.Origin}", 1, 1, 0, 0, string.Empty, reference.Origin)], []);
    }

    /// <summary>Auto reads a UTF-8 BOM or valid UTF-8 as UTF-8, anything else as Windows-1251.</summary>
    private static string Decode(byte[] bytes, SourceEncoding encoding)
    {
        var bom = bytes.AsSpan().StartsWith(Encoding.UTF8.Preamble) ? Encoding.UTF8.Preamble.Length : 0;
        if (encoding == SourceEncoding.Utf8 || (encoding == SourceEncoding.Auto && (bom > 0 || Utf8.IsValid(bytes))))
        {
            return Encoding.UTF8.GetString(bytes, bom, bytes.Length - bom);
        }

        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        return Encoding.GetEncoding(1251).GetString(bytes);
    }
}
