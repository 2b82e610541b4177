namespace Brineria.Game.AI
{
	/// <summary>
	/// What a townsperson is doing, which picks the animation it plays.
	/// </summary>
	public enum Activity
	{
		Stand,
		Walk,
		Sit,
		Greet,
		LookAround,
		Angry,
		Talk,
		Happy,
		SitEat,
		BeingDragged,
		WaitingForEndOfBuildingOperation,
		ProfessionalWaitingForItems,
		Throw,
		Catch,
		YeahJump,
		NeedItem,
		Okay,
		Run,
		JetpackUp,
		JetpackDown,
		Saw,
		ParachuteFly,
		JumpFromRoof,
		ParachuteLanding,
		Affirmative,
		PutOnParachute,
		Jackhammer,
		Hammer,
		Swim,
		JustWalk,
		Drop1,
		Drop2,
		Drop3,
		DropWater1,
		DropWater2,
		SmashSign1,
		SmashSign2,
		KickTakeOff1,
		KickTakeOff2,
		KickTakeOff3,
		KickLoop,
		KickLand,
		JumpStraightKick
	}
}
