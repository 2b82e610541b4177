/*
 * View for the DLC update popup. State holds a title, a progress fraction and a progress caption.
 * Links finds the title text, close button and progress slider by name. OnRender copies the state
 * into the title, the slider's value text and the slider position.
 */
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.Dlc
{
  public class DlcUpdateView : UStateView<DlcUpdateView.State, DlcUpdateView.Links>
  {
    /// <summary>
    /// progress is passed to SetNormalized, so it is expected in the 0 to 1 range that
    /// DlcUpdatePopup produces.
    /// </summary>
    public struct State
    {
      public string title;
      public float progress;
      public string progressText;
    }

		public class Links : UILinksStore
		{
			public IUIText Title
			{
        get { return RequireCacheByObject("TITLE-TEXT", UIFactory.GetTextFunc); }
			}

			public AnimatedButton Close
			{
				get { return RequireLinks<AnimatedButton>("CLOSE-BUTTON", null); }
			}

			public SliderLinks Progress
			{
        get { return RequireLinks<SliderLinks>("PROGRESS", null); }
			}
		}

    protected override void OnInitialize()
    {
      base.OnInitialize();
      // The close button is hidden at initialize, and nothing in this view makes it visible again.
      _.Close.SetVisible(false);
    }

    protected override void OnRender()
    {
      _.Title.SetText(data.title);
      _.Progress.ValueText.SetText(data.progressText);
      _.Progress.Slider.SetNormalized(data.progress);
    }
  }
}
