/*
 * Registers a RexA026 fix that inserts an EnsureHasPermission call as the first statement of a
 * method carrying RequiresServicePermission. The attribute and the security field are found
 * through the semantic model while registering, and InsertEnforceCallAsync then edits only syntax.
 * The attribute argument expression is reused unchanged, and EnsureUsing adds
 * BRAVANIA.Core.Security afterwards. Expression-bodied and bodiless methods get no fix.
 */
using System;
using System.Collections.Immutable;
using System.Composition;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Formatting;

namespace BRAVANIA.Analyzers.CodeFixes;

/// <summary>
/// REXA026 代码修复：composite 方法声明 <c>[RequiresServicePermission]</c> 但未调
/// <c>EnsureHasPermission</c>。<b>实际执行权限检查</b>。
///
/// <para>修复步骤:
/// <list type="number">
/// <item>从 [RequiresServicePermission(expr)] 读出表达式。</item>
/// <item>查找类内第一个 ISecurityService 字段（找不到时用 _security）。</item>
/// <item>在方法体顶部插入 <c>{fieldName}.EnsureHasPermission(expr);</c>。</item>
/// <item>缺 <c>using BRAVANIA.Core.Security;</c> 时自动补上。</item>
/// </list></para>
/// </summary>
[ExportCodeFixProvider(LanguageNames.CSharp, Name = "RexA026CodeFixProvider")]
[Shared]
public sealed class RexA026CodeFixProvider : CodeFixProvider
{
    /// <summary>
    /// Compared to ToDisplayString output, so any attribute spelling (short, with the Attribute
    /// suffix or fully qualified) that binds to this type matches.
    /// </summary>
    private const string AttributeFullName = "BRAVANIA.Core.Security.RequiresServicePermissionAttribute";
    /// <summary>
    /// Matched exactly against the field's declared type, so a field typed as a class implementing
    /// this interface is not picked.
    /// </summary>
    private const string SecurityServiceFullName = "BRAVANIA.Core.Abstractions.ISecurityService";

    public override ImmutableArray<string> FixableDiagnosticIds => ImmutableArray.Create("RexA026");

    public override FixAllProvider GetFixAllProvider() => WellKnownFixAllProviders.BatchFixer;

    public override async Task RegisterCodeFixesAsync(CodeFixContext context)
    {
        var root = await context.Document.GetSyntaxRootAsync(context.CancellationToken).ConfigureAwait(false);
        if (root == null) return;

        var diagnostic = context.Diagnostics[0];
        var node = root.FindNode(diagnostic.Location.SourceSpan);
        var method = node.FirstAncestorOrSelf<MethodDeclarationSyntax>();
        // Body is null for expression-bodied, abstract, extern or interface methods without a
        // block; those get no fix.
        if (method?.Body == null) return;

        var semanticModel = await context.Document.GetSemanticModelAsync(context.CancellationToken).ConfigureAwait(false);
        if (semanticModel == null) return;

        // 提取属性参数表达式
        ExpressionSyntax? codeExpr = null;
        foreach (var attrList in method.AttributeLists)
        {
            foreach (var attr in attrList.Attributes)
            {
                var attrType = semanticModel.GetTypeInfo(attr).Type;
                if (attrType?.ToDisplayString() == AttributeFullName
                    && attr.ArgumentList != null
                    && attr.ArgumentList.Arguments.Count > 0)
                {
                    // Takes the first argument's expression whatever its form, e.g.
                    // PermissionCodes.Order.Create or a string literal, and copies it as written.
                    codeExpr = attr.ArgumentList.Arguments[0].Expression;
                    break;
                }
            }
            // Stops the outer loop too, so the first matching attribute across all lists wins.
            if (codeExpr != null) break;
        }
        if (codeExpr == null) return;

        // A method in a struct or record finds no class declaration, and for a partial class only
        // this declaration's members are searched; either way the fallback name may be used.
        var containingClass = method.FirstAncestorOrSelf<ClassDeclarationSyntax>();
        // The fallback "_security" is used as-is, without checking that the class declares it.
        var fieldName = FindSecurityFieldName(containingClass, semanticModel) ?? "_security";
        var title = $"在方法首行插入 {fieldName}.EnsureHasPermission(...)";

        context.RegisterCodeFix(
            CodeAction.Create(
                title: title,
                createChangedDocument: ct => InsertEnforceCallAsync(context.Document, method, fieldName, codeExpr, ct),
                equivalenceKey: title),
            diagnostic);
    }

