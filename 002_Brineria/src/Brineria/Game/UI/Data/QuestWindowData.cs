/*
 * Window model holding a serialized quest, set through SetProperty.
 */
using System;
using UnityEngine;

namespace Brineria.Game.UI.Data
{
    [Serializable]
    public class QuestWindowData : UIViewData
    {
      [SerializeField] protected IQuestEntity quest;

      public IQuestEntity Quest
      {
        get { return quest; }
        set { this.SetProperty(ref this.quest, value); }
      }
    }
}
