/*
 * Builds one module's component list for a hardware definition. Each public group method creates a
 * ComponentOptions with a fixed type string. It may run a preset that adds recommended hardware
 * and functional slots, then hands the component to the caller's callback through a
 * ComponentDslBuilder that shares the machine-level hardware definition. After the caller's
 * callback, every slot still holding an empty Guid gets an id hashed from the module id and the
 * slot's final identity, so rebuilding the same definition reproduces the same ids. Only then is
 * the component appended to the module; Template and Parameter write module-level settings and
 * return the builder for chaining.
 */
using System.Text.Json;
using System.Security.Cryptography;
using System.Text;
using BRAVANIA.Equipment.Config;

namespace BRAVANIA.Plugin.SDK.Hardware;

/// <summary>
/// 单个设备模块内的硬件组装 DSL 构造器。
/// </summary>
public sealed class ModuleDslBuilder
{
    /// <summary>
    /// Handed unchanged to every ComponentDslBuilder this builder creates, so all components of the
    /// module configure against the same machine definition.
    /// </summary>
    private readonly MachineHardwareDefinition _hardware;
    /// <summary>
    /// The module being assembled; every method mutates this object in place rather than building a
    /// copy.
    /// </summary>
    private readonly ModuleOptions _module;

    /// <summary>
    /// Internal, so instances come from code inside the SDK that already owns the module object
    /// passed here.
    /// </summary>
    internal ModuleDslBuilder(MachineHardwareDefinition hardware, ModuleOptions module)
    {
        _hardware = hardware;
        _module = module;
    }

    #region 组件与高级功能

    /// <summary>
    /// 添加普通 IO 组。
    /// </summary>
    public ModuleDslBuilder IoGroup(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "IoGroup", configure);

    /// <summary>
    /// 添加轴组。
    /// </summary>
    public ModuleDslBuilder AxisGroup(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "MotionAxisGroup", configure);

    /// <summary>
    /// 添加通信组。
    /// </summary>
    public ModuleDslBuilder CommGroup(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "CommGroup", configure);

    /// <summary>
    /// 添加真空系统组。
    /// </summary>
    public ModuleDslBuilder VacuumGroup(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "VacuumGroup", configure);

    /// <summary>
    /// 添加三色灯组，并预置推荐硬件槽位。
    /// </summary>
    public ModuleDslBuilder SignalTowerGroup(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "SignalTowerGroup", component =>
        {
            // The preset runs after the ComponentOptions is created with its Name, so
            // component.Name here is the name passed to SignalTowerGroup; the functional slot is
            // named after the group itself.
            AddFunctionalSlot(component, "signalTower", component.Name, FunctionalResourceKind.SignalTower);
            // Adds five DO outputs: red, yellow and green are required, while blue and the buzzer
            // are optional.
            AddSignalTowerSlots(component);
        }, configure);

    /// <summary>
    /// 添加操作盒组，并预置按钮的推荐硬件槽位。
    /// </summary>
    public ModuleDslBuilder OperationPanelGroup(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "OperationPanelGroup", AddOperationPanelSlots, configure);

    /// <summary>
    /// 添加真空计模拟量功能组，并预置推荐硬件槽位。
    /// </summary>
    public ModuleDslBuilder AnalogVacuumGauge(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "AnalogVacuumGauge", component =>
        {
            // Same pattern as the other analog groups: one optional functional slot named after
            // the component, with a kind that identifies the device class.
            AddFunctionalSlot(component, "vacuumGauge", component.Name, FunctionalResourceKind.VacuumGauge);
            // No setpoint key is passed, so a vacuum gauge gets only a single required AI slot and
            // no AO output.
            AddAnalogMeasureSlots(component, "vacuum", "真空度 AI");
        }, configure);

    /// <summary>
    /// 添加流量计模拟量功能组，并预置推荐硬件槽位。
    /// </summary>
    public ModuleDslBuilder AnalogFlowMeter(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "AnalogFlowMeter", component =>
        {
            AddFunctionalSlot(component, "flowMeter", component.Name, FunctionalResourceKind.FlowMeter);
            // Passing a setpoint key adds an optional AO slot after the required AI slot, giving
            // the flow meter two hardware slots.
            AddAnalogMeasureSlots(component, "flow", "流量 AI", "setpoint", "流量设定 AO");
        }, configure);

