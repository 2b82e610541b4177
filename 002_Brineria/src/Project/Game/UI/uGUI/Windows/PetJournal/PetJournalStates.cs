/*
 * Pet journal states; None is last here, so the default value is Offer.
 */
namespace Project.Game.UI.uGUI.Windows.PetJournal
{
	public enum PetJournalStates
	{
		Offer,
		Find,
		Available,
		NeedToPlace,
		Challenge,
		None
	}
}
