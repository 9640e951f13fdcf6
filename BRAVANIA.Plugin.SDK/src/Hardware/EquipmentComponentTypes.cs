namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>Well-known hardware component type keys registered by plugins / core.</summary>
public static class EquipmentComponentTypes
{
    /// <summary>
    /// I/O component — groups <c>System.Digital</c> / <c>System.Analog</c>
    /// entries of a piece of equipment. Provided by Hardware.
    /// </summary>
    public const string IoGroup = "IoGroup";

    /// <summary>
    /// Motion axis bucket — one per axis name found in the config
    /// (<c>System.Motion.Axis.*</c>), bound to an InfinitDx axis. Provided
    /// by Process.
    /// </summary>
    public const string MotionAxisGroup = "MotionAxisGroup";

    /// <summary>
    /// Communication component — one per declared device token found in
    /// <c>System.Communication.COM</c> (touch panel, etc.). Provided by
    /// Hardware; downstream inbound routes use it as the producer key.
    /// </summary>
    public const string CommGroup = "CommGroup";

    /// <summary>
    /// Vacuum subsystem component — books the equipment's standard
    /// IsVacuum inbound subscription (read the platform's singleton vacuum
    /// model via ModelKey="Vacuum"). Provided by Process. Independent of
    /// <c>VacuumGaugeManual</c> (Hardware's hand-written gauge driver) so
    /// the two slices can coexist during migration.
    /// </summary>
    public const string VacuumGroup = "VacuumGroup";

    /// <summary>
    /// Signal tower component — subscribes to the other two standard
    /// slices of &lt;Equipment&gt;/Alarming.config (equipment light +
    /// process light; buzzer is intentionally NOT in scope) and merges
    /// them via SignalTowerSe (equipment-first). Provided by Process.
    /// Lets each equipment show its own DI on/off flip the same light
    /// the Process plugin's system-global slave controller writes — same
    /// pattern as VacuumGroup.
    /// </summary>
    public const string SignalTowerGroup = "SignalTowerGroup";

    /// <summary>
    /// Mounting slot for the equipment's own Start / Stop / Recipe / E-STOP
    /// row (see <c>EquipmentOperationPanel</c>).
    /// Provided by Process. Lets a downstream host inject its own factory
    /// via ordered <c>IComponentView</c> definitions — first match wins —
    /// so the same panel seat can wear an Optics, EQC, or any other
    /// industry's variant of the row without forking the slot. Only binds
    /// when the active equipment has no Entity-typed sub-component (which
    /// the StageCommon special case already owns).
    /// </summary>
    public const string OperationPanelGroup = "OperationPanelGroup";

    // ---------- equipment template library ----------
    // The four equipment-crowneck widgets move out of platform.Hardware into
    // the Optics plugin. Each now owns its own [Export(typeof(
    // IComponentView))] class with ComponentType = this key. The xml writes
    // effectively the same element name as before, so existing os.config
    // equipment trees load unchanged.

    /// <summary>Analog vacuum gauge — legacy name, kept for existing machine.config files.</summary>
    public const string AnalogVacuumGauge = "AnalogVacuumGauge";

    /// <summary>Generic language-valid flow-meter read-only component.</summary>
    public const string AnalogFlowMeter = "AnalogFlowMeter";

    /// <summary>Analog mass flow controller — has SetPoint + ApproachTolerance writeback settings.</summary>
    public const string MassFlowController = "MassFlowController";

    /// <summary>Single-solenoid dry cylinder — Retract lights on; Extend off.</summary>
    public const string SingleSolenoidCylinder = "SingleSolenoidCylinder";

    /// <summary>Double-solenoid dry cylinder — Extend lights Retract off and vice versa, mutex.</summary>
    public const string DoubleSolenoidCylinder = "DoubleSolenoidCylinder";

    /// <summary>RF generator + bias source pair — joint card with on/off + power writeback.</summary>
    public const string PlasmaPowerGroup = "PlasmaPowerGroup";

    /// <summary>Single-coil generic valve (Hardware promoted from SampleStage).</summary>
    public const string SingleSolenoidValve = "SingleSolenoidValve";

    /// <summary>Dual-coil generic valve (Hardware promoted from SampleStage).</summary>
    public const string DoubleSolenoidValve = "DoubleSolenoidValve";
}
