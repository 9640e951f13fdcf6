/*
 * Warns on any string literal whose value begins with a drive letter, a colon and a slash or
 * backslash, and quotes that value in the message. Literals in a file whose path ends with
 * ConfigPathDefaults.cs are exempt.
 */
using System.Collections.Immutable;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA010：禁止字符串字面量为 Windows 绝对路径（"X:\..."）。
///
/// 动机（评审报告，2026-05-03）：
/// EmergencyStopReasonDeviceStore.cs:18 等多处硬编码了 @"D:\DevConfig"，
/// 在客户机上路径不存在 → 启动崩溃。应通过配置解析路径。
///
/// 实施策略：
/// - 匹配字符串字面量（verbatim @"..." 或 普通 "..."）值是否以 "X:\" 或 "X:/" 开头
/// - 其他合法路径（相对路径、UNC \\\\host、URL <c>http</c>）不报
/// - 豁免：路径解析器本身（文件名 ConfigPathDefaults.cs）
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA010_NoHardcodedPath : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA010";

    private static readonly DiagnosticDescriptor Rule = new DiagnosticDescriptor(
        id: DiagnosticId,
        title: "禁止硬编码 Windows 绝对路径",
        messageFormat: "硬编码绝对路径 '{0}'，请用 ConfigPathDefaults.Resolve() 或注入路径配置",
        category: "BRAVANIA.Reliability",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description:
            "硬编码绝对路径（如 D:\\DevConfig）在客户机上路径不存在时会导致启动崩溃。" +
            "应通过 BRAVANIA.Core.Config.ConfigPathDefaults.Resolve() 解析配置根，支持环境变量 BRAVANIA_CONFIG_ROOT、" +
            "应用配置 App:ConfigPath 与 AppContext.BaseDirectory 兜底。");

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        context.RegisterSyntaxNodeAction(AnalyzeStringLiteral, SyntaxKind.StringLiteralExpression);
    }

    /// <summary>匹配以任意字母 + ":" 开头、第二位是反斜杠/正斜杠 的路径。
    /// UNC \\\\server 与相对路径不会命中。</summary>
    private static readonly Regex PathPattern = new Regex(
        @"^[A-Z]:[\\/]",
        RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// The regex is compiled once and shared across concurrent callbacks. Each literal costs one
    /// anchored match of at most three characters before the file-name check.
    /// </summary>
    private static void AnalyzeStringLiteral(SyntaxNodeAnalysisContext context)
    {
        if (context.Node is not LiteralExpressionSyntax literal)
        {
            return;
        }

        // verbatim/raw 字符串 ValueText 同样按字面值，统一处理
        var raw = literal.Token.ValueText;
        // ValueText is the unescaped value, so "D:\\x" and @"D:\x" both yield D:\x. An empty
        // literal stops here before the regex runs.
        if (string.IsNullOrEmpty(raw))
        {
            return;
        }

        if (!PathPattern.IsMatch(raw))
        {
            return;
        }

        // 自动豁免：当前文件本身就是路径解析器（ConfigPathDefaults）— 那里会用到根目录字面量
        var filePath = context.Node.SyntaxTree.FilePath;
        if (filePath is not null)
        {
            // Backslashes become forward slashes so the suffix test sees one separator style. An
            // empty path never ends with the name and is not exempt.
            var normalized = filePath.Replace('\\', '/');
            if (normalized.EndsWith("ConfigPathDefaults.cs"))
            {
                return;
            }
        }

        context.ReportDiagnostic(Diagnostic.Create(Rule, literal.GetLocation(), raw));
    }
}
