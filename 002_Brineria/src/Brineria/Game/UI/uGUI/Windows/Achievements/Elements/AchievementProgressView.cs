/*
 * Shows one achievement level pip. After the links load, true maps to the achieved view and false
 * to the unacheved view, and SetData activates the view mapped to the given bool.
 */
using BRARIMEX;
using Brineria.UI;
using Brineria.Game.UI.uGUI.UIComponents;
using static Brineria.UI.UIExtensions;

namespace Brineria.Game.UI.uGUI.Windows.Achievements.Elements
{
	public class AchievementProgressView : ItemRenderer<bool>
	{
		public class Links : UILinksStore
		{
			public View Unacheved => RequireView<View>("unacheved");
			public View Achieved => RequireView<View>("achieved");
		}

		public readonly Links _ = new Links();
		protected ViewCollection states = new ViewCollection();

		protected override void OnInitialize()
		{
			base.OnInitialize();
			_.InitLinks(gameObject);

			states.MapState(true, _.Achieved);
			states.MapState(false, _.Unacheved);
		}

		public override void SetData(bool data)
		{
			base.SetData(data);
			states.ActivateState(data);
		}
	}
}
