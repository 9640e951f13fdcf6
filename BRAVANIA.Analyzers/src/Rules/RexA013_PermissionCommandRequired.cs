/*
 * Warns on methods carrying CommunityToolkit.Mvvm's RelayCommand attribute whose names start with
 * a write-style prefix but that have neither PermissionCommand nor NoPermission. AnalyzeMethod
 * first tests the name with StartsWithAny against the read list and then against the write list.
 * Only after that are the attributes resolved through the semantic model and compared by full type
 * name. The diagnostic sits on the method identifier and quotes its name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA013：写操作命令必须显式标 <c>[PermissionCommand]</c>（v3 方案 §7）。
///
/// 方案 v3 §7.1 规定：凡"会改变机器状态"的命令必须经过权限门 —— 在 SG 生成器落地前，
/// 由本规则在编译期兜底：扫描带 [RelayCommand] 且方法名
/// 命中写操作前缀（Start|Stop|Run|Move|Reset|Save|Delete|Apply|Submit|Send|Write|Force|Enable|Disable|Home|Jog|
/// Zero|Clear|Toggle|Bypass|Override|Unlock|Acknowledge|Ack|Activate|Deactivate|Configure|Resume|
/// Abort|Pause|Lock|Calibrate|Approve|Inject|Patch|Inhibit|Suppress|Backup|Restore|Trigger）的方法，
/// 必须同时标 <c>[PermissionCommand]</c> 或显式 <c>[NoPermission(reason)]</c> 留痕。
///
/// 纯查询方法（Get|List|Find|Query|Has|Is|Can|Refresh|Load）自动豁免。
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA013_PermissionCommandRequired : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA013";

    /// <summary>
    /// Prefixes are matched with ordinal StartsWith, so a lower-case name like startMotor matches
    /// neither list and is never checked.
    /// </summary>
    private static readonly HashSet<string> WritePrefixes = new(StringComparer.Ordinal)
    {
        "Start", "Stop", "Run", "Move", "Reset", "Save", "Delete", "Apply", "Submit",
        "Send", "Write", "Force", "Enable", "Disable", "Home", "Jog", "Zero",
        "Clear", "Toggle", "Bypass", "Override", "Unlock", "Acknowledge", "Ack",
        "Activate", "Deactivate", "Configure", "Resume", "Abort", "Pause", "Lock",
        "Calibrate", "Approve", "Inject", "Patch", "Inhibit", "Suppress", "Backup",
        "Restore", "Trigger"
    };

    /// <summary>
    /// A name matching one of these, e.g. GetStatus or IsReady, is skipped before any attribute is
    /// examined.
    /// </summary>
    private static readonly HashSet<string> ReadPrefixes = new(StringComparer.Ordinal)
    {
        "Get", "List", "Find", "Query", "Has", "Is", "Can", "Refresh", "Load"
    };

    private static readonly DiagnosticDescriptor Rule = new DiagnosticDescriptor(
        id: DiagnosticId,
        title: "写操作命令必须标 [PermissionCommand] 或 [NoPermission]",
        messageFormat: "方法 '{0}' 是写操作 RelayCommand，必须标 [PermissionCommand(权限码)] 或 [NoPermission(原因)]（v3 方案 §7）",
        category: "BRAVANIA.Security",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description:
            "写操作命令必须收口到权限系统。标 [PermissionCommand(权限码)] 由 SG 生成权限校验包装；" +
            "若确认无需权限（如本地 UI 切换、登录命令本身），请显式标 [NoPermission(reason)] 留痕。" +
            "纯查询方法（Get/List/Find/Query/Has/Is/Can/Refresh/Load）自动豁免。");

    /// <summary>
    /// Unlike the other rules, the supported array is built once and cached by the auto-property
    /// initializer.
    /// </summary>
    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics { get; } = ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        context.RegisterSyntaxNodeAction(AnalyzeMethod, SyntaxKind.MethodDeclaration);
    }

    private const string RelayCommandFullName = "CommunityToolkit.Mvvm.Input.RelayCommandAttribute";
    private const string PermissionCommandFullName = "BRAVANIA.Core.Security.PermissionCommandAttribute";
    private const string NoPermissionFullName = "BRAVANIA.Core.Security.NoPermissionAttribute";

    private static void AnalyzeMethod(SyntaxNodeAnalysisContext context)
    {
        if (context.Node is not MethodDeclarationSyntax method)
        {
            return;
        }

        var name = method.Identifier.ValueText;
        // A missing identifier yields an empty name and is skipped.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        // 纯查询方法自动豁免
        if (StartsWithAny(name, ReadPrefixes))
        {
            return;
        }

        // 不在写操作前缀表里 → 不检查
        if (!StartsWithAny(name, WritePrefixes))
        {
            return;
        }

        // 检查属性列表
        bool hasRelayCommand = false;
        bool hasPermission = false;
        // All attribute lists are scanned with no early exit, so attribute order and splitting
        // across separate brackets do not matter.
        foreach (var attrList in method.AttributeLists)
        {
            foreach (var attr in attrList.Attributes)
            {
                // GetTypeInfo on an attribute yields the attribute class, so [RelayCommand] and
                // [RelayCommandAttribute] compare equal. An attribute whose type fails to resolve
                // gives null and matches none of the three names.
                var symbol = context.SemanticModel.GetTypeInfo(attr).Type;
                var fullName = symbol?.ToDisplayString();
                if (fullName == RelayCommandFullName)
                {
                    hasRelayCommand = true;
                }
                else if (fullName == PermissionCommandFullName)
                {
                    // PermissionCommand and NoPermission set the same flag, so either one alone
                    // satisfies the rule, and their arguments are not inspected.
                    hasPermission = true;
                }
                else if (fullName == NoPermissionFullName)
                {
                    // 显式 [NoPermission] 也算合规（写操作可不挂权限，需逐项评审留痕）
                    hasPermission = true;
                }
            }
        }

        // A write-named method without RelayCommand, such as a plain StartMotor method, is never
        // reported.
        if (!hasRelayCommand)
        {
            return;
        }

        if (hasPermission)
        {
            return;
        }

        context.ReportDiagnostic(Diagnostic.Create(Rule, method.Identifier.GetLocation(), name));
    }

    private static bool StartsWithAny(string name, HashSet<string> prefixes)
    {
        foreach (var prefix in prefixes)
        {
            // HashSet enumeration order is unspecified, but only whether some prefix fits matters,
            // so the result does not depend on it.
            if (name.StartsWith(prefix, StringComparison.Ordinal))
            {
                // 至少要求前缀后续字符为大写 / 数字 / 下划线，避免 "Runtime" 误命中 "Run"
                if (name.Length == prefix.Length)
                {
                    return true;
                }

                var nextChar = name[prefix.Length];
                // Example: for StartAsync with prefix Start, the next char A is upper case, so it
                // matches. For Runtime with Run, the next char t fails, and the loop goes on to
                // the other prefixes.
                if (char.IsUpper(nextChar) || char.IsDigit(nextChar) || nextChar == '_')
                {
                    return true;
                }
            }
        }

        return false;
    }
}
