/*
 * Keeps the first awakened instance in a static field and, on Start, narrows the game's items to
 * those whose name loads a GameObject from Resources.
 */
using System.Collections.Generic;
using System.Linq;
using Brineria.Game;
using UnityEngine;

public class BubbleIconTest:MonoBehaviour
{
	public List<ItemEntity> availableItems = new List<ItemEntity>();
	public static BubbleIconTest Instance;
	private void Awake()
	{
		if (Instance == null)
			Instance = this;
	}
	public int startingIndex;
	void Start ()
	{
		availableItems = GameData.Items.Where(item => Resources.Load<GameObject>(item.Name) != null).ToList();
	}

}
