/*
 * Reports a Warning wherever code inside Plugin.Flow.Editor.Wpf.Algorithms or a sub-namespace
 * names or uses a type whose namespace is one of four WPF rendering namespaces. Syntax-only
 * filters run first, then the semantic model supplies the node's type. The type's namespace is
 * then looked up in ForbiddenNamespaces. The callbacks share no state, which allows concurrent
 * execution.
 */
using System;
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA028：Flow Algorithms 命名空间禁止依赖 WPF 渲染类型。
///
/// 触发条件：在 namespace <c>Plugin.Flow.Editor.Wpf.Algorithms</c>（含子命名空间）内
///   引用以下命名空间中的类型：
///     - System.Windows.Controls
///     - System.Windows.Documents
///     - System.Windows.Shapes
///     - System.Windows.Media（包含 Color / Brush / Geometry 等）
///
/// 允许：
///   - System.Windows 下的几何结构体 Point / Rect / Size / Vector / Thickness 等
///   - 任意 System.* / Plugin.SDK.* 类型
///
/// Algorithms/ 下 6 个抽离文件已验证零 WPF 渲染依赖，
///   为后续 STA 静态单测扫清最后障碍。本规则用于阻止回归
///   —— 一旦有人为 Algorithms 加入 Brush 用法，VM/算法无法脱离 WPF 环境单测。
///
/// 等级：Warning —— 直接破坏「单测友好」目标。
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA028_FlowAlgorithmNoWpfControls : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA028";

    private const string TargetNamespacePrefix = "Plugin.Flow.Editor.Wpf.Algorithms";

    /// <summary>禁止的命名空间（精确匹配）。</summary>
    private static readonly ImmutableHashSet<string> ForbiddenNamespaces = ImmutableHashSet.Create(
        "System.Windows.Controls",
        "System.Windows.Documents",
        "System.Windows.Shapes",
        "System.Windows.Media");

    private static readonly DiagnosticDescriptor Rule = new(
        DiagnosticId,
        title: "Flow Algorithm 禁止依赖 WPF 渲染类型",
        messageFormat: "Algorithms 层只能依赖 System.Windows 几何类型（Point/Rect/Size/Vector）；禁止 System.Windows.Controls/Documents/Shapes/Media 渲染依赖",
        category: "BRAVANIA.FlowEditor",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description: "Flow Editor 模块化 Sprint 3 已把对齐/吸附/连线弯折几何计算抽到 Algorithms/ 层。该层若引入 WPF Controls/Documents/Shapes/Media 类型，将无法在不启动 STA WPF 环境的情况下单测，违背抽离初衷。正确做法：① 仅引用 System.Windows 的几何 struct（Point/Rect/Size/Vector）；② 渲染相关计算（Geometry/StreamGeometry 等）下沉到 Visuals 或 View 层。");

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        // Generated files are neither analyzed nor reported.
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        // Type arguments are visited as separate identifiers. List<Geometry> passes as a whole,
        // but its Geometry argument is reported.
        context.RegisterSyntaxNodeAction(AnalyzeTypeReference,
            SyntaxKind.IdentifierName, SyntaxKind.QualifiedName, SyntaxKind.GenericName);
    }

    private static void AnalyzeTypeReference(SyntaxNodeAnalysisContext context)
    {
        var node = context.Node;
        // Binding happens only after these syntax checks, so only nodes inside the Algorithms
        // namespace cost a semantic lookup.
        if (!IsInTargetNamespace(node)) return;
        if (IsPartOfNamespaceOrUsing(node)) return;

        // 限定名只取最外层
        if (node is IdentifierNameSyntax && node.Parent is QualifiedNameSyntax qn && qn.Right == node)
        {
            return;
        }

        // Expression identifiers are judged by the type of their value. Brushes.Red yields two
        // diagnostics: one at Brushes, whose own namespace is System.Windows.Media, and one at
        // Red, whose type is SolidColorBrush.
        var typeInfo = context.SemanticModel.GetTypeInfo(node, context.CancellationToken);
        // A namespace name resolves to no type symbol and is dropped.
        var type = typeInfo.Type ?? context.SemanticModel.GetSymbolInfo(node, context.CancellationToken).Symbol as ITypeSymbol;
        if (type is null) return;

        var ns = type.ContainingNamespace?.ToDisplayString();
        // A type without a containing namespace is skipped.
        if (ns is null) return;
        // The lookup is exact, so Point or Rect in System.Windows pass, and types from nested
        // namespaces such as System.Windows.Media.Animation also pass.
        if (!ForbiddenNamespaces.Contains(ns)) return;

        context.ReportDiagnostic(Diagnostic.Create(Rule, node.GetLocation()));
    }

    private static bool IsInTargetNamespace(SyntaxNode node)
    {
        // Nested namespace declarations are joined, outermost first, so a block namespace nested
        // inside the target counts as one of its sub-namespaces.
        var name = string.Empty;
        for (var cur = node; cur is not null; cur = cur.Parent!)
        {
            if (cur is NamespaceDeclarationSyntax ns)
            {
                // Walking outward, an inner declaration Wpf.Algorithms nested inside namespace
                // Plugin.Flow.Editor builds .Wpf.Algorithms first, then
                // .Plugin.Flow.Editor.Wpf.Algorithms.
                name = "." + ns.Name + name;
            }
            if (cur is FileScopedNamespaceDeclarationSyntax fsns)
            {
                name = "." + fsns.Name + name;
            }
        }
        // With no enclosing namespace the name stays empty and never matches.
        return MatchesTarget(name.TrimStart('.'));
    }

    /// <summary>
    /// The dot after the prefix stops Plugin.Flow.Editor.Wpf.AlgorithmsOld from matching.
    /// </summary>
    private static bool MatchesTarget(string nsText) =>
        nsText == TargetNamespacePrefix || nsText.StartsWith(TargetNamespacePrefix + ".", StringComparison.Ordinal);

    private static bool IsPartOfNamespaceOrUsing(SyntaxNode node)
    {
        for (var cur = node.Parent; cur is not null; cur = cur.Parent!)
        {
            // Every name in a using directive is skipped, including an alias target. Uses of the
            // alias elsewhere still bind to the forbidden type and are reported.
            if (cur is UsingDirectiveSyntax) return true;
            if (cur is NamespaceDeclarationSyntax ns && ns.Name.Span.Contains(node.Span)) return true;
            if (cur is FileScopedNamespaceDeclarationSyntax fsns && fsns.Name.Span.Contains(node.Span)) return true;
        }
        return false;
    }
}
