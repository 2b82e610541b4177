/*
 * Finds a slider and its value and label texts among the linked UI objects.
 */
namespace Brineria.Game.UI.Symbols
{
	using UnityEngine.UI;
	using Brineria.UI;

	public class SliderLinks : UILinksStore
	{
		/// <summary>
		/// Each array lists the other names the same element may carry.
		/// </summary>
		private static readonly string[] valueTextID = { "VALUE-TEXT", "VALUE_TEXT", "value" };
		private static readonly string[] valueLabelID = { "VALUE-LABEL", "VALUE_LABEL", "label" };
		private static readonly string[] sliderID = { "SLIDER", "slider" };

		public Text ValueText { get { return this.GetComponentByObject<Text>(valueTextID); } }
		public Text LabelText { get { return this.GetComponentByObject<Text>(valueLabelID); } }
		public Slider Slider { get { return this.GetComponentByObject<Slider>(sliderID); } }
	}

}
