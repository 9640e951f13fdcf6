/*
 * Warns on catch clauses that declare the type System.Exception, placing the report on the catch
 * keyword. AnalyzeCatch resolves the declared type through the semantic model. Three escapes then
 * suppress the report in turn: a when filter, any throw inside the block, or the allow marker
 * found by HasAllowComment. A catch with no declaration, or with any other type including
 * subclasses of Exception, is not reported here.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA011：禁止裸 <c>catch (Exception) { ... }</c>。
/// 评审报告发现项目内 380 处 <c>catch (Exception)</c>，约 70% 为
/// "记录日志后继续"模式，无恢复路径，属于"反模式捕获"。
///
/// 动机（高层审计 + 评审）：
/// 裸 catch (Exception) 会掩盖真实故障（OOM / SerialPort 死锁 / TCP 重连失败 / NullRef）；
/// 工控软件要在故障时可恢复-可分类-可诊断，笼统捕获做不到。
///
/// 实施策略：
/// - 检测 <c>catch (Exception)</c> / <c>catch (Exception ex)</c> 形式
/// - 不报：catch (Exception) when (predicate) —— 已加 when 过滤视为有意
/// - 不报：catch 块内有 throw（包装或重抛）
/// - 不报：白名单注释 // rexa011-allow:原因
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA011_NoBareCatch : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA011";
    private const string AllowMarker = "rexa011-allow";

    private static readonly DiagnosticDescriptor Rule = new DiagnosticDescriptor(
        id: DiagnosticId,
        title: "禁止裸 catch (Exception)",
        messageFormat: "裸 catch (Exception) 会掩盖真实故障；改捕获具体异常 / 加 when 过滤 / 重新抛出 / 或加 '// rexa011-allow:<原因>' 注释",
        category: "BRAVANIA.Reliability",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description:
            "评审发现项目内 380 处 catch (Exception)，约 70% 为'记录日志后继续'模式，无恢复路径，使工控故障无法分类与诊断。" +
            "裸 catch 也会吞掉 OutOfMemoryException / StackOverflowException 等致命错误。" +
            "推荐做法：" +
            "1) 优先捕获领域异常（MotionFaultException / IoTimeoutException / HardwareDisconnectedException 等，详见 Sprint 7 Task 7.1）；" +
            "2) 必须捕获 Exception 时加 when 过滤；" +
            "3) catch 内 throw; 重抛或 throw new BRAVANIAException(...) 包装；" +
            "4) 真要吞掉，用 '// rexa011-allow:<原因>' 注释明示意图。");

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

        // 必须有 catch (Type [name]) 声明
        var declaration = catchClause.Declaration;
        // A catch with no parenthesized type has no declaration and falls outside this rule.
        if (declaration is null)
        {
            return;
        }

        // 类型必须是 System.Exception（catch (Exception) 形式）
        var typeSymbol = context.SemanticModel.GetTypeInfo(declaration.Type).Type;
        if (typeSymbol is null)
        {
            return;
        }

        // Comparing the resolved display name means Exception, System.Exception and a using alias
        // of it all match, while a derived type like InvalidOperationException does not.
        if (typeSymbol.ToDisplayString() != "System.Exception")
        {
            return;
        }

        // 已加 when 过滤器 → 视为有意
        if (catchClause.Filter is not null)
        {
            return;
        }

        // catch 块内有 throw → 视为重抛或包装，不报
        if (HasThrowStatement(catchClause.Block))
        {
            return;
        }

        // 白名单
        if (HasAllowComment(catchClause))
        {
            return;
        }

        context.ReportDiagnostic(Diagnostic.Create(Rule, catchClause.CatchKeyword.GetLocation()));
    }

    /// <summary>检查 catch 块中是否包含任何 throw 子句（throw; / throw new X / throw ex）。</summary>
    private static bool HasThrowStatement(BlockSyntax? block)
    {
        if (block is null)
        {
            return false;
        }

        // DescendantNodes also enters nested lambdas, local functions and inner try blocks, so a
        // throw statement or a throw expression such as x ?? throw new ArgumentException() counts
        // wherever it sits in the block.
        foreach (var descendant in block.DescendantNodes())
        {
            if (descendant is ThrowStatementSyntax)
            {
                return true;
            }

            // throw expression (throw new Exception()) 也算
            if (descendant is ThrowExpressionSyntax)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>检查白名单注释 // rexa011-allow:reason。</summary>
    private static bool HasAllowComment(CatchClauseSyntax catchClause)
    {
        // 1) catch 关键字前的 trivia（涵盖 catch 上方一行注释）
        if (HasMarkerInTrivias(catchClause.GetLeadingTrivia()))
        {
            return true;
        }

        // 2) catch 块内部任意 trivia（空 catch 块内常用 // 说明）
        foreach (var trivia in catchClause.DescendantTrivia(descendIntoTrivia: true))
        {
            if (IsAllowCommentTrivia(trivia))
            {
                return true;
            }
        }

        return false;
    }

    private static bool HasMarkerInTrivias(IEnumerable<SyntaxTrivia> trivias)
    {
        // Returns true on the first qualifying trivia. An empty sequence yields false.
        foreach (var trivia in trivias)
        {
            if (IsAllowCommentTrivia(trivia))
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsAllowCommentTrivia(SyntaxTrivia t)
    {
        var kind = t.Kind();
        if (kind != SyntaxKind.SingleLineCommentTrivia
            && kind != SyntaxKind.MultiLineCommentTrivia)
        {
            return false;
        }

        return t.ToString().IndexOf(AllowMarker, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
