/*
 * Quest-complete window model holding the quest through SetProperty.
 */
using System;
using UnityEngine;

namespace Brineria.Game.UI.Data
{
    public class QuestCompleteWindowData : UIViewData
    {
      [SerializeField] protected IQuestEntity quest;

      public IQuestEntity Quest
      {
        get { return this.quest; }
        set { this.SetProperty(ref this.quest, value); }
      }

      /// <summary>
      /// ClickOK and ClickX are callbacks that receive the window.
      /// </summary>
      public Action<IQuestCompleteWindow> ClickOK { get; set; }

      public Action<IQuestCompleteWindow> ClickX { get; set; }
    }
}
