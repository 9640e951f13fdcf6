/*
 * Binds points from a machine hardware definition (digital and analog inputs and outputs, axes and
 * TCP endpoints) to the hardware slots of one component, with each call returning the builder so
 * calls can be chained. Each point method gets a channel, index or address and a display name from
 * the definition, then writes a slot through AddSlot. For Di, Do, Ai and Ao without an explicit
 * slot key, it first tries a slot picked by keywords for the component type, then the first
 * unbound slot of that kind, and only then adds a generated slot. All changes go into the
 * component's HardwareSlots list in place, so call order decides which slots are already bound
 * when later calls look for free ones. Conflicting kinds or channels throw
 * InvalidOperationException.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using BRAVANIA.Equipment.Config;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// Can only be created inside this assembly, and wraps exactly one component; it keeps no slot
/// state of its own, since every binding lives in the component's HardwareSlots list.
/// </summary>
public sealed class ComponentDslBuilder
{
    /// <summary>
    /// Read-only source of channels, indices, addresses and display names for hardware keys.
    /// </summary>
    private readonly MachineHardwareDefinition _hardware;
    /// <summary>
    /// Target component; its HardwareSlots list is mutated by every binding call.
    /// </summary>
    private readonly ComponentOptions _component;

    internal ComponentDslBuilder(MachineHardwareDefinition hardware, ComponentOptions component)
    {
        _hardware = hardware;
        _component = component;
    }

    /// <summary>
    /// Tries keyword or by-order binding first; only when both return false is a slot added, under
    /// a generated key such as DigitalInput_X0 for hardware key X0.
    /// </summary>
    public ComponentDslBuilder Di(string hardwareKey)
    {
        int channel = _hardware.DiChannel(hardwareKey);
        string displayName = ResolveDiName(hardwareKey);
        if (!TryBindPredefinedSlot(HardwareSlotKind.DigitalInput, hardwareKey, displayName, channel))
        {
            AddSlot(HardwareSlotKind.DigitalInput, hardwareKey, displayName, channel.ToString(CultureInfo.InvariantCulture));
        }

        return this;
    }

    /// <summary>
    /// An explicit slot key skips keyword matching and the by-order fallback; a blank slotKey falls
    /// back to a generated key, and a key matching an existing slot (ignoring case) binds or checks
    /// that slot.
    /// </summary>
    public ComponentDslBuilder Di(string hardwareKey, string slotKey, string? slotName = null)
    {
        int channel = _hardware.DiChannel(hardwareKey);
        AddSlot(HardwareSlotKind.DigitalInput, hardwareKey, ResolveDiName(hardwareKey), channel.ToString(CultureInfo.InvariantCulture), slotKey, slotName);
        return this;
    }

    public ComponentDslBuilder Do(string hardwareKey)
    {
        int channel = _hardware.DoChannel(hardwareKey);
        string displayName = ResolveDoName(hardwareKey);
        if (!TryBindPredefinedSlot(HardwareSlotKind.DigitalOutput, hardwareKey, displayName, channel))
        {
            AddSlot(HardwareSlotKind.DigitalOutput, hardwareKey, displayName, channel.ToString(CultureInfo.InvariantCulture));
        }

        return this;
    }

    public ComponentDslBuilder Do(string hardwareKey, string slotKey, string? slotName = null)
    {
        int channel = _hardware.DoChannel(hardwareKey);
        AddSlot(HardwareSlotKind.DigitalOutput, hardwareKey, ResolveDoName(hardwareKey), channel.ToString(CultureInfo.InvariantCulture), slotKey, slotName);
        return this;
    }

    public ComponentDslBuilder Ai(string hardwareKey)
    {
        int channel = _hardware.AiChannel(hardwareKey);
        string displayName = ResolveAiName(hardwareKey);
        if (!TryBindPredefinedSlot(HardwareSlotKind.AnalogInput, hardwareKey, displayName, channel))
        {
            AddSlot(HardwareSlotKind.AnalogInput, hardwareKey, displayName, channel.ToString(CultureInfo.InvariantCulture));
        }

        return this;
    }

    public ComponentDslBuilder Ai(string hardwareKey, string slotKey, string? slotName = null)
    {
        int channel = _hardware.AiChannel(hardwareKey);
        AddSlot(HardwareSlotKind.AnalogInput, hardwareKey, ResolveAiName(hardwareKey), channel.ToString(CultureInfo.InvariantCulture), slotKey, slotName);
        return this;
    }

    public ComponentDslBuilder Ao(string hardwareKey)
    {
        int channel = _hardware.AoChannel(hardwareKey);
        string displayName = ResolveAoName(hardwareKey);
        if (!TryBindPredefinedSlot(HardwareSlotKind.AnalogOutput, hardwareKey, displayName, channel))
        {
            AddSlot(HardwareSlotKind.AnalogOutput, hardwareKey, displayName, channel.ToString(CultureInfo.InvariantCulture));
        }

        return this;
    }

    public ComponentDslBuilder Ao(string hardwareKey, string slotKey, string? slotName = null)
    {
        int channel = _hardware.AoChannel(hardwareKey);
        AddSlot(HardwareSlotKind.AnalogOutput, hardwareKey, ResolveAoName(hardwareKey), channel.ToString(CultureInfo.InvariantCulture), slotKey, slotName);
        return this;
    }

    /// <summary>
    /// Axes have no keyword or by-order matching, so this always goes through AddSlot with a
    /// generated key, binding the axis index as text.
    /// </summary>
    public ComponentDslBuilder Axis(string hardwareKey)
    {
        int index = _hardware.AxisIndex(hardwareKey);
        AddSlot(HardwareSlotKind.Axis, hardwareKey, ResolveAxisName(hardwareKey), index.ToString(CultureInfo.InvariantCulture));
        return this;
    }

    public ComponentDslBuilder Axis(string hardwareKey, string slotKey, string? slotName = null)
    {
        int index = _hardware.AxisIndex(hardwareKey);
        AddSlot(HardwareSlotKind.Axis, hardwareKey, ResolveAxisName(hardwareKey), index.ToString(CultureInfo.InvariantCulture), slotKey, slotName);
        return this;
    }

    /// <summary>
    /// The bound value is the TCP address string from the definition rather than a number, and
    /// there is no overload taking an explicit slot key.
    /// </summary>
    public ComponentDslBuilder Tcp(string hardwareKey)
    {
        AddSlot(HardwareSlotKind.Tcp, hardwareKey, ResolveTcpName(hardwareKey), _hardware.TcpAddress(hardwareKey));
        return this;
    }

    /// <summary>
    /// Binds a value to the slot with the given key, or adds that slot if it is absent. Rebinding
    /// the same value is a no-op and a different value throws.
    /// </summary>
    private void AddSlot(HardwareSlotKind kind, string hardwareKey, string displayName, string boundValue, string? slotKey = null, string? slotName = null)
    {
        // Generated keys are deterministic, so calling Di("X0") twice resolves to the same slot;
        // the second call then passes the equal-value check and adds nothing.
        string key = string.IsNullOrWhiteSpace(slotKey) ? CreateUniqueSlotKey(kind, hardwareKey) : slotKey.Trim();
        // Key lookup ignores case, so "Red" and "red" name the same slot.
        HardwareSlotOptions? existingSlot = _component.HardwareSlots
            .FirstOrDefault(slot => string.Equals(slot.Key, key, StringComparison.OrdinalIgnoreCase));
        if (existingSlot is not null)
        {
            // A slot keeps its declared kind; binding an analog input to a digital-output slot,
            // for example, throws instead of overwriting.
            if (existingSlot.Kind != kind)
            {
                throw new InvalidOperationException($"组件 '{_component.Name}' 槽位 '{key}' 类型为 {existingSlot.Kind}，不能用 {kind} 硬件 '{hardwareKey}' 绑定。");
            }

            // A blank BoundValue marks a declared but unbound slot, which takes the value here. A
            // different non-blank value throws; the comparison is ordinal, so "3" and "03" count
            // as different channels.
            if (string.IsNullOrWhiteSpace(existingSlot.BoundValue))
            {
                existingSlot.BoundValue = boundValue;
            }
            else if (!string.Equals(existingSlot.BoundValue, boundValue, StringComparison.Ordinal))
            {
                throw new InvalidOperationException(
                    $"组件 '{_component.Name}' 槽位 '{key}' 已绑定通道 '{existingSlot.BoundValue}'，拒绝用硬件 '{hardwareKey}'（通道 '{boundValue}'）重复绑定。");
            }

            return;
        }

        // Slots added here are always Required. The name is the trimmed slotName if given, else
        // the display name, else the hardware key.
        _component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = key,
            Name = string.IsNullOrWhiteSpace(slotName) ? string.IsNullOrWhiteSpace(displayName) ? hardwareKey : displayName : slotName.Trim(),
            Kind = kind,
            Required = true,
            BoundValue = boundValue
        });
    }

    /// <summary>
    /// Returns true when the point was bound to an existing slot. The channel is passed as an int
    /// and turned into invariant-culture text on either path.
    /// </summary>
    private bool TryBindPredefinedSlot(HardwareSlotKind kind, string hardwareKey, string displayName, int channel)
    {
        string? slotKey = ResolvePredefinedSlotKey(kind, hardwareKey, displayName);
        if (slotKey is null)
        {
            // With no keyword match, binding by position is tried, and it applies only to the
            // component types listed in CanFallbackBindByOrder.
            return TryBindFirstUnboundSlot(kind, channel);
        }

        // The keyword-chosen slot must already exist on the component. If it is absent, this
        // returns false and the caller adds a generated slot rather than trying the by-order
        // fallback. An existing slot is bound through AddSlot, so a second point with another
        // channel raises the same conflict as an explicit slot key.
        HardwareSlotOptions? slot = _component.HardwareSlots.FirstOrDefault(item => string.Equals(item.Key, slotKey, StringComparison.OrdinalIgnoreCase));
        if (slot is null)
        {
            return false;
        }

        // Passing the stored slot.Key keeps the key's original casing while AddSlot re-finds the
        // same slot and runs its kind and value checks.
        AddSlot(kind, hardwareKey, displayName, channel.ToString(CultureInfo.InvariantCulture), slot.Key);
        return true;
    }

    /// <summary>
    /// Binds the first declared slot, in list order, of the requested kind that has no value yet.
    /// For a SingleSolenoidValve, a Do point named "Y5 coil" matches no keyword and lands in the
    /// first unbound DigitalOutput slot.
    /// </summary>
    private bool TryBindFirstUnboundSlot(HardwareSlotKind kind, int channel)
    {
        // Types outside the list, SignalTowerGroup among them, never bind by position, so their
        // unmatched points get generated slots.
        if (!CanFallbackBindByOrder(_component.Type))
        {
            return false;
        }

        // Keys listed in EquipmentDslBuilder.SafetyCriticalSlotKeys are skipped, so such slots are
        // filled only by keyword or by an explicit slot key, never by position.
        HardwareSlotOptions? slot = _component.HardwareSlots.FirstOrDefault(item =>
            item.Kind == kind
            && string.IsNullOrWhiteSpace(item.BoundValue)
            && !EquipmentDslBuilder.SafetyCriticalSlotKeys.Contains(item.Key));
        if (slot is null)
        {
            return false;
        }

        // Sets the value directly instead of going through AddSlot, so the slot's name and
        // Required flag stay as declared.
        slot.BoundValue = channel.ToString(CultureInfo.InvariantCulture);
        return true;
    }

    /// <summary>
    /// Component type names are compared ignoring case.
    /// </summary>
    private static bool CanFallbackBindByOrder(string componentType)
    {
        return string.Equals(componentType, "AnalogVacuumGauge", StringComparison.OrdinalIgnoreCase)
            || string.Equals(componentType, "AnalogFlowMeter", StringComparison.OrdinalIgnoreCase)
            || string.Equals(componentType, "OperationPanelGroup", StringComparison.OrdinalIgnoreCase)
            || string.Equals(componentType, "PlasmaPowerGroup", StringComparison.OrdinalIgnoreCase)
            || string.Equals(componentType, "SingleSolenoidValve", StringComparison.OrdinalIgnoreCase)
            || string.Equals(componentType, "DoubleSolenoidValve", StringComparison.OrdinalIgnoreCase)
            || string.Equals(componentType, "SingleSolenoidCylinder", StringComparison.OrdinalIgnoreCase)
            || string.Equals(componentType, "DoubleSolenoidCylinder", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Picks a slot key from the component type, ignoring case, and the point kind; unlisted types
    /// and unmatched kinds give null. The gauge and flow meter map purely by kind, with no keyword
    /// test.
    /// </summary>
    private string? ResolvePredefinedSlotKey(HardwareSlotKind kind, string hardwareKey, string displayName)
    {
        return _component.Type switch
        {
            var type when string.Equals(type, "SignalTowerGroup", StringComparison.OrdinalIgnoreCase) => ResolveSignalTowerSlotKey(kind, hardwareKey, displayName),
            var type when string.Equals(type, "OperationPanelGroup", StringComparison.OrdinalIgnoreCase) => ResolveOperationPanelSlotKey(kind, hardwareKey, displayName),
            var type when string.Equals(type, "AnalogVacuumGauge", StringComparison.OrdinalIgnoreCase) => kind == HardwareSlotKind.AnalogInput ? "vacuum" : null,
            var type when string.Equals(type, "AnalogFlowMeter", StringComparison.OrdinalIgnoreCase) => kind switch
            {
                HardwareSlotKind.AnalogOutput => "setpoint",
                HardwareSlotKind.AnalogInput => "flow",
                _ => null
            },
            var type when string.Equals(type, "PlasmaPowerGroup", StringComparison.OrdinalIgnoreCase) => ResolvePlasmaPowerSlotKey(kind, hardwareKey, displayName),
            var type when string.Equals(type, "SingleSolenoidValve", StringComparison.OrdinalIgnoreCase)
                || string.Equals(type, "DoubleSolenoidValve", StringComparison.OrdinalIgnoreCase) => ResolveValveSlotKey(kind, hardwareKey, displayName),
            var type when string.Equals(type, "SingleSolenoidCylinder", StringComparison.OrdinalIgnoreCase)
                || string.Equals(type, "DoubleSolenoidCylinder", StringComparison.OrdinalIgnoreCase) => ResolveCylinderSlotKey(kind, hardwareKey, displayName),
            _ => null
        };
    }

    /// <summary>
    /// Matches only digital outputs against the lowercased key and display name, joined by a space.
    /// Matching is by substring and the first hit wins in the order red, yellow, green, blue,
    /// buzzer: "Y10 Red lamp" gives "red".
    /// </summary>
    private static string? ResolveSignalTowerSlotKey(HardwareSlotKind kind, string hardwareKey, string displayName)
    {
        if (kind != HardwareSlotKind.DigitalOutput)
        {
            return null;
        }

        string text = (hardwareKey + " " + displayName).ToLowerInvariant();
        if (text.Contains("red", StringComparison.Ordinal) || text.Contains('红')) return "red";
        if (text.Contains("yellow", StringComparison.Ordinal) || text.Contains('黄')) return "yellow";
        if (text.Contains("green", StringComparison.Ordinal) || text.Contains('绿')) return "green";
        if (text.Contains("blue", StringComparison.Ordinal) || text.Contains('蓝')) return "blue";
        if (text.Contains("buzzer", StringComparison.Ordinal) || text.Contains("蜂鸣", StringComparison.Ordinal)) return "buzzer";
        return null;
    }

    /// <summary>
    /// Order decides overlaps: "estop" and "emergency stop" both contain "stop", but the emergency
    /// test runs first and gives emergencyStopButton rather than stopButton.
    /// </summary>
    private static string? ResolveOperationPanelSlotKey(HardwareSlotKind kind, string hardwareKey, string displayName)
    {
        if (kind != HardwareSlotKind.DigitalInput)
        {
            return null;
        }

        string text = (hardwareKey + " " + displayName).ToLowerInvariant();
        if (ContainsAny(text, "emergency", "estop", "e-stop", "急停", "紧急停止")) return "emergencyStopButton";
        if (ContainsAny(text, "start", "run", "开始", "启动", "运行")) return "startButton";
        if (ContainsAny(text, "stop", "停止", "停机")) return "stopButton";
        if (ContainsAny(text, "reset", "复位", "重置")) return "resetButton";
        return null;
    }

    /// <summary>
    /// Switch arms are tested top to bottom, so forward power wins over reflected: "AI3 Reflected"
    /// misses "forward" and "fwd", then hits "ref" and gives ref-power. Points of other kinds or
    /// without a keyword give null.
    /// </summary>
    private static string? ResolvePlasmaPowerSlotKey(HardwareSlotKind kind, string hardwareKey, string displayName)
    {
        string text = (hardwareKey + " " + displayName).ToLowerInvariant();
        return kind switch
        {
            HardwareSlotKind.DigitalOutput when ContainsAny(text, "enable", "switch", "起辉", "使能", "开关") => "enable",
            HardwareSlotKind.AnalogOutput when ContainsAny(text, "power", "set", "setpoint", "功率", "设定") => "power-set",
            HardwareSlotKind.AnalogInput when ContainsAny(text, "forward", "fwd", "正向") => "fwd-power",
            HardwareSlotKind.AnalogInput when ContainsAny(text, "reverse", "ref", "reflected", "反射", "反向") => "ref-power",
            HardwareSlotKind.AnalogInput when ContainsAny(text, "voltage", "volt", "电压") => "dc-voltage",
            HardwareSlotKind.AnalogInput when ContainsAny(text, "current", "amp", "电流") => "dc-current",
            HardwareSlotKind.DigitalInput when ContainsAny(text, "ready", "就绪") => "ready",
            HardwareSlotKind.DigitalInput when ContainsAny(text, "fault", "alarm", "故障", "报警") => "fault",
            HardwareSlotKind.DigitalInput when ContainsAny(text, "arc", "打弧") => "arc-detect",
            HardwareSlotKind.DigitalInput when ContainsAny(text, "interlock", "联锁") => "interlock",
            _ => null
        };
    }

    /// <summary>
    /// Close is tested before open for both kinds, so a name containing both words, such as
    /// "open/close sensor", maps to closeSensor.
    /// </summary>
    private static string? ResolveValveSlotKey(HardwareSlotKind kind, string hardwareKey, string displayName)
    {
        string text = (hardwareKey + " " + displayName).ToLowerInvariant();
        return kind switch
        {
            HardwareSlotKind.DigitalInput when ContainsAny(text, "close", "closed", "关到位", "关闭") => "closeSensor",
            HardwareSlotKind.DigitalInput when ContainsAny(text, "open", "opened", "开到位", "打开") => "openSensor",
            HardwareSlotKind.DigitalOutput when ContainsAny(text, "close", "retract", "关阀", "关闭", "缩回") => "closeValve",
            HardwareSlotKind.DigitalOutput when ContainsAny(text, "open", "advance", "actuate", "开阀", "打开", "动作") => "openValve",
            _ => null
        };
    }

    /// <summary>
    /// Origin is tested before actuated for inputs, and retract before advance for outputs. "back"
    /// and "forward" appear in both input and output lists, so the point kind decides the slot.
    /// </summary>
    private static string? ResolveCylinderSlotKey(HardwareSlotKind kind, string hardwareKey, string displayName)
    {
        string text = (hardwareKey + " " + displayName).ToLowerInvariant();
        return kind switch
        {
            HardwareSlotKind.DigitalInput when ContainsAny(text, "origin", "home", "retract", "back", "原点", "缩回", "后退") => "originSensor",
            HardwareSlotKind.DigitalInput when ContainsAny(text, "actuated", "extend", "forward", "work", "动点", "伸出", "到位") => "actuatedSensor",
            HardwareSlotKind.DigitalOutput when ContainsAny(text, "retract", "back", "return", "缩回", "退回", "复位") => "retractValve",
            HardwareSlotKind.DigitalOutput when ContainsAny(text, "advance", "extend", "actuate", "forward", "动作", "伸出", "前进") => "advanceValve",
            _ => null
        };
    }

    /// <summary>
    /// Ordinal substring test; callers pass already-lowercased text, so the lowercase Latin tokens
    /// match any casing of the input, while the CJK tokens are unaffected by case.
    /// </summary>
    private static bool ContainsAny(string text, params string[] tokens)
    {
        return tokens.Any(token => text.Contains(token, StringComparison.Ordinal));
    }

    /// <summary>
    /// Uses the first entry whose key matches ignoring case; a missing entry or a null Name falls
    /// back to the key itself.
    /// </summary>
    private string ResolveDiName(string key)
    {
        return _hardware.Di.FirstOrDefault(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase))?.Name ?? key;
    }

    private string ResolveDoName(string key)
    {
        return _hardware.Do.FirstOrDefault(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase))?.Name ?? key;
    }

    private string ResolveAiName(string key)
    {
        return _hardware.Ai.FirstOrDefault(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase))?.Name ?? key;
    }

    private string ResolveAoName(string key)
    {
        return _hardware.Ao.FirstOrDefault(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase))?.Name ?? key;
    }

    private string ResolveAxisName(string key)
    {
        return _hardware.Axes.FirstOrDefault(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase))?.Name ?? key;
    }

    private string ResolveTcpName(string key)
    {
        return _hardware.Tcps.FirstOrDefault(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase))?.Name ?? key;
    }

    /// <summary>
    /// Replaces every character other than letters, digits, '_' and '-' with '_', trims underscores
    /// at both ends and prefixes the kind: "X0.1" gives "DigitalInput_X0_1". Keys differing only in
    /// replaced characters, such as "A.B" and "A_B", give the same slot key.
    /// </summary>
    private static string CreateUniqueSlotKey(HardwareSlotKind kind, string hardwareKey)
    {
        string sanitized = new((hardwareKey ?? string.Empty).Select(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '-' ? ch : '_').ToArray());
        sanitized = sanitized.Trim('_');
        if (sanitized.Length == 0)
        {
            // A key made only of replaced characters, or null, would trim to nothing, so "Slot"
            // keeps the generated key non-empty.
            sanitized = "Slot";
        }

        return $"{kind}_{sanitized}";
    }
}
