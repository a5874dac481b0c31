using OneC77.Syntax;

// Checks the syntax of the module file, then, when it is valid, its identifiers.
var path = args[0];
var syntax = SyntaxChecker.CheckFile(path);
var lines = syntax.Diagnostics.Select(d => $"{d.Line}:{d.Column} {d.Severity} {d.Code} {d.Message}").ToList();
if (syntax.IsValid)
{
    var context = SyntaxChecker.Check(new CodeDocument(File.ReadAllText(path), path), CheckMode.SyntaxAndContext);
    lines.AddRange(context.Diagnostics.Select(d => $"{d.Line}:{d.Column} {d.Severity} {d.Code} {d.Message}"));
}

Console.WriteLine(lines.Count == 0 ? "OK" : string.Join(Environment.NewLine, lines));
