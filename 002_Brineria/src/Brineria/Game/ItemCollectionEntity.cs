using System;
using System.Collections.Generic;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game
{
	/// <summary>
	/// Представляет описание коллекции предметов для торговли в магазине. 
	/// </summary>
	[Serializable]
	public class ItemCollectionEntity : IHaveEntityStatus, IHaveTags, IHaveID, IHaveName, ICommerceAgent
	{
		/// <summary>
		/// Entity type code for pets, checked in GetPet.
		/// </summary>
		private const int AnimalEntityType = 12;

		/// <summary>
		/// Конструктор класса. 
		/// Создаёт новый экземпляр коллекции предметов для торговли с указанным идентификатором.
		/// </summary>
		/// <param name="id">Идентификатор коллекции предметов для торговли, 
		/// который будет установлен в созданный экземпляр.</param>
		public ItemCollectionEntity(int id)
		{
			this.id = id;
		}

		IObjectWithTags IHaveTags.Tags
		{
			get { return this.tags; }
		}

		/// <summary>
		/// Возвращает идентификатор коллекции предметов для торговли.
		/// </summary>
		/// <value>Целочисленное значение, представляющее идентификатор.</value>
		public int ID
		{
			get { return this.id; }
		}

		/// <summary>
		/// Возвращает имя коллекции предметов для торговли.
		/// </summary>
		/// <value>Строковое значение, представляющее имя.</value>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public int SortIndex
		{
			get { return this.sortIndex; }
			set { sortIndex = value; }
		}

		/// <summary>
		/// Возвращает награду, выдоваемое при продаже коллекции предметов из магазина.
		/// </summary>
		/// <value>Экземпляр класса <see cref="AwardEntity"/>.</value>
		public AwardEntity Award
		{
			get { return this.award; }
			set { this.award = value; }
		}

		/// <summary>
		/// Возвращает содержимое коллекции предметов для торговли.
		/// </summary>
		/// <value>Список из предметов <see cref="ItemCount"/>.</value>
		public List<ItemCount> Items
		{
			get { return this.items; }
			set { this.items = value; }
		}

		/// <summary>
		/// Возвращает теги, ассоциированные с коллекцией предметов для торговли.
		/// Может быть весьма полезно для анализа и фильтрации.
		/// </summary>
		/// <value>Коллекция тегов <see cref="ObjectWithTags"/>.</value>
		public ObjectWithTags Tags
		{
			get { return this.tags; }
			set { this.tags = value; }
		}

		/// <summary>
		///     Состояние, отражающее допустимость коллекции к использованию, свойство не записывается в БД.
		/// </summary>
		public EntityStatus EntityStatus { get; set; }

		/// <summary>
		/// Extra price entries that GetPrice appends after Items.
		/// </summary>
		public BRARIMEX.Collections.DynamicArray<GameEntityCount> ChargeItems { get; set; }
		public int MaxExchangeCount { get; set; }

		public bool IsPet
		{
			get
			{
				GameEntity _;
				return GetPet(out _);
			}
		}

		/// <summary>
		/// Finds the first reward entity with the animal type. The out entity holds default when
		/// nothing matches.
		/// </summary>
		public bool GetPet(out GameEntity entity)
		{
			// Throws if award is not set.
			var rewards = award.RewardItems;
			for(int i = 0, sz = rewards.size; i < sz; i++)
			{
				GameEntityTransfer entityAmount = rewards.array[i];
				GameEntityCount e = entityAmount.item;
				entity = e.entity;
				if(entity.type != AnimalEntityType)continue;
				return true;
			}
			entity = default(GameEntity);
			return false;
		}

		/// <summary>
		/// Puts the pets among the rewards into the emptied buffer; true when there is one.
		/// </summary>
		public bool GetPetRewards(DynamicArray<PetEntity> buffer)
		{
			buffer.Clear();
			var rewards = award.RewardItems;
			for(int i = 0, sz = rewards.size; i < sz; i++)
			{
				GameEntity entity = rewards.array[i].item.entity;
				if(entity.type != AnimalEntityType)continue;
				var pet = GameData.Pets.Find(entity.ID);
				if(pet != null)
					buffer.Add(pet);
			}
			return buffer.size > 0;
		}

		/// <summary>
		/// A single disallowed item makes the whole collection unavailable to the player. An empty
		/// collection is always available.
		/// </summary>
		public bool IsAvaibaleForPlayer(Player player)
		{
			for (int i = 0; i < this.Items.Count; i++)
			{
				var entityAmount = this.Items[i];
				if(!CollectionItemTools.Mono.IsAllowedGameEntity(entityAmount, player))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Appends to the buffer without clearing it, so the caller owns the buffer's contents.
		/// </summary>
		public void GetPrice(BRARIMEX.Collections.DynamicArray<GameEntityCount> buffer)
		{
			for (int i = 0; i < this.Items.Count; i++)
			{
				buffer.Add(this.Items[i]);
			}
			buffer.AddRange(ChargeItems);
		}

		public void GetReward(BRARIMEX.Collections.DynamicArray<GameEntityTransfer> buffer)
		{
			Award.GetOutcome(buffer);
		}

		[SerializeField] protected string name;
		[SerializeField] protected int id;
		[SerializeField] protected AwardEntity award;
		[SerializeField] protected List<ItemCount> items;
		[SerializeField] protected int sortIndex;
		[SerializeField] protected ObjectWithTags tags = new ObjectWithTags();
	}
}
