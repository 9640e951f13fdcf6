/*
 * Runs each custom analyzer rule over a small compiled snippet that contains its violation next to
 * the variants it must leave alone. Roslyn.Reports returns the trimmed source line of each
 * diagnostic in source order, so each assert lists exactly which lines were flagged. Some snippets
 * declare minimal types in WPF namespaces so they compile without WPF assemblies.
 */
using BRAVANIA.Analyzers.Rules;

namespace BRAVANIA.Tests.Analyzers;

/// <summary>Each rule, run through the compiler, reports its one violation and stays silent on its exemptions.</summary>
public class RuleTests
{
    [Fact]
    public void RexA003_ReportsMessageBoxShow_ExceptWithAllowComment()
    {
        // The snippet declares its own System.Windows.MessageBox. Dialog.Show has the same method
        // name on another type, so the rule has to look at the containing type and not only at the
        // name.
        var reports = Roslyn.Reports(new RexA003_NoMessageBoxShow(), """
            namespace System.Windows { public static class MessageBox { public static void Show(string text) { } } }
            namespace App
            {
                using System.Windows;
                class Dialog { public static void Show(string text) { } }
                class C
                {
                    void Bad() { MessageBox.Show("bad"); }
                    void Allowed()
                    {
                        // rexa003-allow: safety-critical prompt
                        MessageBox.Show("ok");
                    }
                    void Other() { Dialog.Show("ok"); }
                }
            }
            """);
        // Only Bad is flagged; the rexa003-allow comment on the line above the call exempts the
        // call in Allowed.
        Assert.Equal(["void Bad() { MessageBox.Show(\"bad\"); }"], reports);
    }

    [Fact]
    public void RexA004_ReportsEmptyCatch_ExceptWithCommentOrStatement()
    {
        // There are three catches: an empty one, one holding only a comment, and one holding a
        // statement.
        var reports = Roslyn.Reports(new RexA004_NoEmptyCatch(), """
            class C
            {
                void Work() { }
                void M()
                {
                    try { Work(); }
                    catch { }
                    try { Work(); }
                    catch { /* 故意吞掉：停止流程中 */ }
                    try { Work(); }
                    catch (System.InvalidOperationException) { Work(); }
                }
            }
            """);
        // A comment inside the braces counts as content, so only the truly empty catch is
        // reported.
        Assert.Equal(["catch { }"], reports);
    }

    [Fact]
    public void RexA005_ReportsSyncWaitOnTasks_ExceptMainDisposeAllowAndNonTasks()
    {
        // Holder.Result has the same member name on a type that is not a task, and it must stay
        // silent.
        var reports = Roslyn.Reports(new RexA005_NoSyncWaitOnAsync(), """
            using System.Threading.Tasks;
            class Holder { public int Result; }
            class C : System.IDisposable
            {
                int Bad(Task<int> t) => t.Result;
                void BadAwaiter(Task t) { t.GetAwaiter().GetResult(); }
                static void Main() { Task.Delay(1).Wait(); }
                public void Dispose() { Task.Delay(1).Wait(); }
                void Allowed(Task t)
                {
                    t.Wait(); // rexa005-allow: shutdown path
                }
                int NotATask(Holder h) => h.Result;
            }
            """);
        // Waits inside Main and Dispose, and the one with the rexa005-allow comment on its line,
        // are expected to be silent.
        Assert.Equal(["int Bad(Task<int> t) => t.Result;", "void BadAwaiter(Task t) { t.GetAwaiter().GetResult(); }"], reports);
    }

    [Fact]
    public void RexA010_ReportsDrivePaths_ExceptRelativeUncAndConfigPathDefaults()
    {
        // The same source is checked twice, once under the default path and once under a different
        // file path.
        const string source = """
            class C
            {
                string Root = @"D:\DevConfig";
                string Unc = @"\\server\share";
                string Relative = "config/app.json";
            }
            """;
        Assert.Equal(["string Root = @\"D:\\DevConfig\";"], Roslyn.Reports(new RexA010_NoHardcodedPath(), source));
        // A file path ending in ConfigPathDefaults.cs exempts the whole file, including the drive
        // path that the first run flagged.
        Assert.Empty(Roslyn.Reports(new RexA010_NoHardcodedPath(), source, @"src\Config\ConfigPathDefaults.cs"));
    }

