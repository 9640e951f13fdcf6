/*
 * Checks the behaviour of SDK catalogs and model objects. This covers slot-map positions and text
 * for axis references, matching plugins to platform features, looking up settings sections and
 * filtering them by mode, resolving view category names, production lot progress, and the rollup
 * of the recipe dispatch checklist. Each test builds values directly and asserts their computed
 * results; no shared state passes between tests.
 */
using BRAVANIA.Core.Resources;
using BRAVANIA.Equipment.Operation;
using BRAVANIA.Plugin.SDK;
using BRAVANIA.Plugin.SDK.IndustryPack;
using BRAVANIA.Plugin.SDK.Settings;

namespace BRAVANIA.Tests.Sdk;

public class CatalogAndModelTests
{
    [Fact]
    public void SlotMap_ComputesPositionsWithOffsets_BoundsIndices_AndKeepsAxisRefAsCanonicalText()
    {
        // The expected positions fit origin + (index − IndexBase) × Pitch × Direction, plus the
        // offset at that zero-based position when one exists. For index 2: 10 − 2 + 0.2 = 8.2. For
        // index 4: 10 − 6 = 4, with no offset at position 3.
        var map = new SlotMapDefinition { Origin = 10, Pitch = 2, Direction = -1, IndexBase = 1, Count = 5, Offsets = [0.1, 0.2] };
        Assert.Equal(8.2, map.PositionOf(2), 6);
        Assert.Equal(4, map.PositionOf(4), 6);
        // With Count 5 counted from base 1, valid indices run from 1 to 5, so 0 and 6 are
        // rejected.
        Assert.Equal([false, true, true, false], new[] { 0, 1, 5, 6 }.Select(map.IsValidIndex));
        // A Count of 0 accepts any index, even a negative one.
        Assert.True(new SlotMapDefinition { Count = 0 }.IsValidIndex(-100));

        var axis = new ResourceRef(ResourceKind.Axis, Guid.Parse("6f9619ff-8b86-d011-b42d-00c04fc964ff"));
        map.AxisRef = axis;
        // The canonical text is the kind name, a colon, and the GUID in lowercase hyphenated form.
        Assert.Equal("Axis:6f9619ff-8b86-d011-b42d-00c04fc964ff", map.AxisRefText);
        Assert.Equal(axis, map.AxisRef);

        // An empty GUID turns the text into an empty string rather than a reference.
        map.AxisRef = new ResourceRef(ResourceKind.Axis, Guid.Empty);
        Assert.Equal(string.Empty, map.AxisRefText);
        // Each text here differs from the canonical form in one way: it is empty, has a lowercase
        // kind, a numeric kind, braces, an uppercase GUID, or no colon. Every one of them yields a
        // null reference.
        foreach (var text in new[] { "", "axis:6f9619ff-8b86-d011-b42d-00c04fc964ff", "4:6f9619ff-8b86-d011-b42d-00c04fc964ff", "Axis:{6f9619ff-8b86-d011-b42d-00c04fc964ff}", "Axis:6F9619FF-8B86-D011-B42D-00C04FC964FF", "Axis" })
        {
            map.AxisRefText = text;
            Assert.Null(map.AxisRef);
        }
    }

    [Fact]
    public void PlatformFeatures_MatchPluginsByPrefixOrExactIdIgnoringCase()
    {
        // ToDictionary throws on duplicate keys, so building it also checks that feature IDs are
        // unique.
        var features = PlatformFeatureCatalog.Features.ToDictionary(f => f.FeatureId);
        // The prefix is matched ignoring case, yet the bare "Plugin.Motion" is expected not to
        // match the motion feature.
        Assert.True(features[PlatformFeatureIds.Motion].MatchesPlugin("plugin.motion.axis"));
        Assert.False(features[PlatformFeatureIds.Motion].MatchesPlugin("Plugin.Motion"));
        Assert.True(features[PlatformFeatureIds.Vision].MatchesPlugin("Plugin.Vision.CameraX"));
        // Trajectory matches its exact ID ignoring case, while a longer name such as "Trajectory2"
        // fails.
        Assert.True(features[PlatformFeatureIds.Trajectory].MatchesPlugin("PLUGIN.PLATFORM.TRAJECTORY"));
        Assert.False(features[PlatformFeatureIds.Trajectory].MatchesPlugin("Plugin.Platform.Trajectory2"));
    }

