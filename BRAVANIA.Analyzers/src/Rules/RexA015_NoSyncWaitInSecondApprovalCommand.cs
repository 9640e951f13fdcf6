/*
 * Reports blocking waits on tasks inside methods whose PermissionCommand attribute sets
 * RequireSecondApproval to a constant true. Each method declaration with a body is first checked
 * for that attribute through the semantic model. Every member access in the body is then examined,
 * including those inside lambdas and local functions. GetAwaiter().GetResult() chains are matched
 * by syntax alone, while .Result and .Wait are reported only when the receiver is a Task or
 * ValueTask from System.Threading.Tasks. One diagnostic is raised per occurrence, placed on the
 * member name.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

#nullable enable

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA015 — 双人复核命令方法禁止出现同步等待模式（.Result/.Wait()/.GetAwaiter().GetResult()）。
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed partial class RexA015_NoSyncWaitInSecondApprovalCommand : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA015";

    private static readonly DiagnosticDescriptor Rule = new(
        id: DiagnosticId,
        title: "双人复核命令禁止在 UI 线程同步等待",
        messageFormat: "方法 '{0}' 标了 [PermissionCommand(RequireSecondApproval = true)]，禁止使用 {1} 同步等待异步操作（v3 方案 §7）",
        category: "BRAVANIA.Security",
        defaultSeverity: DiagnosticSeverity.Error,
        isEnabledByDefault: true,
        description: "双人复核命令需要弹出审批人验证对话框并等待输入，整个流程必然异步。若方法体内同步等待异步操作（.Result / .Wait() / .GetAwaiter().GetResult()），会在 UI 线程上死锁，导致软件冻结、急停按钮无响应等致命后果。请将整个方法改为 async，并使用 await。");

    /// <summary>
    /// Compared with the display string of each resolved attribute type.
    /// </summary>
    private const string PermissionCommandFullName = "BRAVANIA.Core.Security.PermissionCommandAttribute";

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics { get; }
        = ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        context.RegisterSyntaxNodeAction(AnalyzeMethod, SyntaxKind.MethodDeclaration);
    }

    private static void AnalyzeMethod(SyntaxNodeAnalysisContext context)
    {
        if (context.Node is not MethodDeclarationSyntax method)
        {
            return;
        }

        // Abstract, extern and partial-definition declarations have no body to scan.
        if (method.Body is null && method.ExpressionBody is null)
        {
            return;
        }

        if (!HasSecondApprovalRequirement(method, context.SemanticModel))
        {
            return;
        }

        // The block body wins when present. Otherwise the check above guarantees ExpressionBody is
        // non-null.
        var bodyOrExpression = (SyntaxNode?)method.Body ?? method.ExpressionBody!;

        // DescendantNodes walks into nested lambdas, local functions and anonymous methods. A wait
        // inside any of them is reported against the enclosing method's name.
        foreach (MemberAccessExpressionSyntax memberAccess in bodyOrExpression.DescendantNodes().OfType<MemberAccessExpressionSyntax>())
        {
            string memberName = memberAccess.Name.Identifier.ValueText;
            string? violation = null;

            if (memberName == "GetResult")
            {
                // Only the shape x.GetAwaiter().GetResult() counts, and the receiver's type is not
                // checked, so awaiters of any type match. A GetResult call on a stored awaiter
                // variable does not match.
                if (memberAccess.Expression is InvocationExpressionSyntax innerInvocation
                    && innerInvocation.Expression is MemberAccessExpressionSyntax innerMember
                    && innerMember.Name.Identifier.ValueText == "GetAwaiter")
                {
                    violation = ".GetAwaiter().GetResult()";
                }
            }
            else if (memberName == "Result")
            {
                // The receiver's type decides the outcome: task.Result is reported, while a Result
                // property on an unrelated type is not.
                var exprType = context.SemanticModel.GetTypeInfo(memberAccess.Expression).Type;
                if (IsTaskType(exprType))
                {
                    violation = ".Result";
                }
            }
            else if (memberName == "Wait")
            {
                // This matches the member access itself, so any overload such as Wait(timeout) is
                // reported. A method group such as task.Wait passed as a delegate is reported too.
                var exprType = context.SemanticModel.GetTypeInfo(memberAccess.Expression).Type;
                if (IsTaskType(exprType))
                {
                    violation = ".Wait()";
                }
            }

            if (violation is not null)
            {
                context.ReportDiagnostic(Diagnostic.Create(Rule, memberAccess.Name.GetLocation(), method.Identifier.ValueText, violation));
            }
        }
    }

    private static bool HasSecondApprovalRequirement(MethodDeclarationSyntax method, SemanticModel semanticModel)
    {
        foreach (AttributeListSyntax attrList in method.AttributeLists)
        {
            foreach (AttributeSyntax attr in attrList.Attributes)
            {
                // Other attributes on the method are skipped. A PermissionCommand written without
                // parentheses has no arguments and so cannot require approval.
                string? attrFullName = semanticModel.GetTypeInfo(attr).Type?.ToDisplayString();
                if (attrFullName != PermissionCommandFullName)
                {
                    continue;
                }

                if (attr.ArgumentList is null)
                {
                    continue;
                }

                foreach (AttributeArgumentSyntax arg in attr.ArgumentList.Arguments)
                {
                    // Only the property-assignment form RequireSecondApproval = ... counts. A
                    // colon-named constructor argument with that name would not match.
                    if (arg.NameEquals?.Name.Identifier.ValueText != "RequireSecondApproval")
                    {
                        continue;
                    }

                    // The value must be a compile-time constant. RequireSecondApproval = true, or
                    // a const bool holding true, qualifies. A non-constant expression or false
                    // leaves the method unchecked.
                    Optional<object?> constantValue = semanticModel.GetConstantValue(arg.Expression);
                    if (constantValue.HasValue && constantValue.Value is bool b && b)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private static bool IsTaskType(ITypeSymbol? type)
    {
        if (type is null)
        {
            return false;
        }

        // Name ignores type arguments, so Task<int> and ValueTask<string> report Task and
        // ValueTask and match as well.
        string typeName = type.Name;
        string ns = type.ContainingNamespace?.ToDisplayString() ?? string.Empty;

        if (ns != "System.Threading.Tasks")
        {
            return false;
        }

        return typeName == "Task" || typeName == "ValueTask";
    }
}
