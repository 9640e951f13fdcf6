/*
 * Runs the two incremental source generators end to end and checks both the generated text and the
 * behaviour of the compiled result. The hardware tests go through Roslyn.Generate, which compiles
 * and loads the output, then read the generated lists and nested key constants by reflection. The
 * first registration test builds an Autofac container from the generated module and checks
 * lifetimes, named services and the ConfigureManual hook. The last test keeps one
 * CSharpGeneratorDriver across two runs to see whether a change to the lifetime attribute alone
 * reaches the generated code.
 */
using Autofac;
using Autofac.Core;
using BRAVANIA.Analyzers.Generators;
using BRAVANIA.Plugin.SDK.Hardware;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace BRAVANIA.Tests.Analyzers;

/// <summary>The real generators, run through CSharpGeneratorDriver; the result is compiled and loaded.</summary>
public class GeneratorTests
{
    [Fact]
    public void HardwareKeysGenerator_ImplementsPartialPointsListsInChannelOrderAndKeys()
    {
        // The attributes are declared out of channel order on purpose: EStop (channel 3) comes
        // before StartButton (channel 0), and AxisZ comes before AxisX. This lets the asserts
        // below show that the generated lists are sorted by channel and not by declaration.
        var (assembly, generated) = Roslyn.Generate(new HardwareKeysGenerator(), """
            using BRAVANIA.Core.Enums;
            using BRAVANIA.Plugin.SDK.Hardware;

            namespace Demo;

            public partial class DemoMachine : MachineHardwareDefinition
            {
                public override string MachineId => "DEMO";

                [Di(3, "急停")] public partial DiDef EStop { get; }
                [Di(0, "启动按钮", Polarity = SignalPolarity.Normal)] public partial DiDef StartButton { get; }
                [Do(1, "红灯")] public partial DoDef RedLamp { get; }
                [Ai(0, "真空度")] public partial AiDef Vacuum { get; }
                [Ao(2, "流量设定")] public partial AoDef FlowSet { get; }
                [Axis(1, "Z 轴", 1000, HomeMode = 2, LeadMm = 5)] public partial AxisDef AxisZ { get; }
                [Axis(0, "X 轴", 800)] public partial AxisDef AxisX { get; }
                [Tcp("127.0.0.1:502", "PLC")] public partial TcpDef Plc { get; }
            }
            """);

        // The generated body passes the property name as the key and the attribute's text as the
        // display name.
        Assert.Contains("public partial DiDef EStop => new(3, \"EStop\", \"急停\");", generated);
        var type = assembly.GetType("Demo.DemoMachine")!;
        // Activator can only create the type because every partial property got an implementation;
        // a missing one would already have failed the compile check inside Generate.
        var machine = (MachineHardwareDefinition)Activator.CreateInstance(type)!;
        // The order is 0 then 3, the reverse of declaration order, which confirms the sort by
        // channel.
        Assert.Equal(["StartButton", "EStop"], machine.Di.Select(d => d.Key));
        Assert.Equal(3, machine.DiChannel("EStop"));
        Assert.Equal(new DoDef(1, "RedLamp", "红灯"), Assert.Single(machine.Do));
        Assert.Equal(new AiDef(0, "Vacuum", "真空度"), Assert.Single(machine.Ai));
        Assert.Equal(new AoDef(2, "FlowSet", "流量设定"), Assert.Single(machine.Ao));
        // The named arguments HomeMode and LeadMm on AxisZ reach the record's optional parameters,
        // while AxisX keeps their defaults.
        Assert.Equal([new AxisDef(0, "AxisX", "X 轴", 800), new AxisDef(1, "AxisZ", "Z 轴", 1000, LeadMm: 5, HomeMode: 2)], machine.Axes);
        Assert.Equal(new TcpDef("Plc", "127.0.0.1:502", "PLC"), Assert.Single(machine.Tcps));
        // Keys.Di.EStop is a const field, so GetRawConstantValue reads the literal stored in
        // metadata.
        Assert.Equal("EStop", type.GetNestedType("Keys")!.GetNestedType("Di")!.GetField("EStop")!.GetRawConstantValue());
        Assert.Equal("AxisZ", type.GetNestedType("Keys")!.GetNestedType("Axis")!.GetField("AxisZ")!.GetRawConstantValue());

        // 不同命名空间下的同名定义类各自生成
        var (twins, _) = Roslyn.Generate(new HardwareKeysGenerator(), """
            using BRAVANIA.Plugin.SDK.Hardware;
            namespace A { public partial class Machine : MachineHardwareDefinition { public override string MachineId => "A"; [Di(1, "a")] public partial DiDef In { get; } } }
            namespace B { public partial class Machine : MachineHardwareDefinition { public override string MachineId => "B"; [Di(2, "b")] public partial DiDef In { get; } } }
            """);
        // Reading channel 2 from B.Machine shows that the class in namespace B got its own
        // implementation rather than sharing the one generated for A.
        Assert.Equal(2, ((MachineHardwareDefinition)Activator.CreateInstance(twins.GetType("B.Machine")!)!).DiChannel("In"));
    }

