/*
 * Chooses which of two HUD character widgets to show, a profession level-up or an NPC trade order,
 * and keeps that choice current. It does this by re-running ResolveState on profession level and
 * XP changes, NPC quest changes, the UPDATE event and OnEnable. Level-up wins: the NPC order
 * widget is considered only when no profession can level up. The two assist events force a given
 * profession or NPC to be shown and attach the tutorial finger to that widget. Each pass ends by
 * setting both animators' "show" flags, and a hidden widget drops any finger it owns.
 */
using Brineria;
using Brineria.Game;
using Brineria.Game.AI.Runtime;
using Brineria.Game.AI.Managers;
using Brineria.Game.Commands;
using Brineria.Game.UI.uGUI.Windows.HUD;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.Collections;


namespace Project.Game.UI.uGUI.Windows.HUD.CharWidgets
{
    public class CharWidgetController : Brineria.Game.UI.View<CharWidgetController.Links>
    {
        public class Links : UILinksStore
        {
            public CharReputationWidget CharLevelup => RequireView<CharReputationWidget>("char-levelup");
            public CharOrderWidget CharOrder => RequireView<CharOrderWidget>("char-order");
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The children are initialized before the ties and the first ResolveState, because
            // ResolveState calls SetupTarget, SetData and Animator on them.
            links.CharOrder.Initialize();
            links.CharLevelup.Initialize();

            Context.Game.Tie<PlayerProf>(PlayerProf.LEVEL_UP, prof => ResolveState());
            Context.Game.Tie<PlayerProf>(PlayerProf.GAIN_EXP, prof => ResolveState());
            Context.Game.Tie<RuntimeNpc>(RuntimeNpcEvent.QUEST, npc => ResolveState());
            Context.Game.Tie<PlayerProf>(CharWidgetsEvent.MAKE_CHAR_REPUTATION_ASSIST,
                prof => ResolveState(prof:prof, force:true));
            Context.Game.Tie<RuntimeNpc>(CharWidgetsEvent.MAKE_CHAR_ORDER_ASSIST,
                npc => ResolveState(npc:npc, force:true));
            Context.Game.Tie(CharWidgetsEvent.UPDATE, () => ResolveState());
            
            ResolveState();
        }

        protected void OnEnable()
        {
            ResolveState();
        }

        public void ResolveState(PlayerProf prof = null, RuntimeNpc npc = null, bool force = false)
        {
            bool hasLevelup = false;
            bool hasNpcOrder  = false;

            // Forced path: only the given target is shown and gets the assist. If both arguments
            // are null, both widgets end up hidden and their assists are cleaned.
            if (force)
            {
                if (prof != null)
                {
                    ShowCharLevelup(prof);
                    links.CharLevelup.MakeAssist();
                    hasLevelup = true;
                }
                else if (npc != null)
                {
                    ShowCharOrder(npc);
                    links.CharOrder.MakeAssist();
                    hasNpcOrder = true;
                }
            }
            else
            {
                // Normal path: a passed prof or npc skips the matching search. Example: when one
                // profession can level up and some NPC has an order, only the level-up widget
                // shows and the NPC search never runs.
                if (prof == null)
                {
                    prof = GetCharToLevelup();
                }

                hasLevelup = prof != null;
                if (hasLevelup)
                {
                    ShowCharLevelup(prof);
                }
                else
                {
                    if (npc == null)
                    {
                        npc = GetNpcWithOrder();
                    }

                    hasNpcOrder = npc != null;
                    if (hasNpcOrder)
                    {
                        ShowCharOrder(npc);
                    }
                }
            }

            // CleanAssist only closes the finger when that widget owns it, so hiding a widget
            // cannot close another owner's finger.
            links.CharLevelup.Animator.SetBool("show", hasLevelup);
            if (!hasLevelup)
            {
                links.CharLevelup.CleanAssist();
            }

            links.CharOrder.Animator.SetBool("show", hasNpcOrder);
            if (!hasNpcOrder)
            {
                links.CharOrder.CleanAssist();
            }
        }
        
        private void ShowCharLevelup(PlayerProf prof)
        {
            links.CharLevelup.SetupTarget(prof);
        }
        
        private void ShowCharOrder(RuntimeNpc npc)
        {
            links.CharOrder.SetData(npc);
        }

        private RuntimeNpc GetNpcWithOrder()
        {
            // Returns the first professional, in GetProfessionals order, whose quest is a static
            // trade-quest-line quest that NeedToTalkWithNpc accepts; returns null if none
            // qualifies.
            var professionalsOnMap = NpcManager.Mono.GetProfessionals();
            foreach (var prof in professionalsOnMap)
            {
                if (!(prof.QuestEntity is StaticQuestEntity quest))
                {
                    continue;
                }

                if (!quest.IsTradeQuestLine)
                {
                    continue;
                }

                if (!NeedToTalkWithNpc(prof))
                {
                    continue;
                }

                return prof;
            }

            return null;
        }
        
        public PlayerProf GetCharToLevelup()
        {
            PlayerProf result = null;
            // The pooled array is returned after the loop on both the break and the full-scan
            // paths. The result is the first staff profession, in GetAllProfessionals order, that
            // can level up.
            var profItems = DynamicArray<ItemEntity>.Lazy.Get();

            GameData.GetAllProfessionals(profItems);
            for (var i = 0; i < profItems.size; i++)
            {
                var item = profItems.array[i];
                if (item == null)
                {
                    continue;
                }
                
                // Item IDs are used as profession IDs; items with no matching profession in the
                // active player's staff are skipped.
                var profNpc = GameService.ActivePlayer.Staff.GetProf(item.ID);
                if (profNpc == null)
                {
                    continue;
                }

                if (!profNpc.Proficiency.CanLevelup())
                {
                    continue;
                }

                result = profNpc;
                break;
            }
            DynamicArray<ItemEntity>.Lazy.Return(ref profItems);

            return result;
        }

        /// <summary>
        /// Returns false only for an NPC on a static trade-quest-line quest the player holds, when
        /// the next task is missing, its entity is missing, or it lacks a CreatureObjective while
        /// the NPC is a RuntimeProfessional. Every other case returns true, including an NPC with
        /// no quest.
        /// </summary>
        public bool NeedToTalkWithNpc(RuntimeNpc relatedNpc)
        {
            IQuestEntity relatedQuestEntity = relatedNpc.QuestEntity;

            if (relatedQuestEntity == null)
                return true;

            QuestData relatedPlayerQuests = GameService.ActivePlayer.Quests.GetPlayerQuest(relatedQuestEntity);
            StaticQuestEntity relatedStaticQuest = relatedQuestEntity as StaticQuestEntity;
            if(relatedStaticQuest!=null && relatedStaticQuest.IsTradeQuestLine)
            {
                if (relatedPlayerQuests!=null)
                {
                    TaskData currentTask = relatedPlayerQuests.NextTask();
                    RuntimeProfessional prof = relatedNpc as RuntimeProfessional;

                    if (currentTask == null)
                        return false;

                    if (currentTask.TaskEntity == null)
                        return false;

                    CreatureObjective objective = currentTask.TaskEntity.Objective as CreatureObjective;
                    if (objective == null && prof != null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

    }
}
