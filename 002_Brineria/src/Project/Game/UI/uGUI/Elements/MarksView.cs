/*
 * Renders one progress mark. Its links store resolves the achieved and unachieved child views,
 * initialization maps true to the achieved view and false to the other, and SetData activates the
 * state that matches the bool.
 */
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.UI;

namespace Project.Game.UI.uGUI.Elements
{
    public class MarksView : ItemRenderer<bool>
    {
        public class Links : UILinksStore
        {
            public View Unacheved { get { return this.RequireView<View>("unacheved"); } }
            public View Achieved { get { return this.RequireView<View>("achieved"); } }
        }

        public readonly Links @_ = new Links();

        protected ViewCollection states = new ViewCollection();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(@_, gameObject);
            states.MapState(true, @_.Achieved);
            states.MapState(false, @_.Unacheved);
        }

        public override void SetData(bool data)
        {
            base.SetData(data);
            states.ActivateState(data);
        }
    }
}
