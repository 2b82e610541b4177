using BRARIMEX.Collections;

namespace Brineria.Game.Trades
{
	/// <summary>
	/// Makes the quests of a challenge.
	/// </summary>
	public interface IChallengeGenerator
	{
		void GenerateChallenge(PlayerChallenge challenge, DynamicArray<ContentQuestEntity> buffer);
		void GenerateQuests(PlayerChallenge challenge, int count, DynamicArray<ContentQuestEntity> buffer);
	}
}
