/*
 * Requires a parameterless CaptureCommandContext_<name> method in the same type for commands whose
 * PermissionCommand attribute selects one of two full-snapshot audit policies. The rule runs on
 * method symbols, so attributes arrive already bound. The first PermissionCommand attribute is
 * read, and its AuditPolicy named argument is mapped from the enum's underlying int to a policy
 * name. When a policy is found and the containing type has no matching parameterless member, a
 * warning names the method and the policy.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

#nullable enable

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA016 — AuditPolicy.AlwaysWithFullSnapshot 命令必须提供 CaptureCommandContext_&lt;方法名&gt; 方法。
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA016_FullSnapshotMustHaveCaptureMethod : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA016";

    private static readonly DiagnosticDescriptor Rule = new(
        id: DiagnosticId,
        title: "FullSnapshot 命令必须提供 CaptureCommandContext 方法",
        messageFormat: "方法 '{0}' 标了 AuditPolicy.{1}，必须在所在类提供 'CaptureCommandContext_{0}' 方法返回非空 IReadOnlyDictionary<string, object?>",
        category: "BRAVANIA.Security",
        defaultSeverity: DiagnosticSeverity.Warning,
        isEnabledByDefault: true,
        description: "AlwaysWithFullSnapshot / AlwaysWithFullSnapshotAndJustification 策略要求审计落库时附带完整状态快照（轴位/参数/操作目标等）。若不提供 CaptureCommandContext_<方法名>() 提供器，SG 生成的审计调用会拿到空字典，违反审计合规要求。请在所在类（任意 partial 分部均可）添加同名 capture 方法返回非空字典。");

    private const string PermissionCommandFullName = "BRAVANIA.Core.Security.PermissionCommandAttribute";
    private const string AuditPolicyFullName = "BRAVANIA.Core.Security.AuditPolicy";
    /// <summary>
    /// Concatenated with the command method's name, so a method named Home yields
    /// CaptureCommandContext_Home.
    /// </summary>
    private const string CaptureMethodPrefix = "CaptureCommandContext_";

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics { get; }
        = ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();
        context.RegisterSymbolAction(AnalyzeMethod, SymbolKind.Method);
    }

    private static void AnalyzeMethod(SymbolAnalysisContext context)
    {
        if (context.Symbol is not IMethodSymbol method)
        {
            return;
        }

        // Constructors, accessors, operators and other non-ordinary method kinds are skipped.
        if (method.MethodKind != MethodKind.Ordinary)
        {
            return;
        }

        AttributeData? cmd = null;
        // Only the first PermissionCommand attribute is read; any later ones on the same method
        // are ignored.
        foreach (AttributeData attr in method.GetAttributes())
        {
            if (attr.AttributeClass?.ToDisplayString() == PermissionCommandFullName)
            {
                cmd = attr;
                break;
            }
        }

        if (cmd is null)
        {
            return;
        }

        string? auditPolicyName = null;
        // NamedArguments holds only Name = value assignments, so a policy passed through a
        // constructor parameter is not seen here.
        foreach (var kv in cmd.NamedArguments)
        {
            if (kv.Key != "AuditPolicy")
            {
                continue;
            }

            if (kv.Value.Type?.ToDisplayString() != AuditPolicyFullName)
            {
                continue;
            }

            object? val = kv.Value.Value;
            // An enum constant's Value is its underlying number. If the enum's underlying type is
            // not int, the boxed value is not an int and the argument is skipped.
            if (val is not int intVal)
            {
                continue;
            }

            // The code maps 3 to AlwaysWithFullSnapshot and 4 to
            // AlwaysWithFullSnapshotAndJustification. Any other value leaves auditPolicyName null,
            // and the method is not reported.
            if (intVal == 3)
            {
                auditPolicyName = "AlwaysWithFullSnapshot";
                break;
            }

            if (intVal == 4)
            {
                auditPolicyName = "AlwaysWithFullSnapshotAndJustification";
                break;
            }
        }

        if (auditPolicyName is null)
        {
            return;
        }

        INamedTypeSymbol? containingType = method.ContainingType;
        if (containingType is null)
        {
            return;
        }

        string expectedCaptureMethodName = CaptureMethodPrefix + method.Name;
        // GetMembers sees members from every partial declaration of the type, of any
        // accessibility, static or instance, but not inherited ones. The return type is not
        // checked, so any parameterless overload satisfies the rule.
        bool captureExists = containingType.GetMembers(expectedCaptureMethodName)
            .OfType<IMethodSymbol>()
            .Any(m => m.Parameters.Length == 0);

        if (captureExists)
        {
            return;
        }

        // For a method declared in several parts, the first reported location is used.
        // Location.None is the fallback when the method has no location.
        Location location = method.Locations.FirstOrDefault() ?? Location.None;
        context.ReportDiagnostic(Diagnostic.Create(Rule, location, method.Name, auditPolicyName));
    }
}
