/*
 * Checks each code fix end to end. FixAsync puts one source into an AdhocWorkspace and runs the
 * analyzer. It requires exactly one diagnostic and exactly one code action with one operation,
 * applies it and returns the changed text. Each test compares that text with the full expected
 * source, including any added using directive.
 */
using BRAVANIA.Analyzers.CodeFixes;
using BRAVANIA.Analyzers.Rules;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Tests.Analyzers;

/// <summary>Each code fix, applied through an AdhocWorkspace document, produces the expected source.</summary>
public class CodeFixTests
{
    private static async Task<string> FixAsync(DiagnosticAnalyzer analyzer, CodeFixProvider fix, string source)
    {
        using var workspace = new AdhocWorkspace();
        var document = workspace.AddProject("T", LanguageNames.CSharp)
            .WithCompilationOptions(Roslyn.Options)
            .WithParseOptions(Roslyn.ParseOptions)
            .WithMetadataReferences(Roslyn.References)
            .AddDocument("Test.cs", source);
        var compilation = (await document.Project.GetCompilationAsync())!;
        // Only analyzer diagnostics are collected, so compile errors in the sample do not count,
        // but the sample must raise exactly one analyzer diagnostic or Assert.Single fails.
        var diagnostic = Assert.Single(await compilation.WithAnalyzers([analyzer]).GetAnalyzerDiagnosticsAsync());

        var actions = new List<CodeAction>();
        // The register callback collects every offered action; the Assert.Single below then
        // requires the fix to offer exactly one.
        await fix.RegisterCodeFixesAsync(new CodeFixContext(document, diagnostic, (action, _) => actions.Add(action), CancellationToken.None));
        var operation = Assert.Single(await Assert.Single(actions).GetOperationsAsync(CancellationToken.None));
        // The cast throws unless the single operation is an ApplyChangesOperation; the fixed
        // document is looked up in the changed solution by the original document id.
        var fixedDocument = ((ApplyChangesOperation)operation).ChangedSolution.GetDocument(document.Id)!;
        // Line endings are normalized to LF, so the comparison with the raw string literals does
        // not depend on the platform.
        return (await fixedDocument.GetTextAsync()).ToString().ReplaceLineEndings("\n");
    }

    [Fact]
    public async Task RexA013Fix_AddsPermissionCommandAndUsing()
    {
        var result = await FixAsync(new RexA013_PermissionCommandRequired(), new RexA013CodeFixProvider(), """
            using CommunityToolkit.Mvvm.Input;

            partial class MotionViewModel
            {
                /// <summary>启动。</summary>
                [RelayCommand]
                void StartRun() { }
            }
            """);

        Assert.Equal("""
            using CommunityToolkit.Mvvm.Input;
            using BRAVANIA.Core.Security;

            partial class MotionViewModel
            {
                /// <summary>启动。</summary>
                [PermissionCommand("TODO.PermissionCode")]
                [RelayCommand]
                void StartRun() { }
            }
            """, result);
    }

    [Fact]
    public async Task RexA014Fix_ReplacesLiteralWithPermissionCodesConstant()
    {
        // Only the string literal changes, and the attribute name stays fully qualified. With no
        // usings present, the new using goes first, followed by a blank line.
        var result = await FixAsync(new RexA014_PermissionCodeMustBeConstant(), new RexA014CodeFixProvider(), """
            class MotionService
            {
                [BRAVANIA.Core.Security.PermissionCommand("Motion.Home")]
                void Home() { }
            }
            """);

        Assert.Equal("""
            using BRAVANIA.Core.Security;

            class MotionService
            {
                [BRAVANIA.Core.Security.PermissionCommand(PermissionCodes.Motion.Home)]
                void Home() { }
            }
            """, result);
    }

    [Fact]
    public async Task RexA026Fix_InsertsEnsureHasPermissionThroughTheSecurityField()
    {
        // The inserted call goes through the ISecurityService field _guard rather than the
        // constructor parameter. It reuses the attribute's argument expression and becomes the
        // first statement, before Move().
        var result = await FixAsync(new RexA026_ServicePermissionMustBeEnforced(), new RexA026CodeFixProvider(), """
            using BRAVANIA.Core.Abstractions;

            class MotionService(ISecurityService security)
            {
                private readonly ISecurityService _guard = security;

                [BRAVANIA.Core.Security.RequiresServicePermission(BRAVANIA.Core.Security.PermissionCodes.Motion.Home)]
                public void Home()
                {
                    Move();
                }

                private void Move() { }
            }
            """);

        Assert.Equal("""
            using BRAVANIA.Core.Abstractions;
            using BRAVANIA.Core.Security;

            class MotionService(ISecurityService security)
            {
                private readonly ISecurityService _guard = security;

                [BRAVANIA.Core.Security.RequiresServicePermission(BRAVANIA.Core.Security.PermissionCodes.Motion.Home)]
                public void Home()
                {
                    _guard.EnsureHasPermission(BRAVANIA.Core.Security.PermissionCodes.Motion.Home);
                    Move();
                }

                private void Move() { }
            }
            """, result);
    }
}