    [Fact]
    public void AutoRegistrationGenerator_RegistersDeclaredServicesAndCallsConfigureManual()
    {
        // Foo is a singleton exposed as IFoo and also registered under the name "x". Bar is
        // transient and declares no service type. NotPartialModule is not partial, so no code may
        // be generated for it.
        var (assembly, generated) = Roslyn.Generate(new AutoRegistrationGenerator(), """
            using Autofac;
            using BRAVANIA.Core.Abstractions;
            using BRAVANIA.Plugin.SDK;
            using BRAVANIA.Plugin.SDK.Registration;

            namespace Demo;

            public interface IFoo { }

            [AutoRegister, Singleton<IFoo>, Named<IFoo>("x")]
            public sealed class Foo : IFoo { }

            [AutoRegister, Transient]
            public sealed class Bar { }

            public sealed partial class DemoModule : PluginEntryBase
            {
                public static bool ManualCalled;
                public override PluginMetadata Metadata { get; } = new();
                partial void ConfigureManual(ContainerBuilder builder) => ManualCalled = true;
            }

            public class NotPartialModule : PluginEntryBase
            {
                public override PluginMetadata Metadata { get; } = new();
            }
            """);

        // A second part for a non-partial class would not compile, so the generated text must not
        // mention this class at all.
        Assert.DoesNotContain("NotPartialModule", generated);
        var builder = new ContainerBuilder();
        // RegisterModule applies the module's registrations during Build, so the registrations and
        // the ConfigureManual call take effect on the next line.
        builder.RegisterModule((IModule)Activator.CreateInstance(assembly.GetType("Demo.DemoModule")!)!);
        using var container = builder.Build();

        var foo = assembly.GetType("Demo.IFoo")!;
        var bar = assembly.GetType("Demo.Bar")!;
        // Two resolves returning the same object prove SingleInstance. The named resolve returning
        // that same object shows the name "x" points to the one singleton rather than creating a
        // second instance.
        Assert.Same(container.Resolve(foo), container.Resolve(foo));
        Assert.Same(container.Resolve(foo), container.ResolveNamed("x", foo));
        // Bar is a new object on each resolve, which matches Transient.
        Assert.NotSame(container.Resolve(bar), container.Resolve(bar));
        // Foo is registered only as IFoo and not as its own concrete type.
        Assert.False(container.IsRegistered(assembly.GetType("Demo.Foo")!));
        // ManualCalled is static, so GetValue takes a null target. A value of true shows the
        // generated code called the partial ConfigureManual hook.
        Assert.Equal(true, assembly.GetType("Demo.DemoModule")!.GetField("ManualCalled")!.GetValue(null));
    }

    [Fact]
    public void AutoRegistrationGenerator_SameNamedModulesInTwoNamespaces_AndRegeneratesWhenOnlyTheLifetimeChanges()
    {
        // Bar sits in the global namespace, while two classes both named Module live in A and B;
        // each module is expected to pick up the same Bar registration.
        var compilation = Roslyn.Compile("""
            using BRAVANIA.Core.Abstractions;
            using BRAVANIA.Plugin.SDK;
            using BRAVANIA.Plugin.SDK.Registration;

            [AutoRegister, Transient] public sealed class Bar { }
            namespace A { public sealed partial class Module : PluginEntryBase { public override PluginMetadata Metadata { get; } = new(); } }
            namespace B { public sealed partial class Module : PluginEntryBase { public override PluginMetadata Metadata { get; } = new(); } }
            """);
        // The driver is kept in a variable and run again, so the second run reuses the cached
        // state from the first.
        GeneratorDriver driver = CSharpGeneratorDriver.Create([new AutoRegistrationGenerator().AsSourceGenerator()], parseOptions: Roslyn.ParseOptions);
        driver = driver.RunGenerators(compilation);
        // Two trees are expected, one for each Module class.
        Assert.Equal(2, driver.GetRunResult().GeneratedTrees.Length);
        Assert.Contains(".InstancePerDependency();", driver.GetRunResult().GeneratedTrees[0].ToString());

        var tree = compilation.SyntaxTrees.Single();
        // Only "Transient]" is replaced with "Singleton]". If the lifetime were ignored when
        // comparing incremental inputs, the cached InstancePerDependency output would survive and
        // the assert below would fail.
        var singleton = tree.WithChangedText(SourceText.From(tree.ToString().Replace("Transient]", "Singleton]")));
        driver = driver.RunGenerators(compilation.ReplaceSyntaxTree(tree, singleton));
        Assert.All(driver.GetRunResult().GeneratedTrees, generated => Assert.Contains(".SingleInstance();", generated.ToString()));
    }
}