    [Fact]
    public void RexA011_ReportsBareCatchException_ExceptFilterRethrowAllowAndSpecificTypes()
    {
        // There are five catches: a bare one, one with a when filter, one that rethrows, one with
        // an allow comment above it, and one that catches a specific exception type.
        var reports = Roslyn.Reports(new RexA011_NoBareCatch(), """
            using System;
            class C
            {
                void Work() { }
                void M()
                {
                    try { Work(); }
                    catch (Exception ex) { Console.WriteLine(ex); }
                    try { Work(); }
                    catch (Exception ex) when (ex is not OutOfMemoryException) { }
                    try { Work(); }
                    catch (Exception) { throw; }
                    try { Work(); }
                    // rexa011-allow: best-effort cleanup
                    catch (Exception) { }
                    try { Work(); }
                    catch (System.IO.IOException) { }
                }
            }
            """);
        // Only the bare catch that swallows the exception is reported.
        Assert.Equal(["catch (Exception ex) { Console.WriteLine(ex); }"], reports);
    }

    [Fact]
    public void RexA013_ReportsWriteRelayCommandWithoutPermission_ExceptDeclaredOrReadOrOtherNames()
    {
        // GetStatus and Runtime also carry RelayCommand yet are expected to be silent, so the
        // result depends on the method name and not only on the attribute. StopWithoutCommand has
        // no RelayCommand at all.
        var reports = Roslyn.Reports(new RexA013_PermissionCommandRequired(), """
            using BRAVANIA.Core.Security;
            using CommunityToolkit.Mvvm.Input;
            partial class MotionViewModel
            {
                [RelayCommand] void StartRun() { }
                [RelayCommand, PermissionCommand(PermissionCodes.Motion.Home)] void Home() { }
                [RelayCommand, NoPermission("本地界面切换")] void ToggleTheme() { }
                [RelayCommand] void GetStatus() { }
                [RelayCommand] void Runtime() { }
                void StopWithoutCommand() { }
            }
            """);
        Assert.Equal(["[RelayCommand] void StartRun() { }"], reports);
    }

    [Fact]
    public void RexA014_ReportsLiteralPermissionCode_ExceptConstantsAndPropertyArguments()
    {
        // Codes.Local is a user-defined const, so it counts as a constant like PermissionCodes
        // does. The NoPermission argument is a reason, not a permission code.
        var reports = Roslyn.Reports(new RexA014_PermissionCodeMustBeConstant(), """
            using BRAVANIA.Core.Security;
            class Codes { public const string Local = "Motion.Home"; }
            class C
            {
                [PermissionCommand("Motion.Home")]
                void Home() { }
                [PermissionCommand(PermissionCodes.Motion.Home)]
                void Home2() { }
                [RequiresServicePermission(Codes.Local)]
                void Home3() { }
                [NoPermission("reason text")]
                void Toggle() { }
            }
            """);
        Assert.Equal(["[PermissionCommand(\"Motion.Home\")]"], reports);
    }

    [Fact]
    public void RexA015_ReportsSyncWaitOnlyWhenSecondApprovalIsTrue()
    {
        // The two method bodies are identical; only RequireSecondApproval differs between them.
        var reports = Roslyn.Reports(new RexA015_NoSyncWaitInSecondApprovalCommand(), """
            using System.Threading.Tasks;
            using BRAVANIA.Core.Security;
            class C
            {
                [PermissionCommand(PermissionCodes.Motion.Home, RequireSecondApproval = true)]
                void Approved(Task t)
                {
                    t.Wait();
                }
                [PermissionCommand(PermissionCodes.Motion.Home, RequireSecondApproval = false)]
                void Single(Task t)
                {
                    t.Wait();
                }
            }
            """);
        // Both calls have the same line text, so a single entry shows that only the wait under
        // RequireSecondApproval = true was reported.
        Assert.Equal(["t.Wait();"], reports);
    }

    [Fact]
    public void RexA016_ReportsFullSnapshotCommandWithoutCaptureMethod()
    {
        // Class C is split across two partial declarations, so the capture method for Calibrate
        // lives in a different part from the command it serves.
        var reports = Roslyn.Reports(new RexA016_FullSnapshotMustHaveCaptureMethod(), """
            using System.Collections.Generic;
            using BRAVANIA.Core.Security;
            partial class C
            {
                [PermissionCommand(PermissionCodes.Motion.Home, AuditPolicy = AuditPolicy.AlwaysWithFullSnapshot)]
                void Reset() { }
                [PermissionCommand(PermissionCodes.Motion.Home, AuditPolicy = AuditPolicy.AlwaysWithFullSnapshotAndJustification)]
                void Calibrate() { }
                [PermissionCommand(PermissionCodes.Motion.Home)]
                void Home() { }
            }
            partial class C
            {
                IReadOnlyDictionary<string, object?> CaptureCommandContext_Calibrate() => new Dictionary<string, object?> { ["axis"] = 1 };
            }
            """);
        // Reset has a full-snapshot policy but no CaptureCommandContext_Reset method. Home uses
        // the default policy and needs no capture method.
        Assert.Equal(["void Reset() { }"], reports);
    }

