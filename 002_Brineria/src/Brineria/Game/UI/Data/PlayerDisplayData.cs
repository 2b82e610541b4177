/*
 * Base model for windows that show the active player. Player and PlayerService are read from
 * GameService on each access and never cached.
 */
namespace Brineria.Game.UI.Data
{
  public class PlayerDisplayData : UIViewData, IHavePlayer, IHavePlayerService
  {
    public Player Player
    {
      get { return GameService.ActivePlayer; }
    }

    public PlayerService PlayerService
    {
      get { return GameService.ActivePlayerService; }
    }

    /// <summary>
    /// Subscribes to main-player switches; Dispose removes the same handler.
    /// </summary>
    public PlayerDisplayData()
    {
      GameService.SystemEvents.AddEvent(GameService.GameServiceEvent.MainPlayerSwitch, this.OnSwitchPlayer);
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      GameService.SystemEvents.RemoveEvent(GameService.GameServiceEvent.MainPlayerSwitch, this.OnSwitchPlayer);
    }

    private void OnSwitchPlayer(GameService service)
    {
      // Passes null instead of a single property name, so the notice covers the model as a whole.
      this.NotifyProperty(null);
    }
  }
}
