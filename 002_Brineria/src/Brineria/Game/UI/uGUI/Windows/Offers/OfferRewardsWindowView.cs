/*
 * Draws the offer rewards popup: title, a fixed description, a tap-to-continue label and a list of
 * reward items. Rewards are copied into a pooled array, sorted so that pet rewards come before all
 * others, and handed to the rewards data group. A click anywhere on the view sends the close
 * notification. OfferRewardsWindowData converts implicitly from an offer entity, which is how the
 * mediator passes its offer to Render.
 */
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;

namespace Brineria.Game.UI.uGUI.Windows.Offers
{
    public class OfferRewardsWindowView : View, IStaticRenderer, System.Collections.Generic.IComparer<GameEntityTransfer>
    {
        public readonly Links _ = new Links();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_,gameObject);

            // Any click on the view's own object asks to close, which matches the tap-to-continue
            // prompt.
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, (uGUIEventListener e) => NotifyClose());
        }

        public void RenderStatic()
        {
            _.TapToContinueText.SetText(TextService.ReputationLevelup.TapToContinue);
        }
        public void Render(OfferRewardsWindowData data)
        {
            _.TitileText.SetText(TextService.GetText(data.title));
            _.TitileReachedText.SetText(data.descripion);

            var sorted = DynamicArray<GameEntityTransfer>.Lazy.Get();
            // Copies into a pooled array so sorting does not reorder the offer's own reward list.
            sorted.AddRange(data.rewards);
            sorted.Sort(this);

            _.RewardsDataGroup.SetData(sorted);
            DynamicArray<GameEntityTransfer>.Lazy.Return(sorted);
        }

        public void ShowRecouceAnimations()
        {
            _.RewardsDataGroup.ShowCollectResourceAnimation();
        }

        /// <summary>
        /// Orders pets first and treats two pets, or two non-pets, as equal. For example, a pet x
        /// and a resource y give -1, so the pet comes first; two resources give 0.
        /// </summary>
        public int Compare(GameEntityTransfer x, GameEntityTransfer y)
        {
            bool isXPet = HasPet(x.item.entity);
            bool isYPet = HasPet(y.item.entity);

            if (isYPet == isXPet)
                return 0;

            if (isXPet)
                return -1;
            else
                return 1;
        }

        private static bool HasPet(GameEntity entity)
        {
            PetEntity pet;
            // True when the entity resolves to a pet. The pet itself is discarded.
            return entity.AsPet(out pet);
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();
            // Each reward item view frees its resources along with the window.
            foreach (var item in _.RewardsDataGroup.itemViews)
            {
                item.ReleaseResources();
            }
        }

        public class Links : UILinksStore
        {
            public IUIText TitileText
            {
                get { return RequireCacheByObject<IUIText>("titile-text", UIFactory.GetTextFunc); }
            }
            public IUIText TitileReachedText
            {
                get { return RequireCacheByObject<IUIText>("titile-reached-text", UIFactory.GetTextFunc); }
            }
            public GameEntityTransferConstDataGroup RewardsDataGroup
            {
                get { return this.RequireView<GameEntityTransferConstDataGroup>("rewards-data-group"); }
            }
            public IUIText TapToContinueText
            {
                get { return RequireCacheByObject<IUIText>("tap-to-continue-text", UIFactory.GetTextFunc); }
            }
        }
    }
    public struct OfferRewardsWindowData
    {
        public string title;
        public string descripion;
        /// <summary>
        /// Taken straight from the offer, so this is the offer's own array. Render only copies from
        /// it.
        /// </summary>
        public DynamicArray<GameEntityTransfer> rewards;

        public static implicit operator OfferRewardsWindowData(OfferEntity offer)
        {
            return new OfferRewardsWindowData()
            {
                title = offer.title,
                descripion = TextService.OfferWindow.RewardObtained,
                rewards = offer.reward,
            };
        }
    }
}