    /// <summary>
    /// 添加质量流量计/控制器模拟量功能组，并预置推荐硬件槽位。
    /// </summary>
    public ModuleDslBuilder MassFlowController(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "MassFlowController", component =>
        {
            AddFunctionalSlot(component, "mfc", component.Name, FunctionalResourceKind.MassFlowController);
            // Uses the same slot keys as AnalogFlowMeter, "flow" and "setpoint", and differs only
            // in the AI name, the component type and the functional kind.
            AddAnalogMeasureSlots(component, "flow", "流量反馈 AI", "setpoint", "流量设定 AO");
        }, configure);

    /// <summary>
    /// 添加等离子电源功能组，并预置模拟量和开关量槽位。
    /// </summary>
    public ModuleDslBuilder PlasmaPowerGroup(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "PlasmaPowerGroup", component =>
        {
            AddFunctionalSlot(component, "plasmaPower", component.Name, FunctionalResourceKind.PlasmaPower);
            AddPlasmaPowerSlots(component);
        }, configure);

    /// <summary>
    /// 添加单电控电磁阀功能组。
    /// </summary>
    public ModuleDslBuilder SingleSolenoidValve(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "SingleSolenoidValve", component =>
        {
            // Single and double solenoid valves share the functional key "valve" and kind Valve;
            // only their hardware slots and component type differ.
            AddFunctionalSlot(component, "valve", component.Name, FunctionalResourceKind.Valve);
            AddSingleSolenoidValveSlots(component);
        }, configure);

    /// <summary>
    /// 添加双电控电磁阀功能组。
    /// </summary>
    public ModuleDslBuilder DoubleSolenoidValve(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "DoubleSolenoidValve", component =>
        {
            AddFunctionalSlot(component, "valve", component.Name, FunctionalResourceKind.Valve);
            // Adds open and close DO outputs before the two optional position sensors, so the
            // double valve ends with four hardware slots.
            AddDoubleSolenoidValveSlots(component);
        }, configure);

    /// <summary>
    /// 添加单电控气缸功能组。
    /// </summary>
    public ModuleDslBuilder SingleSolenoidCylinder(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "SingleSolenoidCylinder", AddSingleSolenoidCylinderSlots, configure);

    /// <summary>
    /// 添加双电控气缸功能组。
    /// </summary>
    public ModuleDslBuilder DoubleSolenoidCylinder(string name, Action<ComponentDslBuilder> configure)
        => Component(name, "DoubleSolenoidCylinder", AddDoubleSolenoidCylinderSlots, configure);

    /// <summary>
    /// 使用显式组件类型添加组件。
    /// </summary>
    public ModuleDslBuilder Component(string name, string type, Action<ComponentDslBuilder> configure)
        => Component(name, type, null, configure);

    #endregion

    #region 模块参数

    /// <summary>
    /// 设置可选模块模板引用。
    /// </summary>
    public ModuleDslBuilder Template(string templateId)
    {
        // A null template id is stored as an empty string, so TemplateId is never null after this
        // call.
        _module.TemplateId = templateId ?? string.Empty;
        return this;
    }

    /// <summary>
    /// 设置模块级自由参数。
    /// </summary>
    public ModuleDslBuilder Parameter<T>(string key, T value)
    {
        // Blank or whitespace keys are skipped without an error, and the builder is still returned
        // so a chain continues.
        if (!string.IsNullOrWhiteSpace(key))
        {
            // The indexer overwrites an existing key: calling Parameter("speed", 5) then
            // Parameter("speed", 10) leaves a single entry holding the JSON number 10. The value
            // is serialized immediately, so later changes to the object passed in are not seen.
            _module.Parameters[key] = JsonSerializer.SerializeToElement(value);
        }

        return this;
    }

    #endregion

    #region 内部方法

