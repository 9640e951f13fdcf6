/*
 * Contract for a named source that returns a list of equipment module templates.
 */
using System.Collections.Generic;

namespace BRAVANIA.Plugin.SDK;

public interface IEquipmentModuleTemplateProvider
{
    string ProviderName { get; }
    IReadOnlyList<EquipmentModuleTemplate> GetTemplates();
}
