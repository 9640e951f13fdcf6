/*
 * Registers a RexA014 fix that turns a string literal such as "Order.Create" into the member
 * access PermissionCodes.Order.Create. The fix is offered only when the compilation's
 * BRAVANIA.Core.Security.PermissionCodes type has a nested type named after the first segment
 * holding a const field named after the second. RegisterCodeFixesAsync does all of that checking
 * up front, so ReplaceLiteralAsync only rewrites the syntax and then calls EnsureUsing.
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

namespace BRAVANIA.Analyzers.CodeFixes;

/// <summary>
/// REXA014 代码修复：将字符串字面量权限码替换为 <c>PermissionCodes.Domain.Action</c> 常量。
/// </summary>
[ExportCodeFixProvider(LanguageNames.CSharp, Name = "RexA014CodeFixProvider")]
[Shared]
public sealed class RexA014CodeFixProvider : CodeFixProvider
{
    /// <summary>
    /// Metadata name looked up in the compilation; if the type is absent, no fix is registered.
    /// </summary>
    private const string PermissionCodesFullName = "BRAVANIA.Core.Security.PermissionCodes";

    public override ImmutableArray<string> FixableDiagnosticIds => ImmutableArray.Create("RexA014");

    public override FixAllProvider GetFixAllProvider() => WellKnownFixAllProviders.BatchFixer;

    public override async Task RegisterCodeFixesAsync(CodeFixContext context)
    {
        var root = await context.Document.GetSyntaxRootAsync(context.CancellationToken).ConfigureAwait(false);
        if (root == null) return;

        var diagnostic = context.Diagnostics[0];
        // When several nodes share the diagnostic span, such as an argument and its literal, the
        // innermost is returned.
        var node = root.FindNode(diagnostic.Location.SourceSpan, getInnermostNodeForTie: true);

        // 找到 LiteralExpression
        LiteralExpressionSyntax? literal = node as LiteralExpressionSyntax
            ?? node.DescendantNodesAndSelf().OfType<LiteralExpressionSyntax>().FirstOrDefault(l => l.IsKind(SyntaxKind.StringLiteralExpression));

        // If the found node is not a literal, the first string literal beneath it is used instead.
        if (literal == null || !literal.IsKind(SyntaxKind.StringLiteralExpression))
            return;

        var raw = literal.Token.ValueText;
        // A code with no dot, such as "Order", is skipped here before the semantic model is
        // requested.
        if (string.IsNullOrEmpty(raw) || !raw.Contains("."))
            return;

        var semanticModel = await context.Document.GetSemanticModelAsync(context.CancellationToken).ConfigureAwait(false);
        if (semanticModel == null) return;

        var permissionCodesType = semanticModel.Compilation.GetTypeByMetadataName(PermissionCodesFullName);
        if (permissionCodesType == null) return;

        // "Order.Create" splits into two parts and continues, but "A.B.C" gives three and is
        // dropped. "Order." gives an empty action, which then matches no member.
        var parts = raw.Split('.');
        if (parts.Length != 2) return;

        var domain = parts[0];
        var action = parts[1];

        // Symbol lookup by name is exact and case-sensitive, so "order.Create" does not match a
        // nested type named Order.
        var domainTypeSymbol = permissionCodesType.GetTypeMembers(domain).FirstOrDefault();
        if (domainTypeSymbol == null) return;

        // Only const fields qualify; a static readonly field or a property of that name yields no
        // fix.
        var constField = domainTypeSymbol.GetMembers(action).OfType<IFieldSymbol>().FirstOrDefault(f => f.IsConst);
        if (constField == null) return;

        // The title is also the equivalence key, so fix-all groups only diagnostics that would
        // produce the same constant.
        var constructedExpr = $"PermissionCodes.{domain}.{action}";
        var title = $"改为 {constructedExpr}";

        context.RegisterCodeFix(
            CodeAction.Create(
                title: title,
                createChangedDocument: ct => ReplaceLiteralAsync(context.Document, literal, domain, action, ct),
                equivalenceKey: title),
            diagnostic);
    }

    private static async Task<Document> ReplaceLiteralAsync(
        Document document,
        LiteralExpressionSyntax literal,
        string domain,
        string action,
        System.Threading.CancellationToken ct)
    {
        var root = await document.GetSyntaxRootAsync(ct).ConfigureAwait(false);
        if (root == null) return document;

        // The replacement starts at the bare name PermissionCodes, which resolves through the
        // using ensured below. WithTriviaFrom keeps the literal's surrounding whitespace and
        // comments.
        var newExpr = SyntaxFactory.MemberAccessExpression(
                SyntaxKind.SimpleMemberAccessExpression,
                SyntaxFactory.MemberAccessExpression(
                    SyntaxKind.SimpleMemberAccessExpression,
                    SyntaxFactory.IdentifierName("PermissionCodes"),
                    SyntaxFactory.IdentifierName(domain)),
                SyntaxFactory.IdentifierName(action))
            .WithTriviaFrom(literal);

        var newRoot = root.ReplaceNode(literal, newExpr);

        // 确保 using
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
