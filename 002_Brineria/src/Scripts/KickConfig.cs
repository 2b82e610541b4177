using Brineria.Game.AI;

namespace Scripts
{
	/// <summary>
	/// One way a dragged character takes off: the take-off activity of a long jump, the activity of
	/// a medium jump (configs without one cannot do medium jumps) and the landing state played.
	/// </summary>
	public class KickConfig
	{
		public Activity startActivity;
		public Activity? mediumJumpActivity;
		public string kickLandingState;

		public Activity GetActivity(bool longJump)
		{
			return longJump || !mediumJumpActivity.HasValue ? startActivity : mediumJumpActivity.Value;
		}
	}
}
