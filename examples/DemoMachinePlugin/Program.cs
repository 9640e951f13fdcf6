// 宿主的职责（宿主程序不在本仓库）：加载插件模块、驱动生命周期，再通过平台接口使用机型。
using System.Text.Json;
using Autofac;
using BRAVANIA.Core.Config;
using BRAVANIA.Equipment.Config;
using BRAVANIA.Flow.Abstractions;
using BRAVANIA.Plugin.SDK.Hardware;
using DemoMachinePlugin;

var plugin = new DemoPlugin();
var builder = new ContainerBuilder();
// RegisterModule needs the plugin to be an Autofac module; Build then applies its registrations.
builder.RegisterModule(plugin);
using var container = builder.Build();
// The container is passed as the plugin's lifetime scope, and InitializeAsync runs before
// StartAsync as the lifecycle requires; OnApplicationReadyAsync is not called here.
await plugin.InitializeAsync(container, CancellationToken.None);
await plugin.StartAsync(CancellationToken.None);

var template = container.Resolve<IFlowProjectTemplateProvider>();
var hardware = container.Resolve<IMachineHardwareConfigProvider>();
Console.WriteLine($"机型 {template.MachineTypeId}（{template.MachineTypeName}），两个接口解析到同一实例：{ReferenceEquals(template, hardware)}");

Console.WriteLine("默认配置：");
foreach (var (key, value) in template.GetDefaultConfig().OrderBy(row => row.Key, StringComparer.Ordinal))
    Console.WriteLine($"  {key} = {value}");

// Assumes a non-null result with at least one card; otherwise this line throws.
var card = hardware.CreateDefaultMotionOptions()!.Cards[0];
Console.WriteLine($"运动卡 {card.CardName}（{card.CardType}）：轴 {card.AxisCount}，DI {card.DiCount}，DO {card.DoCount}，AI {card.AdCount}，AO {card.DaCount}");

var equipmentJson = template.GetDefaultEquipmentJson()!;
Console.WriteLine("设备组态 JSON：");
Console.WriteLine(equipmentJson);

// Web defaults match JSON property names case-insensitively and use camelCase, so the equipment
// JSON binds to EquipmentOptions.
var equipment = JsonSerializer.Deserialize<EquipmentOptions>(equipmentJson, new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
var rule = MonitorRuleTemplatePlaceholders.Resolve(
    """{"rule":"estop","input":"$slot://stage-1/loader/operation-panel/di:emergencyStopButton"}""",
    equipment,
    out var unresolved);
Console.WriteLine($"监控规则：{rule}（未解析 {unresolved.Count} 个）");

// Stops the plugin before the container is disposed at the end of the top-level scope.
await plugin.StopAsync(CancellationToken.None);
