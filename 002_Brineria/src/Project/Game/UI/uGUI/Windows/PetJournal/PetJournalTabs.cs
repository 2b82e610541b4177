/*
 * Pet journal tabs; None is member zero, so default(PetJournalTabs) is None.
 */
namespace Project.Game.UI.uGUI.Windows.PetJournal
{
	public enum PetJournalTabs
	{
		None,
		Pets,
		Buffs,
		Offers
	}
}