    [Fact]
    public void Settings_FindSectionsExactly_FilterByOperationMode_AndCleanOptionValues()
    {
        // Find matches exactly: a section ID in a different case, or plain whitespace, returns
        // null.
        Assert.Equal(40, SettingsSectionCatalog.Find(SettingsSectionIds.Safety)!.Order);
        Assert.Null(SettingsSectionCatalog.Find("safety"));
        Assert.Null(SettingsSectionCatalog.Find(" "));

        // The results are asymmetric: Engineer then Operator passes, Operator then Engineer fails,
        // and equal modes pass.
        Assert.True(SettingsOperationModeFilter.IsVisible(OperationMode.Engineer, OperationMode.Operator));
        Assert.True(SettingsOperationModeFilter.IsVisible(OperationMode.Engineer, OperationMode.Engineer));
        Assert.False(SettingsOperationModeFilter.IsVisible(OperationMode.Operator, OperationMode.Engineer));

        // Values drops blank entries and exact duplicates and keeps the order of first appearance.
        // "fast" survives because its case differs.
        Assert.Equal(["Fast", "Slow", "fast"], new SettingsOptionsAttribute("Fast", " ", "Slow", "Fast", "fast", "").Values);
    }

    [Fact]
    public void ViewCategories_ResolveKnownKeysToDefaultNames_AndEchoOthers()
    {
        Assert.Equal(ViewCategories.Defaults.Motion, ViewCategories.ResolveDisplayName(ViewCategories.Motion));
        Assert.Equal(ViewCategories.Defaults.General, ViewCategories.ResolveDisplayName("ViewCategory.General"));
        Assert.Equal(ViewCategories.ProcessManual, ViewCategories.ResolveDisplayName(ViewCategories.ProcessManual));
        // Known keys resolve to their default names, unknown keys such as ProcessManual are
        // returned unchanged, and whitespace yields an empty string.
        Assert.Equal(string.Empty, ViewCategories.ResolveDisplayName("  "));
    }

    [Fact]
    public void ProductionLotProgress_AndRecipeChecklistRollup()
    {
        // 10 of 40 gives 25% with 30 remaining. An overfilled lot (50 of 40) caps at 100% with 0
        // remaining, not −10. With no planned quantity the result is 0% and 0.
        Assert.Equal((25d, 30), Progress(new ProductionLot { LotId = "L1", PlannedQuantity = 40, CompletedQuantity = 10 }));
        Assert.Equal((100d, 0), Progress(new ProductionLot { LotId = "L2", PlannedQuantity = 40, CompletedQuantity = 50 }));
        Assert.Equal((0d, 0), Progress(new ProductionLot { LotId = "L3", CompletedQuantity = 5 }));

        var checklist = new RecipeDispatchChecklist();
        // The checklist has one step per RecipeDispatchStepKind value, in enum order.
        Assert.Equal(Enum.GetValues<RecipeDispatchStepKind>(), checklist.Steps.Select(s => s.Kind));
        Assert.False(checklist.AllPassed);
        foreach (var step in checklist.Steps)
            step.State = RecipeDispatchStepState.Passed;
        Assert.True(checklist.AllPassed);
        // Get returns the live step, so setting its State changes the checklist's rollups.
        checklist.Get(RecipeDispatchStepKind.VersionConsistency).State = RecipeDispatchStepState.Failed;
        Assert.True(checklist.HasFailed);
        Assert.False(checklist.AllPassed);
        // Each checklist owns its own step objects rather than sharing them.
        Assert.NotSame(checklist.Steps[0], new RecipeDispatchChecklist().Steps[0]);

        static (double, int) Progress(ProductionLot lot) => (lot.ProgressPercent, lot.RemainingQuantity);
    }
}
