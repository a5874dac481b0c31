/*
 * Holds a parsed code block as two lists that callers fill in place, one of expression nodes and
 * one of jump statements, plus a settable executable flag.
 */
using System.Collections.Generic;
using Antlr4.Runtime;
using Validation;
namespace Ast
{
    internal sealed record TreeNode(BlockKind Kind, string Text, List<uint> Children);
    /// <summary>
    /// UnwindCount defaults to zero and Source to null, so callers may omit both.
    /// </summary>
    internal sealed record JumpStatement(JumpKind Kind, string Target, uint Expression, bool HasExpression, uint JumpTarget, uint UnwindCount = 0, ParserRuleContext Source = null);
    internal sealed class CodeBlock
    {
        private bool executable;
        public bool Executable
        {
            get => this.executable;
            set => this.executable = value;
        }
        /// <summary>
        /// Returns the live list rather than a copy, so additions by callers change the block
        /// itself.
        /// </summary>
        public List<TreeNode> Expressions => expressions;
        public List<JumpStatement> Statements => statements;
        private readonly List<TreeNode> expressions = new();
        private readonly List<JumpStatement> statements = new();
    }
}
