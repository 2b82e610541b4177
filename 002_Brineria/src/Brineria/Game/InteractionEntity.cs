/*
 * Data for one interaction: animation and action names, a professional item looked up by
 * professionalID, items, attach bones, suit textures and a completion effect, with tags exposed
 * through IObjectWithTags.
 */
using System;
using System.Collections.Generic;

namespace Brineria.Game
{
	/// <summary>Объект представляющий описание интерактивного взаимодействия
	/// горожанина с внешним миром(мебелью, продавцом в лавке)</summary>
	public class InteractionEntity : IHaveEntityStatus, IObjectWithTags, IHaveID
	{
		public static class Animations
		{
			/// <summary>
			/// Название анимации между горожанином и посетителем
			/// </summary>
			public static string Greeting = "waving";
			public static string Sitting = "sitting";
		}

		/// <summary>
		///     Состояние, отражающее допустимость использования строения.
		///  </summary>
		public EntityStatus EntityStatus { get; set; }

		public int ID { get; set; }

		public string animation = String.Empty;

		public string action = String.Empty;

		protected ItemEntity prof;

		public bool HasProf
		{
			get
			{
				return Prof != null;
			}
		}

		/// <summary>
		/// Resolved from GameData.Items on first read and cached. An ID of 0 or below gives null,
		/// and a failed lookup is not cached, so it is searched again on the next read.
		/// </summary>
		public ItemEntity Prof
		{
			get
			{
				if(prof != null)
				{
					return prof;
				}
				if(professionalID <= 0)
				{
					return null;
				}
				return prof = GameData.Items.Find(it => it.ID == professionalID);
			}
		}

		public ObjectWithTags tags;

		public string secondaryKey;

		public int professionalID;

		public List<int> items;

		public List<string> attachBones;

		public int femaleSuitTextureID;

		public int maleSuitTextureID;

		public string completeEffect;

		public bool Preview
		{
			get
			{
				// False when the HIDDEN tag is present.
				return !this.HasTag("HIDDEN");
			}
		}

		/// <summary>
		/// A null tags field acts as an empty tag set here and in Contains.
		/// </summary>
		int IObjectWithTags.Count
		{
			get
			{
				return tags != null ? tags.Count : 0;
			}
		}

		bool IObjectWithTags.Contains(Tag value)
		{
			return tags != null && tags.Contains(value);
		}

		bool IObjectWithTags.IsSubsetOf(IObjectWithTags other)
		{
			return TagUtility.IsSubsetOf(tags, other);
		}

		bool IObjectWithTags.Overlaps(IObjectWithTags other)
		{
			return TagUtility.Overlaps(tags, other);
		}
	}
}
