/*
 * Loading screen view: OnRender copies the State fields into the logo, the texts and the progress
 * bar, while LateUpdate refreshes the loading-time label every frame from a global timer, whatever
 * the State holds.
 */
using Brineria.ResourceSystem;
using Brineria.UI;
using Project.Game.UI.uGUI.Elements;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows {
  public class PrimaryLoadingView: UStateView<PrimaryLoadingView.State, PrimaryLoadingView.Links> {
    protected override void OnRender() {
      GameResources.NextOverrideSprite(@_.MoanaLogo, data.logoUri);
      @_.CyteraCopyright.SetText(data.copyright);
      @_.Progress.SetNormalizedProgress(data.progress);
      @_.Progress.Label.SetText(data.progressText);
    }

    protected override void LateUpdate() {
      base.LateUpdate();
      // Milliseconds are scaled by 0.001 and formatted with two decimals, so 1234 shows as about
      // 1.23.
      @_.LoadingTime.SetText((Main.timeOfLoading.Milliseconds * 0.001).ToString("N2"));
    }

    public struct State {
      public AssetUri logoUri;
      public float progress;
      public string progressText;
      public string copyright;
    }

    /// <summary>
    /// Each property resolves a child element by a fixed string key each time it is read.
    /// </summary>
    public class Links: UILinksStore {
      public FilledProgressBar Progress {
        get { return RequireLinks<FilledProgressBar>("progress"); }
      }

      public IUIText LoadingTime {
        get { return RequireCacheByObject<IUIText>("loading-time-txt", UIFactory.GetTextFunc); }
      }

      public IUIText CyteraCopyright {
        get { return RequireCacheByObject<IUIText>("cytera-copyright", UIFactory.GetTextFunc); }
      }

      public ImageQuick MoanaLogo {
        get { return GetComponentByObject<ImageQuick>("moana-logo"); }
      }
    }
  }
}
