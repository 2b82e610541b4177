/*
 * Window model holding the player's current building and the next building entity. Both are
 * serialized fields, and each setter goes through SetProperty.
 */
using System;
using UnityEngine;

namespace Brineria.Game.UI.Data
{
    [Serializable]
    public class NextTierWindowData : UIViewData
    {
      [SerializeField] private PlayerBuilding _nowConstruction;
      [SerializeField] private BuildingEntity _nextConstruction;

      public PlayerBuilding NowConstruction { get { return _nowConstruction;} set { this.SetProperty(ref _nowConstruction, value); } }
      public BuildingEntity NextConstruction { get { return _nextConstruction; } set { this.SetProperty(ref _nextConstruction, value); } }
    }
}
