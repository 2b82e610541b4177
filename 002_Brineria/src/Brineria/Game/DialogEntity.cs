/*
 * Describes a dialog as an ordered list of speeches plus tags, along with each speech's speaker,
 * text key, button and focus settings.
 */
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	public class DialogEntity : IHaveTags, IHaveID
	{
		public DynamicArray<SpeechEntity> speeches;
		public ObjectWithTags tags;

		public int ID { get; set; }

		public IObjectWithTags Tags => tags;

		/// <summary>
		/// True when the dialog's tags include the show-assist tag.
		/// </summary>
		public bool ShowAssist => TagUtility.HasTag(this, GameTags.DIALOG_SHOW_ASSIST);
	}

	public class SpeechEntity
	{
		public int profID;
		public string textKey;
		public DialogAlign align;
		public string reaction;
		public bool showButton;
		public string buttonKey;
		public DialogButtonType buttonType;
		public GameEntity focusTarget;
		public string animationTrigger;
	}
}
