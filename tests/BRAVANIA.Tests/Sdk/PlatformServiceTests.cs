/*
 * Exercises two SDK pieces: OperationPolicyGate, which asks an optional policy service for a
 * decision using a context from an optional provider, and PluginEntryBase, which registers
 * services as an Autofac module and is later initialized with a container scope. The fakes record
 * what the policy was given and what initialization received, so the tests can check both.
 */
using Autofac;
using BRAVANIA.Core.Abstractions;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Equipment.States;
using BRAVANIA.Plugin.SDK;

namespace BRAVANIA.Tests.Sdk;

public class PlatformServiceTests
{
    /// <summary>
    /// Returns whatever the delegate decides and stores the context in Seen before the delegate
    /// runs, so the context is captured even when the delegate throws.
    /// </summary>
    private sealed class FakePolicy(Func<OperationContext, OperationDecision> decide) : IOperationPolicyService
    {
        public OperationContext? Seen;
        public OperationDecision CanExecute(OperationCommand command, OperationContext context) => decide(Seen = context);
    }

    private sealed class FakeContextProvider : IOperationContextProvider
    {
        /// <summary>
        /// Reports Ready in Engineer mode, which tells it apart from the local Operator context the
        /// gate builds when it has no provider.
        /// </summary>
        public OperationContext Create(CommandSource source) => new(source, EquipmentState.Ready, OperationMode.Engineer);
    }

    [Fact]
    public void OperationPolicyGate_AllowsWithoutPolicy_UsesProvidedOrLocalContext_AndDeniesOnFailure()
    {
        // With no policy service, the command is allowed even though no context provider is given
        // either.
        Assert.True(OperationPolicyGate.Evaluate(null, null, OperationCommand.Start).IsAllowed);

        var deny = OperationDecision.Deny(OperationDecisionReasonCode.Allowed, "维护中");
        var policy = new FakePolicy(_ => deny);
        // The gate returns the policy's decision object itself.
        Assert.Same(deny, OperationPolicyGate.Evaluate(policy, new FakeContextProvider(), OperationCommand.Reset));
        Assert.Equal(OperationMode.Engineer, policy.Seen!.Mode);

        OperationPolicyGate.Evaluate(policy, null, OperationCommand.Load);
        // Without a provider, the gate hands the policy a context equal to CreateLocal with Ready
        // and Operator.
        Assert.Equal(OperationContext.CreateLocal(EquipmentState.Ready, OperationMode.Operator), policy.Seen);

        // An exception from the policy does not propagate: it becomes a denial with
        // PolicyEvaluationFailed, and the exception text is in its message.
        var failed = OperationPolicyGate.Evaluate(new FakePolicy(_ => throw new TimeoutException("policy store offline")), null, OperationCommand.Start);
        Assert.False(failed.IsAllowed);
        Assert.Equal(OperationDecisionReasonCode.PolicyEvaluationFailed, failed.ReasonCode);
        Assert.Contains("policy store offline", failed.Message);
    }

    private sealed class Service;

    private sealed class Log : ILogService;

    private sealed class TestPlugin : PluginEntryBase
    {
        public override PluginMetadata Metadata { get; } = new();
        /// <summary>
        /// Stays null until OnInitializedAsync runs, and then holds the Scope and Logger seen at
        /// that moment.
        /// </summary>
        public (ILifetimeScope Scope, ILogService? Logger)? Initialized;

        public override void ConfigureContainer(ContainerBuilder builder) => builder.RegisterType<Service>().SingleInstance();

        protected override Task OnInitializedAsync(ILifetimeScope scope, CancellationToken ct)
        {
            // Reads the base-class Scope and Logger rather than the scope argument, so the test
            // shows that the base stores them before calling this hook.
            Initialized = (Scope, Logger);
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task PluginEntryBase_RegistersThroughLoad_AndInitializesWithScopeAndOptionalLogger()
    {
        var plugin = new TestPlugin();
        var builder = new ContainerBuilder();
        builder.RegisterModule(plugin);
        using var container = builder.Build();
        // Registering the plugin as a module runs ConfigureContainer, and SingleInstance makes
        // both resolves return one object.
        Assert.Same(container.Resolve<Service>(), container.Resolve<Service>());

        IPluginEntry entry = plugin;
        await entry.InitializeAsync(container, CancellationToken.None);
        Assert.Same(container, plugin.Initialized!.Value.Scope);
        // No ILogService is registered here, so Logger stays null and initialization does not
        // fail.
        Assert.Null(plugin.Initialized.Value.Logger);

        var withLog = new ContainerBuilder();
        withLog.RegisterType<Log>().As<ILogService>();
        using var logged = withLog.Build();
        // Initializing again with a container that registers ILogService overwrites the captured
        // values, this time with a Log instance.
        await entry.InitializeAsync(logged, CancellationToken.None);
        Assert.IsType<Log>(plugin.Initialized.Value.Logger);
    }
}
