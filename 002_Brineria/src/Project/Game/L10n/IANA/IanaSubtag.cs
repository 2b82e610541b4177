/*
 * Holds the fields IanaRegistry keeps from one registry record; ToString leaves out the preferred
 * value and the deprecation flag.
 */
namespace Project.Game.L10n.IANA
{
	public struct IanaSubtag
	{
		public IanaType type;
		public string value;
		public string preferred;
		public string description;

		public bool deprecated;

		public override string ToString()
		{
			return string.Format("Type: {0}, Value: {1} Description: {2}", type, value, description);
		}
	}
}
