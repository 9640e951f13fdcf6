using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace BRAVANIA.Analyzers.Generators;

/// <summary>
/// 硬件 Key 自动生成器。读取 MachineHardwareDefinition 子类中带
/// [Do]/[Di]/[Ai]/[Ao]/[Axis]/[Tcp] 的 partial 属性，
/// 一次性产出属性实现 + 列表属性 + Keys 嵌套常量类。
/// </summary>
[Generator(LanguageNames.CSharp)]
public sealed partial class HardwareKeysGenerator : IIncrementalGenerator
{
    private const string HardwareDefinitionFqn = "BRAVANIA.Plugin.SDK.Hardware.MachineHardwareDefinition";

    /// <summary>
    /// 属性短名 → (Keys 子类名, Def 记录类, 列表属性名)。
    /// </summary>
    private static readonly Dictionary<string, (string AttrName, string ClassName, string ListName)>
        AttributeMap = new()
        {
            ["Di"]   = ("Di",   "DiDef",   "Di"),
            ["Do"]   = ("Do",   "DoDef",   "Do"),
            ["Ai"]   = ("Ai",   "AiDef",   "Ai"),
            ["Ao"]   = ("Ao",   "AoDef",   "Ao"),
            ["Axis"] = ("Axis", "AxisDef", "Axes"),
            ["Tcp"]  = ("Tcp",  "TcpDef",  "Tcps"),
        };

    public void Initialize(IncrementalGeneratorInitializationContext context)
    {
        var candidates = context.SyntaxProvider.CreateSyntaxProvider(
                static (node, _) => IsCandidateProperty(node),
                static (ctx, ct) => ExtractPropertyInfo(ctx, ct))
            .Where(static info => info is not null)
            .Select(static (info, _) => info!.Value);

        context.RegisterSourceOutput(candidates.Collect(), static (ctx, entries) =>
        {
            Generate(ctx, entries);
        });
    }

    /// <summary>语法过滤：partial + 至少一个已知硬件属性标注。</summary>
    private static bool IsCandidateProperty(SyntaxNode node)
    {
        if (node is not PropertyDeclarationSyntax prop)
            return false;

        // 仅 partial 属性
        if (!prop.Modifiers.Any(SyntaxKind.PartialKeyword))
            return false;

        if (prop.AttributeLists.Count == 0)
            return false;

        foreach (var list in prop.AttributeLists)
        foreach (var attr in list.Attributes)
        {
            var simpleName = GetSimpleAttributeName(attr);
            if (simpleName != null && AttributeMap.ContainsKey(simpleName))
                return true;
        }
        return false;
    }

    /// <summary>提取属性短名（去掉命名空间前缀，剥 "Attribute" 后缀）。</summary>
    private static string? GetSimpleAttributeName(AttributeSyntax attr)
    {
        var name = attr.Name.ToString();
        var dot = name.LastIndexOf('.');
        if (dot >= 0)
            name = name.Substring(dot + 1);
        if (name.EndsWith("Attribute"))
            name = name.Substring(0, name.Length - "Attribute".Length);
        return name;
    }

    private static HwPropertyInfo? ExtractPropertyInfo(GeneratorSyntaxContext ctx, CancellationToken ct)
    {
        var prop = (PropertyDeclarationSyntax)ctx.Node;
        if (prop.Parent is not ClassDeclarationSyntax classDecl)
            return null;

        var classSymbol = ctx.SemanticModel.GetDeclaredSymbol(classDecl, ct);
        if (classSymbol is null)
            return null;

        // 类必须继承 MachineHardwareDefinition（遍历基类链）
        if (!InheritsFrom(classSymbol, HardwareDefinitionFqn))
            return null;

        // 找出第一个匹配的硬件属性 attribute
        AttributeSyntax? attrSyntax = null;
        string? attrName = null;
        foreach (var list in prop.AttributeLists)
        {
            foreach (var attr in list.Attributes)
            {
                var name = GetSimpleAttributeName(attr);
                if (name != null && AttributeMap.ContainsKey(name))
                {
                    attrSyntax = attr;
                    attrName = name;
                    break;
                }
            }
            if (attrSyntax is not null)
                break;
        }
        if (attrSyntax is null || attrName is null)
            return null;

        var args = ExtractAttributeArguments(attrSyntax);

        return new HwPropertyInfo(
            ns: GetNamespace(classDecl),
            className: classSymbol.Name,
            accessibility: classSymbol.DeclaredAccessibility,
            attributeName: attrName,
            propertyName: prop.Identifier.Text,
            arguments: args);
    }