    /// <summary>
    /// Minimal Brush, Point and Button types declared in the real WPF namespaces. This string is
    /// prepended to the snippets of the flow-editor rules.
    /// </summary>
    private const string WpfMedia = """
        namespace System.Windows.Media
        {
            public abstract class Brush { }
            public abstract class GradientBrush : Brush { }
            public sealed class LinearGradientBrush : GradientBrush { }
        }
        namespace System.Windows { public struct Point { } }
        namespace System.Windows.Controls { public class Button { } }
        """;

    [Fact]
    public void RexA027_ReportsBrushesInFlowViewModels_Only()
    {
        // The appended text begins with an empty line because WpfMedia ends without a newline;
        // without it, the next namespace would join WpfMedia's last line.
        var reports = Roslyn.Reports(new RexA027_FlowViewModelNoBrush(), WpfMedia + """

            namespace Plugin.Flow.Editor.Wpf.ViewModels.Nodes
            {
                using System.Windows.Media;
                class NodeViewModel
                {
                    public Brush Fill { get; set; } = null!;
                    private LinearGradientBrush? _gradient;
                    public string FillKey { get; set; } = "";
                }
                namespace Styles
                {
                    class StyleViewModel { public Brush? Stroke { get; set; } }
                }
            }
            namespace Plugin.Flow.Editor.Wpf.ViewModelsX
            {
                class Other { public System.Windows.Media.Brush? Fill { get; set; } }
            }
            """);
        // The nested namespace Styles still lies under ViewModels and is reported, on its one-line
        // class. ViewModelsX merely shares the prefix and stays silent, and the string property
        // FillKey is allowed.
        Assert.Equal(["public Brush Fill { get; set; } = null!;", "private LinearGradientBrush? _gradient;",
            "class StyleViewModel { public Brush? Stroke { get; set; } }"], reports);
    }

    [Fact]
    public void RexA028_ReportsWpfRenderTypesInFlowAlgorithms_ButNotGeometry()
    {
        var reports = Roslyn.Reports(new RexA028_FlowAlgorithmNoWpfControls(), WpfMedia + """

            namespace Plugin.Flow.Editor.Wpf.Algorithms
            {
                using System.Windows;
                using System.Windows.Controls;
                class Snapper
                {
                    public Point Anchor;
                    public Button? Trigger;
                }
                namespace Snap
                {
                    class Aligner { public Button? Guide; }
                }
            }
            """);
        // Point, a geometry type, is allowed in Algorithms, while Button is reported both directly
        // and inside the nested Snap namespace.
        Assert.Equal(["public Button? Trigger;", "class Aligner { public Button? Guide; }"], reports);
    }

    [Fact]
    public void RexA029_ReportsCodeBehindOverOneHundredLines()
    {
        // Lines(count) yields exactly count lines: the class line plus count−1 comment lines
        // joined with "\n".
        static string Lines(int count) => "partial class View { }" + string.Concat(Enumerable.Repeat("\n// line", count - 1));

        // With 101 lines the file is flagged at its first line. With 100 lines it passes. The
        // 150-line file is not a .xaml.cs file, so it is not checked.
        Assert.Equal(["partial class View { }"], Roslyn.Reports(new RexA029_ViewCodeBehindLineLimit(), Lines(101), "Views/View.xaml.cs"));
        Assert.Empty(Roslyn.Reports(new RexA029_ViewCodeBehindLineLimit(), Lines(100), "Views/View.xaml.cs"));
        Assert.Empty(Roslyn.Reports(new RexA029_ViewCodeBehindLineLimit(), Lines(150), "Views/ViewModel.cs"));
    }

    [Fact]
    public void RexA026_ReportsServicePermissionWithoutEnforcement()
    {
        // HomeChecked enforces the permission by calling EnsureHasPermission. HomeAbstract has no
        // body to check. Jog carries no attribute.
        var reports = Roslyn.Reports(new RexA026_ServicePermissionMustBeEnforced(), """
            using BRAVANIA.Core.Abstractions;
            using BRAVANIA.Core.Security;
            abstract class MotionService(ISecurityService security)
            {
                [RequiresServicePermission(PermissionCodes.Motion.Home)]
                public void Home() { }
                [RequiresServicePermission(PermissionCodes.Motion.Home)]
                public void HomeChecked() { security.EnsureHasPermission(PermissionCodes.Motion.Home); }
                [RequiresServicePermission(PermissionCodes.Motion.Home)]
                public abstract void HomeAbstract();
                public void Jog() { }
            }
            """);
        Assert.Equal(["public void Home() { }"], reports);
    }
}
