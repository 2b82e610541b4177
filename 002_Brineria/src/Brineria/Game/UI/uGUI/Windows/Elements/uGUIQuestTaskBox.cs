/*
 * Shows one quest task: its description, its step progress, and either a done icon or a "get it
 * done" button container. TaskEntity is set through reactive.SetProperty, while PlayerTask is a
 * plain field assignment.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX;
using Brineria;
using Brineria.UI;
using Brineria.UI.uGUI;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUIQuestTaskBox : uGUIElement
    {
        protected string			iconName;
        protected IQuestTaskEntity	taskEntity;
        protected TaskData			playerTask;

        public RectTransform		ctrGetDoneButton;
        public uGUIEventListener	btnGetDone;
        public Text					txtGetDone;

        public Text					txtProgress;
        public Text					txtDescription;
        public Image				icnDone;
        public Image				icon;

        public uGUIQuestTaskBox()
        { }

        public IQuestTaskEntity TaskEntity
        {
            get { return taskEntity; }
            set { reactive.SetProperty(ref taskEntity, value); }
        }

        public TaskData PlayerTask
        {
            get { return playerTask; }
            set { this.playerTask = value; }
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            // A missing player task counts as incomplete at step 0. A missing task entity gives
            // max 0, so the progress reads "0/0".
            var complete = playerTask != null && playerTask.IsComplete;
            var step = playerTask != null ? playerTask.Step : 0;
            var max = taskEntity != null ? taskEntity.MaxSteps : 0;

            txtGetDone.text = TextService.Quests.GetItDone;
            txtDescription.text = TextService.GetTaskDescription(taskEntity);
            icnDone.gameObject.SetActive(complete);
            ctrGetDoneButton.gameObject.SetActive(!complete);
            // Progress text is written only while the task is incomplete; once complete, its last
            // text is left as it was.
            if(!complete)
                txtProgress.text = string.Format("{0}/{1}", step, max);
        }
    }
}
