/*
 * Lists pet cards for AvailablePet data and forwards each card's dispatcher events to the group's
 * dispatcher, so card events reach the group's listeners. Two methods refresh one card in place:
 * by pet entity with the card's existing data, or with new data.
 */
using Brineria.Game;
using Brineria.Game.UI.uGUI;
using UIComponents = Brineria.Game.UI.uGUI.UIComponents;
using Brineria.MVCS;
using Brineria.UI.uGUI;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
    public class PetCardsDataGroup : UIComponents.DataGroup<PetCardItemView, AvailablePet>
    {
        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            // Subscribes each view's dispatcher to the group's when the view is registered.
            RegisterItemViewHandler += item => { item.Dispatcher.Subscribe().To(Dispatcher); };
        }

        /// <summary>
        /// Refreshes only the first active card whose pet matches. Passing the card's own Data back
        /// makes SetData resolve the state again from the same data object.
        /// </summary>
        public void SwitchToPetAvailable(PetEntity petEntity)
        {
            foreach (var itemView in itemViews)
            {
                if (itemView.isActiveAndEnabled && itemView.Data.pet == petEntity)
                {
                    itemView.SetData(itemView.Data);
                    break;
                }
            }
        }

        public void UpdatePet(AvailablePet pet)
        {
            var view = GetViewBy(pet);
            if (view != null)
            {
                view.SetData(pet);
            }
        }
    }
}
