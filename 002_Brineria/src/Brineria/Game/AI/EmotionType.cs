/*
 * Five emotion values, from Neutral to Angry.
 */
namespace Brineria.Game.AI
{
	public enum EmotionType
	{
		Neutral,
		Smile,
		Happy,
		Sad,
		Angry
	}
}