    /// <summary>
    /// Shared by every public group method. configureBeforeUser carries the preset slots and is
    /// null for the plain Component overload.
    /// </summary>
    private ModuleDslBuilder Component(
        string name,
        string type,
        Action<ComponentOptions>? configureBeforeUser,
        Action<ComponentDslBuilder> configure)
    {
        // A null callback throws before any component exists, so the module is left unchanged.
        ArgumentNullException.ThrowIfNull(configure);

        var component = new ComponentOptions
        {
            Name = name,
            Type = type
        };
        // Presets go in first so the caller's callback can see, edit or add to the recommended
        // slots; run afterwards, presets would be appended after the caller's slots.
        configureBeforeUser?.Invoke(component);
        configure(new ComponentDslBuilder(_hardware, component));
        // Ids are assigned only after the caller's callback, so they are derived from the final
        // key and name, and any non-empty id the caller set is kept.
        EnsureStableSlotIds(component, _module.Id);

        // Appended only after configuration and id assignment succeed; if the callback throws, the
        // half-built component never reaches the module.
        _module.Components.Add(component);
        return this;
    }

    /// <summary>
    /// Hardware and functional slots are hashed with different category strings, so a hardware slot
    /// and a functional slot with the same key and name still get different ids. Two slots in one
    /// category with equal key, name and kind hash to the same id.
    /// </summary>
    private static void EnsureStableSlotIds(ComponentOptions component, Guid moduleId)
    {
        foreach (var slot in component.HardwareSlots)
        {
            if (slot.Id == Guid.Empty)
            {
                slot.Id = CreateDeterministicSlotId(moduleId, component.Name, "hardware", slot.Key, slot.Name, slot.Kind.ToString());
            }
        }

        foreach (var slot in component.FunctionalSlots)
        {
            if (slot.Id == Guid.Empty)
            {
                slot.Id = CreateDeterministicSlotId(moduleId, component.Name, "functional", slot.Key, slot.Name, slot.Kind.ToString());
            }
        }
    }

    private static Guid CreateDeterministicSlotId(
        Guid moduleId,
        string componentName,
        string slotCategory,
        string slotKey,
        string slotName,
        string slotKind)
    {
        // Example: for component " Tower " and slot key "red", the text is "<module id in D
        // format>|Tower|hardware|red|红灯 DO|DO". Name, key and slot name are trimmed and null
        // becomes empty, so values that differ only by surrounding whitespace produce the same id.
        var source = $"{moduleId:D}|{(componentName ?? string.Empty).Trim()}|{slotCategory}|{(slotKey ?? string.Empty).Trim()}|{(slotName ?? string.Empty).Trim()}|{slotKind}";
        // UTF-8 encoding keeps non-ASCII slot names stable across platforms, and the 16-byte MD5
        // digest matches the length the Guid byte-array constructor needs.
        var hash = MD5.HashData(Encoding.UTF8.GetBytes(source));

        // The digest bytes become the Guid unchanged, so equal inputs always yield equal ids.
        return new Guid(hash);
    }

