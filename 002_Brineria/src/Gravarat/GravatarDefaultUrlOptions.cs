/*
 * Options for what Gravatar returns when an address has no image.
 */
namespace Gravarat
{
	public enum GravatarDefaultUrlOptions
	{
		None,
		MysteryMan,
		Identicon,
		MonsterID,
		Wavatar,
		Retro,
		Blank,
		Error,
		Custom
	}
}
