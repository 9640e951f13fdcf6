/*
 * Reports an error on every catch clause whose block has no statements and no comment between its
 * braces, placing it on the catch keyword. Any statement, even a lone return, or any comment
 * inside the braces silences it. The comment's wording is not inspected.
 */
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA004：禁止空 catch 块（必须含日志或注释）。
/// 完全空的 catch 让异常无法追溯，工控软件大忌。
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA004_NoEmptyCatch : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA004";

    private static readonly DiagnosticDescriptor Rule = new DiagnosticDescriptor(
        id: DiagnosticId,
        title: "空 catch 块必须补日志或注释",
        messageFormat: "空 catch 块需要补 _logger?.Warn(...) 或加 '// 故意吞掉：xxx' 注释说明原因",
        category: "BRAVANIA.Reliability",
        defaultSeverity: DiagnosticSeverity.Error,
        isEnabledByDefault: true,
        description: "完全空的 catch 块会让异常无法追溯，属于工控软件大忌（违反 CLAUDE.md「不要吞没异常」）。" +
            "至少应该：" +
            "1) 调用 _logger?.Warn(ex.Message) 或 _logger?.Error(ex.Message, ex)；" +
            "2) 或在 catch 块内加注释说明为什么吞掉是合理的（例如 OperationCanceledException 在停止流程中）。");

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        context.RegisterSyntaxNodeAction(AnalyzeCatch, SyntaxKind.CatchClause);
    }

    private static void AnalyzeCatch(SyntaxNodeAnalysisContext context)
    {
        if (context.Node is not CatchClauseSyntax catchClause)
        {
            return;
        }

        var block = catchClause.Block;
        // A clause without a block is skipped rather than reported.
        if (block is null)
        {
            return;
        }

        // 块内有任何语句（含 invocation / return / throw 等）→ 至少有逻辑，不报
        if (block.Statements.Count > 0)
        {
            return;
        }

        // 块为空：检查花括号之间是否有注释 trivia
        // 只在没有任何注释时报警。注释存在则视为故意
        var innerTrivia = block.OpenBraceToken.TrailingTrivia
            .AddRange(block.CloseBraceToken.LeadingTrivia);

        // A comment on the same line as the opening brace is trailing trivia of that brace, while
        // comments on later lines are leading trivia of the closing brace. Joining both lists
        // covers either placement, e.g. catch { followed by // ignored on its own line.
        foreach (var trivia in innerTrivia)
        {
            var kind = trivia.Kind();
            // Documentation-comment kinds are accepted too, so a /// line inside the block also
            // counts as an explanation.
            if (kind == SyntaxKind.SingleLineCommentTrivia
                || kind == SyntaxKind.MultiLineCommentTrivia
                || kind == SyntaxKind.SingleLineDocumentationCommentTrivia
                || kind == SyntaxKind.MultiLineDocumentationCommentTrivia)
            {
                return;
            }
        }

        context.ReportDiagnostic(Diagnostic.Create(Rule, catchClause.CatchKeyword.GetLocation()));
    }
}