    /// <summary>把属性参数拆成「位置参数列表」+「命名参数字典」。</summary>
    private static AttributeArgs ExtractAttributeArguments(AttributeSyntax attr)
    {
        var positional = ImmutableArray.CreateBuilder<string>();
        var named = ImmutableDictionary.CreateBuilder<string, string>();

        if (attr.ArgumentList is not null)
        {
            foreach (var arg in attr.ArgumentList.Arguments)
            {
                var expr = arg.Expression.ToString();
                if (arg.NameEquals is not null)
                {
                    named[arg.NameEquals.Name.Identifier.Text] = expr;
                }
                else
                {
                    positional.Add(expr);
                }
            }
        }
        return new AttributeArgs(positional.ToImmutable(), named.ToImmutable());
    }

    private static void Generate(
        SourceProductionContext ctx,
        ImmutableArray<HwPropertyInfo> entries)
    {
        if (entries.IsEmpty)
            return;

        // 按 (Namespace, ClassName) 分组：每个依赖类文件单独一份
        foreach (var classGroup in entries
            .GroupBy(static e => (e.Namespace, e.ClassName)))
        {
            var classInfo = classGroup.First();
            var sb = new StringBuilder();
            sb.AppendLine("// <auto-generated/>");
            sb.AppendLine("#nullable enable");
            sb.AppendLine();
            sb.AppendLine("using System.Collections.Generic;");
            sb.AppendLine("using BRAVANIA.Core.Enums;");
            sb.AppendLine("using BRAVANIA.Plugin.SDK.Hardware;");
            sb.AppendLine();

            if (!string.IsNullOrEmpty(classInfo.Namespace))
            {
                sb.Append("namespace ").Append(classInfo.Namespace).AppendLine(";");
                sb.AppendLine();
            }

            sb.Append("partial class ").AppendLine(classInfo.ClassName);
            sb.AppendLine("{");

            var byAttr = classGroup.GroupBy(static p => p.AttributeName)
                .OrderBy(static g => g.Key)
                .ToList();

            // ── 属性实现 ──
            foreach (var group in byAttr)
            {
                sb.Append("    // ── ").Append(group.Key).AppendLine(" 属性实现 ──");
                foreach (var p in group.OrderBy(static p => GetSortKey(p)).ThenBy(static p => p.PropertyName))
                {
                    EmitPropertyImpl(sb, p);
                }
                sb.AppendLine();
            }

            // ── 列表属性 ──
            foreach (var group in byAttr)
            {
                var entry = AttributeMap[group.Key];
                sb.Append("    public override IReadOnlyList<").Append(entry.ClassName).Append("> ")
                  .Append(entry.ListName).AppendLine(" =>");
                sb.AppendLine("    [");
                foreach (var p in group.OrderBy(static p => GetSortKey(p)).ThenBy(static p => p.PropertyName))
                {
                    sb.Append("        ").Append(p.PropertyName).AppendLine(",");
                }
                sb.AppendLine("    ];");
                sb.AppendLine();
            }

            // ── Keys 嵌套类（按属性类型分子类 → 子分组的扁平常量类）──
            sb.AppendLine("    /// <summary>硬件 Key 常量（由 source generator 从属性名自动派生，勿手工编辑）。</summary>");
            sb.AppendLine("    public static class Keys");
            sb.AppendLine("    {");

            foreach (var group in byAttr)
            {
                var entry = AttributeMap[group.Key];
                sb.Append("        public static class ").AppendLine(entry.AttrName);
                sb.AppendLine("        {");
                foreach (var p in group.OrderBy(static p => p.PropertyName))
                {
                    sb.Append("            public const string ").Append(p.PropertyName).Append(" = \"")
                      .Append(p.PropertyName).AppendLine("\";");
                }
                sb.AppendLine("        }");
            }

            sb.AppendLine("    }");
            sb.AppendLine("}");

            // 文件名带命名空间：不同命名空间的同名类各得一份
            ctx.AddSource($"{classInfo.Namespace}.{classInfo.ClassName}.Hardware.g.cs".TrimStart('.'), sb.ToString());
        }
    }

