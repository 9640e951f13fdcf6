/*
 * Warns when a Task or ValueTask is waited on synchronously through .Result or .Wait, and on any
 * .GetAwaiter().GetResult() chain. AnalyzeMember runs on every simple member access and classifies
 * it into a violation kind. The finding is then dropped when IsAutoAllowedContext places it inside
 * a static Main, a parameterless Dispose, a finalizer or a static constructor, or when
 * HasAllowComment finds the marker on the enclosing statement. The violation kind fills the {0}
 * slot of the message.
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
/// RexA005：禁止对异步操作使用 .GetAwaiter().GetResult() / .Result / .Wait()。
/// 这些同步等待方式会造成 UI 线程死锁（WPF Dispatcher.Invoke 阻塞）和
/// 线程池饥饿（Thread.Sleep 阻塞),违反 CLAUDE.md「WPF 防止阻塞 UI 线程」。
///
/// 评审报告（2026-05-03）：
/// 全项目 27 处违规集中于通讯（TorqueController）/ 安全（RobotController Stop）/
/// 告警（NotificationService）等关键路径。
///
/// 实施策略：
/// - 自动豁免：static Main / 无参 Dispose / 静态构造 / Finalizer 内调用一律不报
/// - 其他特殊场景用 // rexa005-allow:原因 注释白名单
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA005_NoSyncWaitOnAsync : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA005";
    private const string AllowMarker = "rexa005-allow";

    private static readonly DiagnosticDescriptor Rule = new DiagnosticDescriptor(
        id: DiagnosticId,
        title: "禁止对异步操作使用 GetAwaiter().GetResult() / .Result / .Wait()",
        messageFormat: "同步等待异步操作（{0}）会导致 UI 死锁与线程池饥饿；改用 await，或加 '// rexa005-allow:<原因>' 白名单注释",
        category: "BRAVANIA.Reliability",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description:
            "同步阻塞异步操作是 WPF 应用 UI 线程死锁、线程池饥饿和急停延迟的最大风险。" +
            "评审报告 2026-05-03 标记为 P0-1，全项目 27 处违规集中于通讯/安全/告警关键路径。" +
            "正确做法：" +
            "1) 调用方改 async 方法，用 await；" +
            "2) 入口/Dispose/静态构造等不可避免场景，本规则会自动豁免；" +
            "3) 其他特殊场景请加 '// rexa005-allow:<原因>' 注释，明示设计意图。");

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        // The trigger is the member access, not the invocation, so task.Wait used as a method
        // group is flagged just like task.Wait().
        context.RegisterSyntaxNodeAction(AnalyzeMember, SyntaxKind.SimpleMemberAccessExpression);
    }

    private static void AnalyzeMember(SyntaxNodeAnalysisContext context)
    {
        // 触发点：MemberAccess "GetResult" / "Result" / "Wait"
        if (context.Node is not MemberAccessExpressionSyntax memberAccess)
        {
            return;
        }

        // 三个禁止成员：GetResult / Result / Wait
        var memberName = memberAccess.Name.Identifier.ValueText;
        string? violationKind = null;

        if (memberName == "GetResult")
        {
            // 必须是 .GetAwaiter().GetResult() 模式：父节点是 GetAwaiter() 调用
            if (memberAccess.Expression is InvocationExpressionSyntax innerInvocation
                && innerInvocation.Expression is MemberAccessExpressionSyntax innerMember
                && innerMember.Name.Identifier.ValueText == "GetAwaiter")
            {
                violationKind = ".GetAwaiter().GetResult()";
            }
        }
        else if (memberName == "Result")
        {
            // .Result 必须作用于 Task / ValueTask 类型，而不是任意对象
            var memberType = context.SemanticModel.GetTypeInfo(memberAccess.Expression).Type;
            // Task<T> and ValueTask<T> have the simple names Task and ValueTask, so generic tasks
            // match too. A Result member on any other type is ignored.
            if (IsTaskType(memberType))
            {
                violationKind = ".Result";
            }
        }
        else if (memberName == "Wait")
        {
            var memberType = context.SemanticModel.GetTypeInfo(memberAccess.Expression).Type;
            if (IsTaskType(memberType))
            {
                violationKind = ".Wait()";
            }
        }

        if (violationKind is null)
        {
            return;
        }

        // 自动豁免：static Main / 无参 Dispose / Finalizer / 静态构造
        if (IsAutoAllowedContext(memberAccess))
        {
            return;
        }

        // 解析白名单注释
        if (HasAllowComment(memberAccess))
        {
            return;
        }

        context.ReportDiagnostic(Diagnostic.Create(Rule, memberAccess.Name.GetLocation(), violationKind));
    }

    private static bool IsTaskType(ITypeSymbol? type)
    {
        if (type is null)
        {
            return false;
        }

        // The namespace comparison rejects user types that happen to be named Task. A null type,
        // as for an unresolved expression, has already returned false above.
        if (type.ContainingNamespace?.ToDisplayString() != "System.Threading.Tasks")
        {
            return false;
        }

        return type.Name == "Task" || type.Name == "ValueTask";
    }

    private static bool IsAutoAllowedContext(SyntaxNode node)
    {
        // 沿祖先查找所在方法/构造函数/属性，检查是否 Main / Dispose / 静态构造 / Finalizer
        for (var current = node.Parent; current != null; current = current.Parent)
        {
            switch (current)
            {
                case MethodDeclarationSyntax method:
                    if (method.Identifier.ValueText == "Main"
                        && method.Modifiers.Any(m => m.IsKind(SyntaxKind.StaticKeyword)))
                    {
                        return true;
                    }

                    // Only the parameter count is tested, so Dispose() is exempt whether static or
                    // instance, while Dispose(bool disposing) is reported.
                    if (method.Identifier.ValueText == "Dispose"
                        && method.ParameterList.Parameters.Count == 0)
                    {
                        return true;
                    }

                    return false;

                case DestructorDeclarationSyntax:
                    // Finalizer 不能 await，GetResult 合理
                    return true;

                case ConstructorDeclarationSyntax ctor:
                    // 构造函数内阻塞首次进入方法体 → 几乎必然死锁
                    // 唯一例外：static 构造函数（只运行一次）
                    if (ctor.Modifiers.Any(m => m.IsKind(SyntaxKind.StaticKeyword)))
                    {
                        return true;
                    }

                    return false;

                // Reaching an accessor or local function ends the search with no exemption, even
                // when an exempt method encloses it.
                case AccessorDeclarationSyntax:
                case LocalFunctionStatementSyntax:
                    // 局部函数/属性访问器也不建议，但不在自动豁免范围内
                    return false;
            }
        }

        // Code outside every listed member kind, such as a field initializer, is never
        // auto-exempted.
        return false;
    }

    private static bool HasAllowComment(SyntaxNode node)
    {
        // The marker must sit in the leading trivia of the nearest statement or in its end-of-line
        // trailing trivia. Documentation comments are not searched.
        var statement = node.FirstAncestorOrSelf<StatementSyntax>();
        if (statement is null)
        {
            return false;
        }

        foreach (var trivia in statement.GetLeadingTrivia().Concat(statement.GetTrailingTrivia()))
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
