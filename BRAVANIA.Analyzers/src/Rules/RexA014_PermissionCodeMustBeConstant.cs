/*
 * Flags string literals passed as the permission code to four security attributes. Each attribute
 * node is resolved to its type's display name and matched against a fixed set. Only the first
 * argument is inspected, and only when it is positional or named permissionCode with a colon. An
 * argument whose source text is a member access containing "PermissionCodes." passes. A plain
 * string literal is reported with its unescaped value, and every other expression form is left
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

#nullable enable

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA014 — 权限码必须使用 <see cref="global::BRAVANIA.Core.Security.PermissionCodes"/> 常量，禁止字符串字面量。
/// </summary>
/// <remarks>
/// <para>适用范围：</para>
/// <list type="bullet">
///   <item>[PermissionCommand(permissionCode: "...")]</item>
///   <item>[PermissionVisible("...")]</item>
///   <item>[RequiresPermissionForView("...")]</item>
///   <item>[RequiresServicePermission("...")]</item>
/// </list>
/// <para>修复方向：使用 PermissionCodes 中的字段替换字面量（例如 "Motion.Home" → PermissionCodes.Motion.Home）。IDE 重构时能被追踪。</para>
/// </remarks>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed partial class RexA014_PermissionCodeMustBeConstant : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA014";

    private static readonly DiagnosticDescriptor Rule = new(
        id: DiagnosticId,
        title: "权限码必须使用 PermissionCodes 常量",
        messageFormat: "权限码字面量 \"{0}\" 应改为 PermissionCodes 常量引用（如 PermissionCodes.Motion.Home）",
        category: "BRAVANIA.Security",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description: "权限码若散落为字符串字面量，重命名时无法被 IDE 安全重构，且权限矩阵自动生成、Analyzer 一致性校验都会失效。统一用 BRAVANIA.Core.Security.PermissionCodes 嵌套类常量（{Domain}.{Action}），保证唯一真实源（Single Source of Truth）。");

    /// <summary>
    /// Matched by ordinal comparison against the display string of the resolved attribute type, so
    /// entries must be fully qualified and written without a global:: prefix.
    /// </summary>
    private static readonly HashSet<string> TargetAttributeFullNames = new(StringComparer.Ordinal)
    {
        "BRAVANIA.Core.Security.PermissionCommandAttribute",
        "BRAVANIA.Core.Security.PermissionVisibleAttribute",
        "BRAVANIA.Core.Security.RequiresPermissionForViewAttribute",
        "BRAVANIA.Core.Security.RequiresServicePermissionAttribute",
    };

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics { get; }
        = ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        // Generated files are skipped, so literals emitted by source generators are not reported.
        // Concurrent execution is allowed because the handler shares no mutable state and only
        // reads the set.
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        context.RegisterSyntaxNodeAction(AnalyzeAttribute, SyntaxKind.Attribute);
    }

    private static void AnalyzeAttribute(SyntaxNodeAnalysisContext context)
    {
        if (context.Node is not AttributeSyntax attribute)
        {
            return;
        }

        // Attributes written without parentheses, or with empty ones, carry no code to check. This
        // also keeps Arguments[0] below in range.
        if (attribute.ArgumentList is null || attribute.ArgumentList.Arguments.Count == 0)
        {
            return;
        }

        // Resolving the type rather than the written name means both [PermissionVisible] and
        // [PermissionVisibleAttribute] match. An attribute that cannot be resolved yields null and
        // is skipped.
        string? attrFullName = context.SemanticModel.GetTypeInfo(attribute).Type?.ToDisplayString();
        if (attrFullName is null || !TargetAttributeFullNames.Contains(attrFullName))
        {
            return;
        }

        AttributeArgumentSyntax firstArg = attribute.ArgumentList.Arguments[0];

        // A first argument of the form Name = value sets a property, not the constructor's
        // permission code, so it is not checked.
        if (firstArg.NameEquals is not null)
        {
            return;
        }

        // With a colon name, only permissionCode: is checked. For example,
        // [PermissionCommand(permissionCode: "Motion.Home")] proceeds, while any other parameter
        // name ends the check. An unnamed first argument falls through.
        if (firstArg.NameColon?.Name.Identifier.ValueText is string colonId
            && colonId != "permissionCode")
        {
            return;
        }

        ExpressionSyntax expr = firstArg.Expression;

        // This is a text match, not a symbol lookup. Any member access whose source contains
        // "PermissionCodes." is accepted, whether PermissionCodes.Motion.Home or
        // Security.PermissionCodes.Motion.Home.
        if (IsPermissionCodesMemberAccess(expr))
        {
            return;
        }

        if (expr is LiteralExpressionSyntax literal && literal.IsKind(SyntaxKind.StringLiteralExpression))
        {
            // ValueText is the unescaped string content, so the message shows Motion.Home rather
            // than the quoted token. The squiggle covers only the literal.
            context.ReportDiagnostic(Diagnostic.Create(Rule, literal.GetLocation(), literal.Token.ValueText));
        }
    }

    private static bool IsPermissionCodesMemberAccess(ExpressionSyntax expr)
    {
        if (expr is not MemberAccessExpressionSyntax)
        {
            return false;
        }

        string text = expr.ToString();
        return text.Contains("PermissionCodes.");
    }
}
