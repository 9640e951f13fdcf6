/*
 * Warns on calls of the form X.Show(...) whose receiver text is MessageBox or ends in .MessageBox
 * and whose method, when the compiler resolves one, belongs to MessageBox in System.Windows or
 * System.Windows.Forms. Each check in AnalyzeInvocation returns early. HasAllowComment runs last,
 * so the marker is looked for only on calls that would otherwise be reported.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA003：禁止直接调用 MessageBox.Show（应使用 IMessageDialogService）。
/// 真需要原生对话框（如安全关键场景）可加 // rexa003-allow 注释逃生。
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA003_NoMessageBoxShow : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA003";
    private const string AllowMarker = "rexa003-allow";

    private static readonly DiagnosticDescriptor Rule = new DiagnosticDescriptor(
        id: DiagnosticId,
        title: "禁止使用 MessageBox.Show",
        messageFormat: "请使用 IMessageDialogService 替代 MessageBox.Show（错误反馈选型表见 CLAUDE.md §5.2）",
        category: "BRAVANIA.UI",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description: "MessageBox.Show 绕过 BRAVANIA 的统一错误反馈系统：无法被 i18n 翻译、风格不一致（系统原生 vs 应用主题）、无法被测试 mock。应注入 IMessageDialogService 调用 ShowError / ShowInfo / ShowWarning / ShowConfirm。");

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        // Generated code is neither analyzed nor reported, so MessageBox calls in generated files
        // produce no warning.
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        context.RegisterSyntaxNodeAction(AnalyzeInvocation, SyntaxKind.InvocationExpression);
    }

    private static void AnalyzeInvocation(SyntaxNodeAnalysisContext context)
    {
        if (context.Node is not InvocationExpressionSyntax invocation)
        {
            return;
        }

        // Only member-access calls go on, so an unqualified Show(...), such as one reached through
        // a using static import, never reaches the later checks.
        if (invocation.Expression is not MemberAccessExpressionSyntax memberAccess)
        {
            return;
        }

        if (memberAccess.Name.Identifier.ValueText != "Show")
        {
            return;
        }

        // 接收者必须是 MessageBox 类型（System.Windows.MessageBox 或 System.Windows.Forms.MessageBox）
        var receiverText = memberAccess.Expression.ToString();
        // This text test runs before the costlier semantic lookup. System.Windows.MessageBox
        // passes through the suffix match, while an alias such as MB.Show does not.
        if (receiverText != "MessageBox" && !receiverText.EndsWith(".MessageBox", StringComparison.Ordinal))
        {
            return;
        }

        // 通过 SemanticModel 二次确认；符号无法解析时按接收者文本判定
        var symbolInfo = context.SemanticModel.GetSymbolInfo(memberAccess);
        // && binds tighter than ||, so this returns when the resolved member's type is not named
        // MessageBox or its namespace is neither allowed one. A null symbol skips the test,
        // leaving the text match to decide.
        if (symbolInfo.Symbol is not null
            && (symbolInfo.Symbol.ContainingType?.Name != "MessageBox"
                || symbolInfo.Symbol.ContainingType.ContainingNamespace?.ToString() != "System.Windows"
                && symbolInfo.Symbol.ContainingType.ContainingNamespace?.ToString() != "System.Windows.Forms"))
        {
            return;
        }

        // 检查逃生注释
        if (HasAllowComment(invocation))
        {
            return;
        }

        context.ReportDiagnostic(Diagnostic.Create(Rule, memberAccess.GetLocation()));
    }

    /// <summary>
    /// 检查 invocation 的前导注释或所在行的尾随注释是否含 // rexa003-allow。
    /// </summary>
    private static bool HasAllowComment(SyntaxNode node)
    {
        // The marker is searched on the nearest enclosing statement, so a comment on the line
        // above it or at the end of its line counts. A call with no enclosing statement, as in an
        // expression-bodied member, cannot be exempted.
        var statement = node.FirstAncestorOrSelf<StatementSyntax>();
        if (statement is null)
        {
            return false;
        }

        var leadingTrivia = statement.GetLeadingTrivia();
        var trailingTrivia = statement.GetTrailingTrivia();
        foreach (var trivia in leadingTrivia.Concat(trailingTrivia))
        {
            if (trivia.Kind() == SyntaxKind.SingleLineCommentTrivia
                || trivia.Kind() == SyntaxKind.MultiLineCommentTrivia)
            {
                if (trivia.ToString().IndexOf(AllowMarker, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