    private static void AddSignalTowerSlots(ComponentOptions component)
    {
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "red",
            Name = "红灯 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "yellow",
            Name = "黄灯 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "green",
            Name = "绿灯 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "blue",
            Name = "蓝灯 DO",
            Kind = HardwareSlotKind.DO,
            Required = false
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "buzzer",
            Name = "蜂鸣器 DO",
            Kind = HardwareSlotKind.DO,
            Required = false
        });
    }

    /// <summary>
    /// Adds four DI inputs for start, stop, reset and emergency stop, all required. This preset
    /// adds no functional slot.
    /// </summary>
    private static void AddOperationPanelSlots(ComponentOptions component)
    {
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "startButton",
            Name = "开始按钮 DI",
            Kind = HardwareSlotKind.DI,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "stopButton",
            Name = "停止按钮 DI",
            Kind = HardwareSlotKind.DI,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "resetButton",
            Name = "复位按钮 DI",
            Kind = HardwareSlotKind.DI,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "emergencyStopButton",
            Name = "急停按钮 DI",
            Kind = HardwareSlotKind.DI,
            Required = true
        });
    }

    /// <summary>
    /// The measured value is always a required AI slot, and the AO setpoint is optional by design.
    /// </summary>
    private static void AddAnalogMeasureSlots(
        ComponentOptions component,
        string valueKey,
        string valueName,
        string? setpointKey = null,
        string? setpointName = null)
    {
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = valueKey,
            Name = valueName,
            Kind = HardwareSlotKind.AI,
            Required = true
        });

        // A setpoint slot is added only when its key is non-blank. A null name then falls back to
        // the default label.
        if (!string.IsNullOrWhiteSpace(setpointKey))
        {
            component.HardwareSlots.Add(new HardwareSlotOptions
            {
                Key = setpointKey,
                Name = setpointName ?? "设定 AO",
                Kind = HardwareSlotKind.AO,
                Required = false
            });
        }
    }

    /// <summary>
    /// Functional slots are always created with Required set to false, whatever the kind.
    /// </summary>
    private static void AddFunctionalSlot(
        ComponentOptions component,
        string key,
        string name,
        FunctionalResourceKind kind)
    {
        component.FunctionalSlots.Add(new FunctionalSlotOptions
        {
            Key = key,
            Name = name,
            Kind = kind,
            Required = false
        });
    }

    /// <summary>
    /// Sensors are added before the valve output, the reverse of the valve presets. Neither
    /// cylinder preset adds a functional slot.
    /// </summary>
    private static void AddSingleSolenoidCylinderSlots(ComponentOptions component)
    {
        AddCylinderSensorSlots(component);
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "advanceValve",
            Name = "动作阀 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
    }

    /// <summary>
    /// A double cylinder gets two required sensors plus separate advance and retract outputs, four
    /// required slots in total.
    /// </summary>
    private static void AddDoubleSolenoidCylinderSlots(ComponentOptions component)
    {
        AddCylinderSensorSlots(component);
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "advanceValve",
            Name = "伸出阀 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "retractValve",
            Name = "缩回阀 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
    }

    /// <summary>
    /// Ten slots in all. The enable DO, power setpoint AO and forward power AI are required;
    /// reflected power, DC voltage and current, ready, fault, arc detect and interlock are
    /// optional.
    /// </summary>
    private static void AddPlasmaPowerSlots(ComponentOptions component)
    {
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "enable",
            Name = "起辉使能 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "power-set",
            Name = "功率设定 AO",
            Kind = HardwareSlotKind.AO,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "fwd-power",
            Name = "正向功率 AI",
            Kind = HardwareSlotKind.AI,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "ref-power",
            Name = "反射功率 AI",
            Kind = HardwareSlotKind.AI,
            Required = false
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "dc-voltage",
            Name = "直流电压 AI",
            Kind = HardwareSlotKind.AI,
            Required = false
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "dc-current",
            Name = "直流电流 AI",
            Kind = HardwareSlotKind.AI,
            Required = false
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "ready",
            Name = "就绪 DI",
            Kind = HardwareSlotKind.DI,
            Required = false
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "fault",
            Name = "故障 DI",
            Kind = HardwareSlotKind.DI,
            Required = false
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "arc-detect",
            Name = "打弧检测 DI",
            Kind = HardwareSlotKind.DI,
            Required = false
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "interlock",
            Name = "安全联锁 DI",
            Kind = HardwareSlotKind.DI,
            Required = false
        });
    }

    /// <summary>
    /// The output comes before the sensors here, so slot order in HardwareSlots differs from the
    /// cylinder presets.
    /// </summary>
    private static void AddSingleSolenoidValveSlots(ComponentOptions component)
    {
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "openValve",
            Name = "动作阀 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
        AddValveSensorSlots(component);
    }

    private static void AddDoubleSolenoidValveSlots(ComponentOptions component)
    {
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "openValve",
            Name = "开阀 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "closeValve",
            Name = "关阀 DO",
            Kind = HardwareSlotKind.DO,
            Required = true
        });
        AddValveSensorSlots(component);
    }

    /// <summary>
    /// Valve position sensors are optional, unlike the cylinder sensors, which are required.
    /// </summary>
    private static void AddValveSensorSlots(ComponentOptions component)
    {
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "openSensor",
            Name = "开到位 DI",
            Kind = HardwareSlotKind.DI,
            Required = false
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "closeSensor",
            Name = "关到位 DI",
            Kind = HardwareSlotKind.DI,
            Required = false
        });
    }

    /// <summary>
    /// Shared by both cylinder presets, so origin and actuated sensors are required in each.
    /// </summary>
    private static void AddCylinderSensorSlots(ComponentOptions component)
    {
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "originSensor",
            Name = "原点 DI",
            Kind = HardwareSlotKind.DI,
            Required = true
        });
        component.HardwareSlots.Add(new HardwareSlotOptions
        {
            Key = "actuatedSensor",
            Name = "动点 DI",
            Kind = HardwareSlotKind.DI,
            Required = true
        });
    }

    #endregion
}
