/*
 * Holds two slot-map contracts. A service loads and saves a whole SlotMapCatalog and exposes its
 * config path. A registry takes SlotMapDefinition entries one by one, in ranges, from JSON or as a
 * full replacement, and looks them up by string key.
 */
using System.Collections.Generic;

namespace BRAVANIA.Plugin.SDK;

public interface ISlotMapCatalogService
{
    string CatalogConfigPath { get; }

    SlotMapCatalog Load();

    void Save(SlotMapCatalog catalog);
}

public interface ISlotMapRegistry
{
    void Register(SlotMapDefinition map);
    void RegisterRange(IEnumerable<SlotMapDefinition> maps);
    /// <summary>
    /// 从槽位目录 JSON 载入。
    /// 无效的载入会被忽略。
    /// </summary>
    int RegisterFromJson(string catalogJson);
    void ReplaceAll(IEnumerable<SlotMapDefinition> maps);
    bool TryGet(string key, out SlotMapDefinition map);
    IReadOnlyCollection<SlotMapDefinition> All { get; }
}
