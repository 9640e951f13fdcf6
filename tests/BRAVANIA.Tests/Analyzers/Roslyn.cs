/*
 * Shared compile helpers for the analyzer and generator tests. Compile parses one source into a
 * library with a unique name that references every trusted platform assembly of the test run.
 * Reports runs one analyzer over such a compilation and maps each diagnostic back to the text of
 * its line. Generate runs a generator, requires the combined compilation to have no errors, emits
 * it and loads the resulting assembly.
 */
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Diagnostics;

namespace BRAVANIA.Tests.Analyzers;

/// <summary>Compiles test sources against the test run's own assemblies (runtime, SDK, Autofac, CommunityToolkit.Mvvm).</summary>
internal static class Roslyn
{
    /// <summary>
    /// TRUSTED_PLATFORM_ASSEMBLIES lists every assembly the host resolved for this run, separated
    /// by the platform path separator, so test sources can use any package the test project
    /// references without naming each one.
    /// </summary>
    public static readonly MetadataReference[] References =
        ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")!).Split(Path.PathSeparator)
        .Select(path => (MetadataReference)MetadataReference.CreateFromFile(path))
        .ToArray();

    public static readonly CSharpCompilationOptions Options = new(OutputKind.DynamicallyLinkedLibrary, nullableContextOptions: NullableContextOptions.Enable);

    /// <summary>
    /// The same parse options are passed to the generator driver, so generated trees are parsed at
    /// the same language version as the input.
    /// </summary>
    public static readonly CSharpParseOptions ParseOptions = new(LanguageVersion.Preview);

    /// <summary>
    /// A fresh GUID in each assembly name keeps every emitted assembly distinct, so Assembly.Load
    /// in Generate never collides with an assembly loaded by an earlier test.
    /// </summary>
    public static CSharpCompilation Compile(string source, string path = "Test.cs") =>
        CSharpCompilation.Create("T" + Guid.NewGuid().ToString("N"),
            [CSharpSyntaxTree.ParseText(source, ParseOptions, path)], References, Options);

    public static void AssertNoErrors(Compilation compilation) =>
        Assert.Empty(compilation.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error));

    /// <summary>Runs one analyzer; returns the trimmed source line of each diagnostic, in source order.</summary>
    public static string[] Reports(DiagnosticAnalyzer analyzer, string source, string path = "Test.cs")
    {
        var compilation = Compile(source, path);
        AssertNoErrors(compilation);
        var diagnostics = compilation.WithAnalyzers([analyzer]).GetAnalyzerDiagnosticsAsync().GetAwaiter().GetResult();
        // Line indices from GetLineSpan match a split on '\n'; Trim then removes any trailing '\r'
        // along with the indentation.
        var lines = source.Split('\n');
        return diagnostics
            .OrderBy(d => d.Location.SourceSpan.Start)
            .Select(d => lines[d.Location.GetLineSpan().StartLinePosition.Line].Trim())
            .ToArray();
    }

    /// <summary>Runs a generator over the source, asserts the result compiles, and loads it.</summary>
    public static (Assembly Assembly, string Generated) Generate(IIncrementalGenerator generator, string source)
    {
        // The output compilation holds the input tree plus every generated tree; the generator's
        // own diagnostics are discarded through out _.
        var driver = CSharpGeneratorDriver.Create([generator.AsSourceGenerator()], parseOptions: ParseOptions)
            .RunGeneratorsAndUpdateCompilation(Compile(source), out var output, out _);
        AssertNoErrors(output);
        using var stream = new MemoryStream();
        Assert.True(output.Emit(stream).Success);
        // The text of all generated trees is joined into one string, so a test can search for a
        // snippet whichever file holds it.
        var generated = string.Concat(driver.GetRunResult().GeneratedTrees.Select(tree => tree.ToString()));
        return (Assembly.Load(stream.ToArray()), generated);
    }
}