    /// <summary>
    /// Scans only field declarations in order, not properties or constructor parameters. For a
    /// declaration such as `ISecurityService a, b;` it returns the first variable, a.
    /// </summary>
    private static string? FindSecurityFieldName(ClassDeclarationSyntax? classDecl, SemanticModel semanticModel)
    {
        if (classDecl == null) return null;

        foreach (var member in classDecl.Members)
        {
            if (member is not FieldDeclarationSyntax field) continue;

            var type = semanticModel.GetTypeInfo(field.Declaration.Type).Type;
            if (type?.ToDisplayString() != SecurityServiceFullName) continue;

            var variable = field.Declaration.Variables.FirstOrDefault();
            if (variable != null)
                return variable.Identifier.ValueText;
        }

        return null;
    }

    private static async Task<Document> InsertEnforceCallAsync(
        Document document,
        MethodDeclarationSyntax method,
        string fieldName,
        ExpressionSyntax codeExpr,
        System.Threading.CancellationToken ct)
    {
        var root = await document.GetSyntaxRootAsync(ct).ConfigureAwait(false);
        // Body is checked again because the method node was captured at registration.
        if (root == null || method.Body == null) return document;

        // 构造: {fieldName}.EnsureHasPermission({codeExpr});
        var guardStatement = SyntaxFactory.ExpressionStatement(
            SyntaxFactory.InvocationExpression(
                SyntaxFactory.MemberAccessExpression(
                    SyntaxKind.SimpleMemberAccessExpression,
                    SyntaxFactory.IdentifierName(fieldName),
                    SyntaxFactory.IdentifierName("EnsureHasPermission")),
                SyntaxFactory.ArgumentList(
                    SyntaxFactory.SingletonSeparatedList(
                        SyntaxFactory.Argument(codeExpr.WithoutTrivia())))))
            .WithLeadingTrivia(SyntaxFactory.ElasticCarriageReturnLineFeed)
            .WithTrailingTrivia(SyntaxFactory.ElasticCarriageReturnLineFeed)
            .WithAdditionalAnnotations(Formatter.Annotation);

        // The guard statement, built just above with elastic line breaks and a Formatter
        // annotation so the code action's formatting re-indents it, goes in at index 0 and runs
        // before every existing statement; an empty body simply gains this one statement. The
        // attribute expression was stripped of its trivia so attribute comments are not carried
        // along.
        var newStatements = method.Body.Statements.Insert(0, guardStatement);
        var newBody = method.Body.WithStatements(newStatements);
        var newMethod = method.WithBody(newBody);
        var newRoot = root.ReplaceNode(method, newMethod);

        // 确保 using BRAVANIA.Core.Security;
        if (newRoot is CompilationUnitSyntax compilation)
        {
            newRoot = EnsureUsing(compilation, "BRAVANIA.Core.Security");
        }

        return document.WithSyntaxRoot(newRoot);
    }

    /// <summary>
    /// Compares only top-level usings by name text and appends the directive when none matches.
    /// </summary>
    private static SyntaxNode EnsureUsing(CompilationUnitSyntax compilation, string namespaceName)
    {
        if (compilation.Usings.Any(u => u.Name?.ToString() == namespaceName))
            return compilation;

        var usingDirective = SyntaxFactory.UsingDirective(
            SyntaxFactory.ParseName(namespaceName))
            .WithTrailingTrivia(SyntaxFactory.ElasticCarriageReturnLineFeed);

        return compilation.AddUsings(usingDirective);
    }
}
