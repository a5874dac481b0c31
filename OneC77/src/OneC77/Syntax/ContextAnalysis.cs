/*
 * Defines a lookup of code documents by reference, plus enums for the check mode, how complete the
 * context is, and kinds of unresolved reference.
 */
namespace OneC77.Syntax;

public interface ICodeDocumentProvider
{
    /// <summary>
    /// The result is nullable, so callers must handle a missing document.
    /// </summary>
    CodeDocument? GetDocument(CodeReference reference);
}

public enum CheckMode
{
    Syntax = 0,
    SyntaxAndContext = 1
}

public enum ContextCompleteness
{
    None = 0,
    Partial = 1,
    Complete = 2
}

public enum UnresolvedReferenceKind
{
    LocalVariable = 0,
    CurrentProcedure = 1,
    FormAttribute = 2,
    ObjectAttribute = 3,
    TablePart = 4,
    TablePartColumn = 5,
    ExternalComponentMember = 6,
    MetadataObject = 7
}
