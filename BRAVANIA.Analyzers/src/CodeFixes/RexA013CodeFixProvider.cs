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

namespace BRAVANIA.Analyzers.CodeFixes;

/// <summary>
/// REXA013 代码修复：为缺少 [PermissionCommand] 标注的 Command 方法添加属性。
/// </summary>
[ExportCodeFixProvider(LanguageNames.CSharp, Name = "RexA013CodeFixProvider")]
[Shared]
public sealed class RexA013CodeFixProvider : CodeFixProvider
{
    /// <summary>
    /// Also serves as the equivalence key, so the batch fixer treats every action from this
    /// provider as one fix.
    /// </summary>
    private const string Title = "添加 [PermissionCommand(\"TODO.PermissionCode\")]";

    public override ImmutableArray<string> FixableDiagnosticIds => ImmutableArray.Create("RexA013");

    public override FixAllProvider GetFixAllProvider() => WellKnownFixAllProviders.BatchFixer;

    public override async Task RegisterCodeFixesAsync(CodeFixContext context)
    {
        var root = await context.Document.GetSyntaxRootAsync(context.CancellationToken).ConfigureAwait(false);
        if (root == null) return;

        // Only the first diagnostic is examined, and the action is registered against it alone.
        var diagnostic = context.Diagnostics[0];
        var node = root.FindNode(diagnostic.Location.SourceSpan);

        // Walking up from the found node lets a diagnostic on the method name or anything inside
        // the body still reach the method; outside a method nothing is offered.
        var method = node.FirstAncestorOrSelf<MethodDeclarationSyntax>();
        if (method == null) return;

        context.RegisterCodeFix(
            CodeAction.Create(
                title: Title,
                createChangedDocument: ct => AddPermissionCommandAttributeAsync(context.Document, method, ct),
                equivalenceKey: Title),
            diagnostic);
    }

    private static async Task<Document> AddPermissionCommandAttributeAsync(
        Document document,
        MethodDeclarationSyntax method,
        System.Threading.CancellationToken ct)
    {
        var root = await document.GetSyntaxRootAsync(ct).ConfigureAwait(false);
        if (root == null) return document;

        var attrList = SyntaxFactory.AttributeList(
            SyntaxFactory.SingletonSeparatedList(
                SyntaxFactory.Attribute(
                    SyntaxFactory.IdentifierName("PermissionCommand"),
                    SyntaxFactory.AttributeArgumentList(
                        SyntaxFactory.SingletonSeparatedList(
                            SyntaxFactory.AttributeArgument(
                                SyntaxFactory.LiteralExpression(
                                    SyntaxKind.StringLiteralExpression,
                                    SyntaxFactory.Literal("TODO.PermissionCode"))))))))
            .WithTrailingTrivia(SyntaxFactory.ElasticCarriageReturnLineFeed);

        // A method's leading trivia belongs to its first token: the '[' of an existing attribute
        // list, or else a modifier or return type. Moving it onto the new list keeps doc comments
        // and indentation above the new attribute, and clearing it on the method keeps it from
        // appearing twice.
        var leadingTrivia = method.GetLeadingTrivia();
        var attrListWithTrivia = attrList.WithLeadingTrivia(leadingTrivia);
        var methodWithoutLeadingTrivia = method.WithLeadingTrivia(SyntaxFactory.TriviaList());

        // Index 0 puts the new attribute ahead of any existing ones; its trailing line break keeps
        // it on its own line.
        var newAttrLists = methodWithoutLeadingTrivia.AttributeLists.Insert(0, attrListWithTrivia);
        var modifiedMethod = methodWithoutLeadingTrivia
            .WithAttributeLists(newAttrLists);

        var newRoot = root.ReplaceNode(method, modifiedMethod);

        // 检查是否需要添加 using BRAVANIA.Core.Security;
        if (newRoot is CompilationUnitSyntax compilation)
        {
            newRoot = EnsureUsing(compilation, "BRAVANIA.Core.Security");
        }

        return document.WithSyntaxRoot(newRoot);
    }

    /// <summary>
    /// Only the compilation unit's top-level usings are compared, by name text; one inside a
    /// namespace block is not seen, so a second is added at the top. AddUsings appends after
    /// existing directives.
    /// </summary>
    private static SyntaxNode EnsureUsing(CompilationUnitSyntax compilation, string namespaceName)
    {
        // 是否已存在该 using
        if (compilation.Usings.Any(u => u.Name?.ToString() == namespaceName))
            return compilation;

        var usingDirective = SyntaxFactory.UsingDirective(
            SyntaxFactory.ParseName(namespaceName))
            .WithTrailingTrivia(SyntaxFactory.ElasticCarriageReturnLineFeed);

        return compilation.AddUsings(usingDirective);
    }
}