    /// <summary>排序键：通道号 / 轴号（第一个位置参数按整数解析）；没有的排在最后。</summary>
    private static int GetSortKey(HwPropertyInfo p)
    {
        var positional = p.Arguments.Positional;
        return positional.Length > 0
            && int.TryParse(positional[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var channel)
            ? channel
            : int.MaxValue;
    }

    /// <summary>
    /// 产出 partial 属性实现：属性名作 Key 字面量，放在记录要求的位置（TcpDef 在首位，其余在通道号 / 轴号之后），
    /// 其后是其余位置参数，最后把 <c>X = v</c> 转为命名参数 <c>X: v</c>。
    /// </summary>
    private static void EmitPropertyImpl(StringBuilder sb, HwPropertyInfo p)
    {
        var args = new List<string>(p.Arguments.Positional);
        args.Insert(p.AttributeName == "Tcp" ? 0 : Math.Min(1, args.Count), "\"" + p.PropertyName + "\"");
        foreach (var named in p.Arguments.Named.OrderBy(static n => n.Key, StringComparer.Ordinal))
            args.Add(named.Key + ": " + named.Value);

        sb.Append("    public partial ").Append(AttributeMap[p.AttributeName].ClassName).Append(' ')
          .Append(p.PropertyName).Append(" => new(").Append(string.Join(", ", args)).AppendLine(");");
    }

    /// <summary>判断符号是否继承自指定 FQN（遍历基类链；自身不算）。</summary>
    private static bool InheritsFrom(INamedTypeSymbol? symbol, string baseFqn)
    {
        var cur = symbol?.BaseType;
        while (cur is not null)
        {
            if (cur.ToDisplayString() == baseFqn) return true;
            cur = cur.BaseType;
        }
        return false;
    }

    private static string GetNamespace(SyntaxNode node)
    {
        var parts = new List<string>();
        var current = node.Parent;
        while (current is not null)
        {
            switch (current)
            {
                case NamespaceDeclarationSyntax ns:
                    parts.Insert(0, ns.Name.ToString());
                    break;
                case FileScopedNamespaceDeclarationSyntax fsns:
                    parts.Insert(0, fsns.Name.ToString());
                    break;
            }
            current = current.Parent;
        }
        return string.Join(".", parts);
    }

    // ============================================================
    // 内部数据结构
    // ============================================================

    /// <summary>单个硬件属性的描述。</summary>
    private readonly struct HwPropertyInfo
    {
        public readonly string Namespace;
        public readonly string ClassName;
        public readonly Accessibility ClassAccessibility;
        public readonly string AttributeName;     // "Do" | "Di" | "Ai" | "Ao" | "Axis" | "Tcp"
        public readonly string PropertyName;
        public readonly AttributeArgs Arguments;

        public HwPropertyInfo(
            string ns,
            string className,
            Accessibility accessibility,
            string attributeName,
            string propertyName,
            AttributeArgs arguments)
        {
            Namespace = ns;
            ClassName = className;
            ClassAccessibility = accessibility;
            AttributeName = attributeName;
            PropertyName = propertyName;
            Arguments = arguments;
        }
    }

    /// <summary>属性参数解耦：位置参数按顺序，命名参数（NamedArgument）按名快速查找。</summary>
    private readonly struct AttributeArgs
    {
        public readonly ImmutableArray<string> Positional;
        public readonly ImmutableDictionary<string, string> Named;

        public AttributeArgs(ImmutableArray<string> positional, ImmutableDictionary<string, string> named)
        {
            Positional = positional;
            Named = named;
        }
    }
}
