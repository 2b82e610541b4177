/*
 * Mediator for the DLC update popup. On initialize it sets the view's title.
 * ReportDownloadProgress turns byte counts into a fraction and a text line, the text coming from
 * the injected LoadingController, and pushes both into the view's state. Inject must run before
 * any progress report, because the controller is used there.
 */
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.MVCS;

namespace Brineria.Game.UI.Dlc
{
  public class DlcUpdatePopup : UIMediator<DlcUpdateView>, IInjectable
  {
    protected LoadingController controller;

    public void Inject(IContext context)
    {
      context.AutoWire<LoadingController>(ref controller);
    }

    protected override void OnInitialize()
    {
      base.OnInitialize();
      view.SetData(f =>
      {
        f.state.title = GameLang.DLC_UPDATING_GAME_TITLE;
      });
    }

    public void ReportDownloadProgress(long receivedBytes, long totalBytesToReceive)
    {
      var data = view.GetData();

      // A zero or negative total gives 0 instead of dividing by it. For example, 512 of 2048 bytes
      // gives 0.25. Dividing as double keeps precision for large byte counts before narrowing to
      // float.
      var progress = totalBytesToReceive > 0 ? (float)((double) receivedBytes / totalBytesToReceive) : 0f;
      data.progress = progress;
      data.progressText = controller.GetProgressText(progress, receivedBytes, totalBytesToReceive);
      view.SetData(data);
    }
  }
}
