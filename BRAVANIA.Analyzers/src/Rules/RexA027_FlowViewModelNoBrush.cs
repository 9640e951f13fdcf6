/*
 * Reports a Warning wherever code inside Plugin.Flow.Editor.Wpf.ViewModels or a sub-namespace
 * names or uses a WPF Color or Brush type. Each identifier, qualified or generic name passes
 * through syntax-only filters first: the enclosing namespace, whether it sits in a using directive
 * or a namespace name, and whether it is the right half of a qualified name. Only then is the
 * semantic model asked for its type, which IsForbiddenType judges. The callbacks share no state,
 * so they can run concurrently.
 */
using System;
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA027：Flow ViewModel 禁止持有 Brush/Color 类型。
///
/// 触发条件：在 namespace <c>Plugin.Flow.Editor.Wpf.ViewModels</c>（含子命名空间）内
///   ① 引用 <c>System.Windows.Media.Brush / Color / SolidColorBrush</c>
///      （字段、属性、局部变量、参数、泛型类型参数均计入）；
///   ② 继承自上述类型（任何派生类都视作 Brush，例如 <c>LinearGradientBrush</c>）。
///
/// 22 个节点样式已从 *BrushColor 改为 *BrushKey 字符串属性
/// + SemanticKeyToBrushConverter 解析，VM 不再持有任何 WPF 颜色类型。
/// 本规则用于阻止回归。
///
/// 等级：Warning —— 直接破坏 MVVM 解耦。
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA027_FlowViewModelNoBrush : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA027";

    private const string TargetNamespacePrefix = "Plugin.Flow.Editor.Wpf.ViewModels";
    private const string WpfMediaNamespace = "System.Windows.Media";

    private static readonly DiagnosticDescriptor Rule = new(
        DiagnosticId,
        title: "Flow ViewModel 禁止持有 Brush/Color",
        messageFormat: "Flow ViewModel 命名空间禁止持有 Brush/Color 类型；改用 SemanticKey 字符串 + View 端 Converter（参考 NodeSemanticKeys / SemanticKeyToBrushConverter）",
        category: "BRAVANIA.FlowEditor",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description: "Flow Editor 模块化 Sprint 2 已把节点颜色改为 *BrushKey 字符串属性 + Converter 解析。在 ViewModels 命名空间内直接持有 Brush/Color 会让 VM 无法脱离 WPF 单测，并导致主题切换时颜色被冻结。正确做法：① ViewModel 暴露 string SemanticKey / ColorHex；② View XAML 使用 SemanticKeyToBrushConverter 或 HexColorToBrushConverter 绑定。");

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        // IdentifierName is registered too, so type arguments are checked on their own. In
        // List<Brush>, the GenericName resolves to List<Brush> and passes, while the inner Brush
        // identifier is reported.
        context.RegisterSyntaxNodeAction(AnalyzeTypeReference,
            SyntaxKind.IdentifierName, SyntaxKind.QualifiedName, SyntaxKind.GenericName);
    }

    private static void AnalyzeTypeReference(SyntaxNodeAnalysisContext context)
    {
        var node = context.Node;
        // The syntax checks run before any semantic-model call, so binding happens only for nodes
        // inside the target namespace.
        if (!IsInTargetNamespace(node)) return;
        if (IsPartOfNamespaceOrUsing(node)) return;

        // 跳过：namespace 声明内部 / using 指令；只检查成员的类型引用
        // 限定名检查：把完全限定名分段等价传递，避免重复上报
        if (node is IdentifierNameSyntax && node.Parent is QualifiedNameSyntax qn && qn.Right == node)
        {
            // QualifiedNameSyntax 的左右随层级嵌套，只在最外层报一次
            return;
        }

        // GetTypeInfo also types expressions, so an identifier naming a value is judged by that
        // value's type. In Colors.Red, Colors passes, but Red has type Color and is reported.
        var typeInfo = context.SemanticModel.GetTypeInfo(node, context.CancellationToken);
        // A namespace name, such as the left part of System.Windows.Media.Brush, yields neither a
        // type nor a type symbol and is dropped here.
        var type = typeInfo.Type ?? context.SemanticModel.GetSymbolInfo(node, context.CancellationToken).Symbol as ITypeSymbol;
        if (type is null) return;

        if (!IsForbiddenType(type)) return;

        context.ReportDiagnostic(Diagnostic.Create(Rule, node.GetLocation()));
    }

    /// <summary>
    /// 命中条件：① 类型本身是 System.Windows.Media.Color（结构体）/ System.Windows.Media.Brush 系列；
    ///           ② 类型继承自 System.Windows.Media.Brush（如 GradientBrush/VisualBrush 等）。
    /// SolidColorBrush 因继承 Brush 自动命中。
    /// </summary>
    private static bool IsForbiddenType(ITypeSymbol type)
    {
        // 1) 类型自身属于 System.Windows.Media 且命名为 Color / Brush / *Brush 系列
        if (type.ContainingNamespace?.ToDisplayString() == WpfMediaNamespace)
        {
            // Both tests require the type's own namespace to be exactly System.Windows.Media. A
            // type from a nested namespace such as System.Windows.Media.Imaging matches neither.
            var n = type.Name;
            if (n == "Color" || n == "Brush" || n == "SolidColorBrush") return true;
            // 子类（非结构体）继承 Brush
            if (InheritsFromBrush(type)) return true;
        }
        return false;
    }

    private static bool InheritsFromBrush(ITypeSymbol type)
    {
        // The walk starts at the base type. For LinearGradientBrush it visits GradientBrush and
        // then Brush, returning true. A struct like Color reaches Object and returns false.
        for (var b = type.BaseType; b != null; b = b.BaseType)
        {
            if (b.ContainingNamespace?.ToDisplayString() == WpfMediaNamespace && b.Name == "Brush")
                return true;
        }
        return false;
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
                // Prepending while walking outward gives the full name. For namespace Plugin.Flow
                // { namespace Editor.Wpf.ViewModels.Nodes { } }, the text becomes
                // .Editor.Wpf.ViewModels.Nodes, then .Plugin.Flow.Editor.Wpf.ViewModels.Nodes.
                name = "." + ns.Name + name;
            }
            if (cur is FileScopedNamespaceDeclarationSyntax fsns)
            {
                name = "." + fsns.Name + name;
            }
        }
        // Code outside any namespace leaves the name empty, which never matches.
        return MatchesTarget(name.TrimStart('.'));
    }

    /// <summary>
    /// The required dot keeps Plugin.Flow.Editor.Wpf.ViewModelsLegacy out.
    /// </summary>
    private static bool MatchesTarget(string nsText) =>
        nsText == TargetNamespacePrefix || nsText.StartsWith(TargetNamespacePrefix + ".", StringComparison.Ordinal);

    private static bool IsPartOfNamespaceOrUsing(SyntaxNode node)
    {
        for (var cur = node.Parent; cur is not null; cur = cur.Parent!)
        {
            if (cur is UsingDirectiveSyntax) return true;
            // Only the declared name itself is excluded. Members of the namespace body lie outside
            // Name.Span and are still analyzed.
            if (cur is NamespaceDeclarationSyntax ns && ns.Name.Span.Contains(node.Span)) return true;
            if (cur is FileScopedNamespaceDeclarationSyntax fsns && fsns.Name.Span.Contains(node.Span)) return true;
        }
        return false;
    }
}
