/*
 * Declares the Kakamora window's view events as static templates, each looked up by name from an
 * event scope created for this type and cast to its template type. Templates without a type
 * argument carry no payload. The three task events carry the PlayerChallengeTask being completed,
 * skipped or sped up. Views emit these events through their dispatcher, and mediators tie handlers
 * to them.
 */
using Brineria.MVCS;
using Brineria.Game;
using Brineria.Game.UI;

namespace Project.Game.UI.uGUI.Windows.Kakamora
{
public struct KakamoraViewEvent
{
	private readonly static IEventScope events = EventScopeFactory.OfType(typeof(KakamoraViewEvent));
  
	public static readonly EventTemplate OPEN = (EventTemplate)events.Require("OPEN");
  public static readonly EventTemplate SHOW_DETAILS = (EventTemplate)events.Require("SHOW_DETAILS");
	public static readonly EventTemplate<PlayerChallengeTask> COMPLETE_TASK = (EventTemplate<PlayerChallengeTask>)events.Require("COMPLETE_TASK");
	public static readonly EventTemplate<PlayerChallengeTask> SKIP_TASK = (EventTemplate<PlayerChallengeTask>)events.Require("SKIP_TASK");
	public static readonly EventTemplate<PlayerChallengeTask> SPEEDUP_TASK = (EventTemplate<PlayerChallengeTask>)events.Require("SPEEDUP_TASK");
  public static readonly EventTemplate CAN_LEVELUP_REPUTATION = (EventTemplate)events.Require("CAN_LEVELUP_REPUTATION");
	public static readonly EventTemplate COLLECT = (EventTemplate)events.Require("COLLECT");
  public static readonly EventTemplate COLLECT_YET_ANOTHER = (EventTemplate)events.Require("COLLECT_YET_ANOTHER");
}
}
