/*
 * Event that carries a recipe dispatch checklist, which may be null.
 */
using BRAVANIA.Core.Events;

namespace BRAVANIA.Plugin.SDK;

public sealed class RecipeDispatchChecklistChangedEvent : BRAVANIAEventBase
{
    public RecipeDispatchChecklistChangedEvent(RecipeDispatchChecklist? checklist)
    {
        Checklist = checklist;
    }

    public RecipeDispatchChecklist? Checklist { get; }
}
