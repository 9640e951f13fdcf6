namespace BRAVANIA.Plugin.SDK;

/// <summary>
/// The fixed plugin dependency axis —
/// the SINGLE source of truth for the weakest-to-strongest topological load
/// order. <c>LoadOrder</c> is the index on this axis, NOT a magic number:
/// anchored points live here, everything else sits in the GAP between two
/// anchors where it depends (both are fixed plugins — never reorder these).
/// </summary>
public static class LoadOrders
{
    /// <summary>IIdentity / ModuleLoginRegistry bypass (Automation, Modbus).</summary>
    public const int Token = 1;

    /// <summary>IBootstrap entries (ClientContext, Hardware parsers).</summary>
    public const int Bootstrap = 5;

    /// <summary>ICommand / IEventBus / ICommandBus singletons (Core/CommandBus).</summary>
    public const int CommandBus = 12;

    /// <summary>Foundation services (DB/Monitoring/Alarm).</summary>
    public const int Infrastructure = 15;

    /// <summary>IPlatformBindingCatalog (Hardware/UI).</summary>
    public const int Platform = 20;

    /// <summary>Debug-align providers when the Output Window is Vision.</summary>
    public const int VisionDriver = 22;

    /// <summary>Platform-extension (RulesAgent context-menu registration).</summary>
    public const int PlatformExt = 25;

    /// <summary>Modbus device connect/keepalive lifecycle.</summary>
    public const int Communication = 28;

    /// <summary>Service lifecycle (Core, Process, LogEngine, Rules).</summary>
    public const int Service = 30;

    /// <summary>Cross-domain composed services (StepExecution, CrossDomainWater).</summary>
    public const int CrossDomainService = 35;

    /// <summary>Automation connector composition (AutomationHost).</summary>
    public const int AutomationConnector = 40;

    /// <summary>Trajectory registration with process scheduler.</summary>
    public const int Trajectory = 45;

    /// <summary>Flow engine + main flow graph + environment (Core/Flow).</summary>
    public const int Flow = 50;

    /// <summary>Flow editor WPF surface, right after the flow engine.</summary>
    public const int FlowEditorWpf = 51;

    /// <summary>Flow tooling built on the flow engine.</summary>
    public const int FlowTools = 55;

    /// <summary>Flow HMI views.</summary>
    public const int FlowHmi = 56;

    /// <summary>Hosts + process-domain UI (CommandModule).</summary>
    public const int BusinessHost = 85;

    /// <summary>Business nodes that override mediumType (RealDomainNodes).</summary>
    public const int BusinessNodes = 100;

    /// <summary>ProcessService + worker pool (Core/Process).</summary>
    public const int Process = 110;

    /// <summary>RuleEngineService + RuleNodeProvider (Core/Rules).</summary>
    public const int Rules = 120;

    /// <summary>Help-center aggregation runs last (may call other plugins' services).</summary>
    public const int Help = 250;
}
