using System;
using System.CodeDom.Compiler;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

namespace OneC77.Syntax.Generated;

[GeneratedCode("ANTLR", "4.13.2")]
[CLSCompliant(false)]
public interface IOneC77ParserVisitor<Result> : IParseTreeVisitor<Result>
{
    Result VisitModule([NotNull] OneC77Parser.ModuleContext context);
    Result VisitVars([NotNull] OneC77Parser.VarsContext context);
    Result VisitVariableDeclaration([NotNull] OneC77Parser.VariableDeclarationContext context);
    Result VisitVariables([NotNull] OneC77Parser.VariablesContext context);
    Result VisitVariable([NotNull] OneC77Parser.VariableContext context);
    Result VisitMethods([NotNull] OneC77Parser.MethodsContext context);
    Result VisitMethod([NotNull] OneC77Parser.MethodContext context);
    Result VisitProcedure([NotNull] OneC77Parser.ProcedureContext context);
    Result VisitFunction([NotNull] OneC77Parser.FunctionContext context);
    Result VisitMethodHeader([NotNull] OneC77Parser.MethodHeaderContext context);
    Result VisitParameters([NotNull] OneC77Parser.ParametersContext context);
    Result VisitParameter([NotNull] OneC77Parser.ParameterContext context);
    Result VisitMethodVars([NotNull] OneC77Parser.MethodVarsContext context);
    Result VisitStatements([NotNull] OneC77Parser.StatementsContext context);
    Result VisitStatement([NotNull] OneC77Parser.StatementContext context);
    Result VisitLabeledStatement([NotNull] OneC77Parser.LabeledStatementContext context);
    Result VisitOperator([NotNull] OneC77Parser.OperatorContext context);
    Result VisitAssignable([NotNull] OneC77Parser.AssignableContext context);
    Result VisitMethodCall([NotNull] OneC77Parser.MethodCallContext context);
    Result VisitSubMethodCall([NotNull] OneC77Parser.SubMethodCallContext context);
    Result VisitPostfix([NotNull] OneC77Parser.PostfixContext context);
    Result VisitMemberName([NotNull] OneC77Parser.MemberNameContext context);
    Result VisitArgumentList([NotNull] OneC77Parser.ArgumentListContext context);
    Result VisitArgument([NotNull] OneC77Parser.ArgumentContext context);
    Result VisitTryBlock([NotNull] OneC77Parser.TryBlockContext context);
    Result VisitIfBlock([NotNull] OneC77Parser.IfBlockContext context);
    Result VisitWhileBlock([NotNull] OneC77Parser.WhileBlockContext context);
    Result VisitForBlock([NotNull] OneC77Parser.ForBlockContext context);
    Result VisitLogic([NotNull] OneC77Parser.LogicContext context);
    Result VisitOrExpression([NotNull] OneC77Parser.OrExpressionContext context);
    Result VisitAndExpression([NotNull] OneC77Parser.AndExpressionContext context);
    Result VisitComparisonExpression([NotNull] OneC77Parser.ComparisonExpressionContext context);
    Result VisitComparator([NotNull] OneC77Parser.ComparatorContext context);
    Result VisitExpression([NotNull] OneC77Parser.ExpressionContext context);
    Result VisitAdditiveExpression([NotNull] OneC77Parser.AdditiveExpressionContext context);
    Result VisitMultiplicativeExpression([NotNull] OneC77Parser.MultiplicativeExpressionContext context);
    Result VisitUnaryExpression([NotNull] OneC77Parser.UnaryExpressionContext context);
    Result VisitExprBin([NotNull] OneC77Parser.ExprBinContext context);
    Result VisitOperation([NotNull] OneC77Parser.OperationContext context);
    Result VisitConstant([NotNull] OneC77Parser.ConstantContext context);
}
