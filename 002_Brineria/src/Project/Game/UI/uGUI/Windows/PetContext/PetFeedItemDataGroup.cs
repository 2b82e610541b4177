/*
 * A data group that shows JobEntity items through PetFeedItemView, with no members of its own.
 */
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI.UIComponents;

namespace Project.Game.UI.uGUI.Windows.PetContext
{
    public class PetFeedItemDataGroup : ConstDataGroup<PetFeedItemView, JobEntity>
    {

    }
}
