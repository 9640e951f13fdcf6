using System;
using System.Collections.Immutable;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Analyzers.Rules;

/// <summary>
/// RexA029：View Code-behind (*.xaml.cs) 行数不得超过 100 行。
///
/// 触发与白名单：
///   - 仅扫描文件名以 ".xaml.cs" 结尾的源文件（XAML code-behind 惯例）；
///   - 检测总行数（按源文本行计，覆盖 CRLF / LF 文件）；
///   - 超过 <see cref="LineLimit"/> 行报告 Info 诊断，提示改造方案：
///       ① 把复杂交互抽成 Behavior（参考 Interactions/Behaviors/）；
///       ② 把命令/状态订阅迁入 ViewModel；
///       ③ 把纯动画/样式切换下沉到 VisualStateManager。
///
/// 3 个代码最多的 View（FlowEditorView 607 行 / FlowNodeView 488 行 /
/// FlowPortView 406 行）已经迁移至各自 *.Behaviors.cs partial 并通过 Behavior 类绑定，
/// 剩余 14 个 View 也全部 ≤ 100 行，本规则用于防回归。
///
/// 等级：Info —— 观察期内避免阻塞存量；
/// 6 周后视不通过率升级到 Warning 或 Error。
/// </summary>
[DiagnosticAnalyzer(LanguageNames.CSharp)]
public sealed class RexA029_ViewCodeBehindLineLimit : DiagnosticAnalyzer
{
    public const string DiagnosticId = "RexA029";

    /// <summary>允许的 code-behind 最大行数。</summary>
    public const int LineLimit = 100;

    private const string XamlCodeBehindSuffix = ".xaml.cs";

    private static readonly DiagnosticDescriptor Rule = new(
        DiagnosticId,
        title: "View Code-behind 不得超过 100 行",
        messageFormat: "View Code-behind 超过 {1} 行（实际 {0} 行）：把交互逻辑迁入 Microsoft.Xaml.Behaviors.Wpf Behavior（参考 Interactions/Behaviors/）",
        category: "BRAVANIA.FlowEditor",
        defaultSeverity: DiagnosticSeverity.Info,
        isEnabledByDefault: true,
        description: "Code-behind 行数过长通常意味着把 UI 状态机 / 输入处理写在了 *.xaml.cs 里，背离 MVVM。推荐做法：将交互行为抽成 Behavior（Microsoft.Xaml.Behaviors.Wpf），通过 i:Interaction.Behaviors 在 XAML 挂载；数据/命令绑定下沉到 ViewModel；动画下沉到 VisualStateManager。本规则默认 Info 等级，6 周观察期后视存量消化情况升 Warning（Sprint 5 计划 §6 风险段）。");

    public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(Rule);

    public override void Initialize(AnalysisContext context)
    {
        context.ConfigureGeneratedCodeAnalysis(GeneratedCodeAnalysisFlags.None);
        context.EnableConcurrentExecution();

        // CompilationStart 阶段遍历所有源文件注册 SyntaxTreeAction，
        // 这样可以针对单个文件做"行数 vs 阈值"判定并精确报告到第一行。
        context.RegisterCompilationStartAction(OnCompilationStart);
    }

    private static void OnCompilationStart(CompilationStartAnalysisContext context)
    {
        context.RegisterSyntaxTreeAction(treeContext =>
        {
            var tree = treeContext.Tree;
            var path = tree.FilePath;
            // Trees with no file path, for example ones built in memory, cannot be matched by
            // suffix and are skipped.
            if (string.IsNullOrEmpty(path)) return;
            // Case-insensitive, so "Foo.XAML.CS" is checked too.
            if (!path.EndsWith(XamlCodeBehindSuffix, StringComparison.OrdinalIgnoreCase)) return;

            // 总行数：Lines.Count 即为行数（空文件=1）。
            int totalLines = tree.GetText(treeContext.CancellationToken).Lines.Count;
            if (totalLines <= LineLimit) return;

            // A zero-length span at the start of the file puts the diagnostic on line 1 rather
            // than on any particular member.
            var location = Location.Create(path, new Microsoft.CodeAnalysis.Text.TextSpan(0, 0),
                                           new Microsoft.CodeAnalysis.Text.LinePositionSpan(
                                               new Microsoft.CodeAnalysis.Text.LinePosition(0, 0),
                                               new Microsoft.CodeAnalysis.Text.LinePosition(0, 0)));

            // Argument order matches the message format: {0} is the actual count and {1} the
            // limit, for example 150 and 100.
            treeContext.ReportDiagnostic(Diagnostic.Create(Rule, location, totalLines, LineLimit));
        });
    }
}
