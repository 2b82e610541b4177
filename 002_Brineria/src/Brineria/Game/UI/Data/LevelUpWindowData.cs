/*
 * Window model with a serialized level that changes through SetProperty, and a close callback that
 * is not serialized.
 */
using System;
using UnityEngine;

namespace Brineria.Game.UI.Data
{
    [Serializable]
    public class LevelUpWindowData : UIViewData
    {
      [SerializeField] protected int level;

      public int Level
      {
        get { return this.level; }
        set { this.SetProperty(ref this.level, value); }
      }

      public Action onClose { get; set; }
    }
}
