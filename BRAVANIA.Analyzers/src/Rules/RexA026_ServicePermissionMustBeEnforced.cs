/*
 * Reports RexA026 when a method declaration has RequiresServicePermissionAttribute but its block
 * or expression body contains no invocation named EnsureHasPermission. The attribute is recognized
 * through the semantic model by its full type name. The call is matched only by syntax: any call
 * of that name counts, whatever its receiver or argument.
 */
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

#nullable enable

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA026 — 标了 <c>[RequiresServicePermission]</c> 的方法必须调用 <c>EnsureHasPermission</c> 实际执行权限检查。
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA026_ServicePermissionMustBeEnforced : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA026";

    private static readonly DiagnosticDescriptor Rule = new(
        id: DiagnosticId,
        title: "声明服务权限的方法必须调用 EnsureHasPermission",
        messageFormat: "方法 '{0}' 标了 [RequiresServicePermission]，但方法体未调用 EnsureHasPermission 执行权限检查",
        category: "BRAVANIA.Security",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description: "[RequiresServicePermission] 只是声明，不会自动校验权限。方法体必须调用 ISecurityService.EnsureHasPermission(权限码)，否则任何调用方都能绕过权限执行服务操作。代码修复会在方法首行插入该调用。");

    private const string AttributeFullName = "BRAVANIA.Core.Security.RequiresServicePermissionAttribute";
    private const string EnforceMethodName = "EnsureHasPermission";

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics { get; }
        = ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        // Generated code is neither analyzed nor reported on.
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        context.RegisterSyntaxNodeAction(AnalyzeMethod, SyntaxKind.MethodDeclaration);
    }

    /// <summary>
    /// Reports at the method name when the method carries the attribute and no invocation in its
    /// body is named EnsureHasPermission. Methods without a body are skipped.
    /// </summary>
    private static void AnalyzeMethod(SyntaxNodeAnalysisContext context)
    {
        if (context.Node is not MethodDeclarationSyntax method)
        {
            return;
        }

        // Abstract, interface, extern and partial-definition methods have neither body form and
        // are skipped; expression-bodied methods are checked like block bodies.
        SyntaxNode? body = (SyntaxNode?)method.Body ?? method.ExpressionBody;
        if (body is null)
        {
            return;
        }

        // GetTypeInfo on an attribute returns its attribute class, so the short name, the
        // Attribute suffix and aliases all match. An attribute that does not resolve has no type
        // and does not match.
        bool hasAttribute = method.AttributeLists
            .SelectMany(list => list.Attributes)
            .Any(attr => context.SemanticModel.GetTypeInfo(attr).Type?.ToDisplayString() == AttributeFullName);
        if (!hasAttribute)
        {
            return;
        }

        // DescendantNodes also walks into lambdas and local functions inside the body, so a call
        // there satisfies the rule. Both _guard.EnsureHasPermission(...) and a bare
        // EnsureHasPermission(...) match.
        bool enforces = body.DescendantNodes().OfType<InvocationExpressionSyntax>().Any(invocation => invocation.Expression switch
        {
            MemberAccessExpressionSyntax memberAccess => memberAccess.Name.Identifier.ValueText == EnforceMethodName,
            IdentifierNameSyntax identifier => identifier.Identifier.ValueText == EnforceMethodName,
            _ => false
        });
        if (enforces)
        {
            return;
        }

        // The diagnostic is placed on the method name, which is also the message argument.
        context.ReportDiagnostic(Diagnostic.Create(Rule, method.Identifier.GetLocation(), method.Identifier.ValueText));
    }
}
