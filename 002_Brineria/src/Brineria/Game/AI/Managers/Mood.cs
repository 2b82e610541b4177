/*
 * Nine mood values; None comes first and so is the default zero value.
 */
namespace Brineria.Game.AI.Managers
{
	public enum Mood
	{
		None,
		Neutral,
		Happy,
		Smile,
		Sad,
		Angry,
		Tired,
		Panic,
		Curious
	}
}
