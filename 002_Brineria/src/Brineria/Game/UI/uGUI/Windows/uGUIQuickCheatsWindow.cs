/*
 * Builds a debug panel of quick cheat actions, shown as buttons and toggles that are made once
 * during initialization from a lazily yielded sequence of cheat descriptors. When a template is
 * assigned, each descriptor is bound to its own copy of the template button, placed under content.
 * A shared idle timer hides the panel after maxIdleTime seconds with no button activity; showing
 * the panel or touching any of its buttons restarts that timer. The open button flips visibility
 * and the X button hides it. The only visibility motion this class adds is the assigned
 * visibilityMotion, because the default motion it supplies is null.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.AI;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.Windows;
using static Brineria.Game.UI.Windows.DebugWindow;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class uGUIQuickCheatsWindow : uGUIWindow
    {
        public UnityEngine.UI.Button buttonX;

        public UnityEngine.UI.Button buttonOpen;

        public Transform content;

        public uGUICheatButton buttonTemplate;

        public TransformMoveMotion visibilityMotion;

        /// <summary>
        /// Seconds without button activity before Update hides the panel; with the default 5, five
        /// seconds after the last touch the panel closes.
        /// </summary>
        public float maxIdleTime = 5f;

        /// <summary>
        /// Grows by Time.deltaTime each frame and is reset to zero on show, on any button event and
        /// after each automatic close.
        /// </summary>
        protected float idleTime;

        protected DynamicArray<Button> cheats;

        public override void AnimateVisibility(bool setVisible)
        {
            if (setVisible)
            {
                // Restarting the timer here gives a freshly shown panel the full maxIdleTime
                // before it closes itself.
                this.idleTime = 0f;
            }
            base.AnimateVisibility(setVisible);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Unity's object truth test is false both for an unassigned and for a destroyed
            // button, so a missing button is skipped instead of throwing.
            if (this.buttonX)
            {
                this.buttonX.GetEvents().Click += new Action<uGUIEventListener>(this.OnClose);
            }
            if (this.buttonOpen)
            {
                this.buttonOpen.GetEvents().Click += new Action<uGUIEventListener>(this.OnOpen);
            }
            // CreateCheats is an iterator, so its body runs only as this loop pulls items, and
            // buttons are attached in the order they are yielded.
            foreach (Button current in this.CreateCheats())
            {
                this.AttachButton(current);
            }
        }

        protected override void InitializeVisibilityMotion()
        {
            base.InitializeVisibilityMotion();
            // Runs after the base setup, so the assigned motion is appended to whatever the base
            // class already put in visibilityMotions.
            if (this.visibilityMotion != null)
            {
                this.visibilityMotions.Add(this.visibilityMotion);
            }
        }

        protected override MotionComponent CreateDefaultVisibilityMotion()
        {
            // No default motion is created here, so how the panel animates depends on
            // visibilityMotion being assigned in the inspector.
            return null;
        }

        protected override void Update()
        {
            base.Update();
            // The timer runs whenever Update runs, whether or not the panel is shown, so OnClose
            // is called about once every maxIdleTime seconds while no button is touched.
            this.idleTime += Time.deltaTime;
            if (this.idleTime < this.maxIdleTime)
            {
                return;
            }
            this.OnClose(null);
            this.idleTime = 0f;
        }

        private IEnumerable<Button> CreateCheats()
        {
            // A captured local that both DECORS closures share; it starts true and keeps living
            // with those closures for the life of the window.
            bool decorPointsActive = true;
            yield return new Button
            {
                Name = "Gangnam city",
                AlwaysShow = false
            }.SetOnClick(delegate
            {
                // If the save asset is missing or no game is active, nothing is loaded and the HUD
                // is not repainted.
                TextAsset savedText = ConfigService.MiscConfig.gangnamCitySave;
                if (savedText == null)
                {
                    return;
                }
                GameService gameService = GameService.Active;
                if (gameService == null)
                {
                    return;
                }
                // The save text is loaded first and the HUD repainted afterwards, so the HUD shows
                // the loaded state.
                DebugWindowContent.LoadSaveByText(savedText.text, true);
                WindowService.HUDWindow.Repaint(true);
            });
            yield return new Button
            {
                Name = "New Game",
                AlwaysShow = false,
                HotKey = KeyCode.F9,
                Modifier = EventModifiers.Alt
            }.SetOnClick(delegate
            {
                // Ignored while the active view is loading, so no second clear or new game can
                // start during a load.
                if (GameService.Active.View.ActiveView.IsLoadingUI)
                {
                    return;
                }
                // The city is cleared before the file window is looked up; if that window is
                // missing, the city stays cleared, no new game starts and the panel stays open.
                BuildingCheats.ClearCity();
                GameFileServerWindow window = WindowRegistry.Mono.GetWindow<GameFileServerWindow>();
                if (window == null)
                {
                    return;
                }
                window.PlayNewGame();
                this.OnClose(null);
            });
            yield return new Button
            {
                Name = "Hi level save",
                AlwaysShow = true,
                onClick = delegate (Button x)
                {
                    DebugWindowContent.LoadHiLevelState();
                }
            };
            Button button = new Button();
            button.Name = "Level + 10";
            button.AlwaysShow = true;
            button.onClick = delegate (Button x)
            {
                // Adds 10 to the active player's level on each click, with no upper bound checked
                // here.
                GameService.ActivePlayer.Level += 10;
            };
            yield return button;
            yield return new Button
            {
                Name = "Press tour",
                AlwaysShow = false
            }.SetOnClick(delegate
            {
                TextAsset savedText = ConfigService.MiscConfig.pressTour15Save;
                if (savedText == null)
                {
                    return;
                }
                GameService gameService = GameService.Active;
                if (gameService == null)
                {
                    return;
                }
                DebugWindowContent.LoadSaveByText(savedText.text, true);
                WindowService.HUDWindow.Repaint(true);
            });
            yield return new Button
            {
                Name = "Generated city",
                AlwaysShow = false
            }.SetOnClick(delegate
            {
                // Unlike the other save loaders, this one repaints the HUD even when the save
                // asset is missing.
                TextAsset savedText = ConfigService.MiscConfig.level50Save;
                if (savedText != null)
                {
                    DebugWindowContent.LoadSaveByText(savedText.text, true);
                }
                WindowService.HUDWindow.Repaint(true);
            });
            yield return new Button
            {
                Name = "Purge save",
                AlwaysShow = true
            }.SetOnClick(delegate (Button it)
            {
                GameCheats.ClearSaveFolder();
            });
            // Starts active when the HUD is not in tutorial mode; a click completes the tutorial
            // whatever the current state is.
            yield return new Toggle
            {
                Name = "Unlock UI",
                AlwaysShow = true,
                Active = !HUDWindow.Mono.IsTutorial
            }.SetOnClick(delegate (Toggle x)
            {
                GameCheats.CompleteTutorial();
            }).SetOnRepaint(delegate (Toggle x)
            {
                // The label is derived from Active at repaint, reading "Lock UI" when active and
                // "Unlock UI" when not.
                x.Name = (x.Active ? "Lock UI" : "Unlock UI");
            });
            yield return new Button
            {
                Name = "Spawn All Action People",
                AlwaysShow = false
            }.SetOnClick(delegate (Button x)
            {
                NpcCheats.SpawnAllActionNpcs(1f);
            });
            yield return new Button
            {
                Name = "Camera Preview",
                AlwaysShow = false
            }.SetOnClick(delegate (Button x)
            {
                CameraPreview.Show();
            });
            yield return new Button
            {
                Name = "Launch Contracts",
                AlwaysShow = false
            }.SetOnClick(delegate (Button x)
            {
                BuildingCheats.LaunchAllContracts();
            });
            yield return new Button
            {
                Name = "Collect Contracts",
                AlwaysShow = false
            }.SetOnClick(delegate (Button x)
            {
                BuildingCheats.CollectAllContracts();
            });
            yield return new Button
            {
                Name = "Randomize Floors",
                AlwaysShow = false
            }.SetOnClick(delegate (Button x)
            {
                BuildingCheats.RandomFloorsAll();
            });
            yield return new Button
            {
                Name = "Randomize Decorations",
                AlwaysShow = true
            }.SetOnClick(delegate (Button x)
            {
                BuildingCheats.RandomDecorationsAll();
            });
            yield return new Button
            {
                Name = "Max Floors",
                AlwaysShow = false
            }.SetOnClick(delegate (Button x)
            {
                BuildingCheats.MaxFloorsAll();
            });
            yield return new Button
            {
                Name = "Fill City",
                AlwaysShow = false
            }.SetOnClick(delegate (Button x)
            {
                Services.Get<CityGenerator>(null).OldGenerator();
            });
            yield return new Button { Name = "Clear City" }.SetOnClick(delegate (Button x)
            {
                BuildingCheats.ClearCity();
            });
            yield return new Button
            {
                Name = "Desert City",
                AlwaysShow = false
            }.SetOnClick(delegate (Button x)
            {
                BuildingCheats.LoadDesertCity();
            });
            yield return new Button
            {
                Name = "Hello Camera",
                HotKey = KeyCode.H,
                Modifier = EventModifiers.Shift
            }.SetOnClick(delegate (Button x)
            {
                PeopleView[] array = UnityEngine.Object.FindObjectsOfType<PeopleView>();
                for (int i = 0; i < array.Length; i++)
                {
                    array[i].SayHelloToCamera(10f).AsPromise();
                }
            });
            yield return new Toggle
            {
                Name = "FPS"
            }.SetOnClick(delegate (Toggle x)
            {
                // The click writes the toggle's state to the global flag, and repaint reads it
                // back, so the label follows the real setting, for example "FPS [ON]".
                FpsDisplayer.Enable = x.Active;
            }).SetOnRepaint(delegate (Toggle x)
            {
                x.Active = FpsDisplayer.Enable;
                x.Text = string.Format("{0} [{1}]", x.Name, x.Active ? "ON" : "OFF");
            });
            yield return new Toggle
            {
                Name = "DECORS",
                AlwaysShow = false
            }.SetOnClick(delegate (Toggle x)
            {
                // Flips the shared flag instead of reading x.Active, then applies it to every
                // module of every placed building wrapper known to the BuildingDisplayer service.
                decorPointsActive = !decorPointsActive;
                BuildingDisplayer buildingDisplayer = Services.Get<BuildingDisplayer>(null);
                foreach (PlacingWrapper placingWrapper in buildingDisplayer.placedWrappers)
                {
                    placingWrapper.complexBuilding.modules.ForEach(delegate (RuntimeBuildingModule m)
                    {
                        m.SetDecorPointsActive(decorPointsActive);
                    });
                }
            }).SetOnRepaint(delegate (Toggle x)
            {
                // Repaint syncs the toggle from the shared flag, so its label, e.g. "DECORS
                // [OFF]", shows the last value sent to the modules.
                x.Active = decorPointsActive;
                x.Text = string.Format("{0} [{1}]", x.Name, x.Active ? "ON" : "OFF");
            });
            yield return new Toggle
            {
                Name = "Quests / Desert City button",
                Active = false,
                AlwaysShow = false
            }.SetOnClick(delegate (Toggle x)
            {
                // The cast yields null when the HUD is not a uGUIHUDWindow; the click then does
                // nothing and repaint shows the toggle as OFF.
                uGUIHUDWindow uguihudwindow = WindowService.HUDWindow as uGUIHUDWindow;
                if (uguihudwindow == null)
                {
                    return;
                }
                uguihudwindow.displayButtons01 = x.Active;
                // Marking the HUD dirty after changing displayButtons01 lets it rebuild with the
                // new button visibility.
                uguihudwindow.SetDirty();
            }).SetOnRepaint(delegate (Toggle x)
            {
                uGUIHUDWindow uguihudwindow = WindowService.HUDWindow as uGUIHUDWindow;
                x.Active = (uguihudwindow != null && uguihudwindow.displayButtons01);
                x.Text = string.Format("{0} [{1}]", x.Name, x.Active ? "ON" : "OFF");
            });
            Toggle toggle = new Toggle();
            toggle.Name = "Highlight Switching Interactive";
            toggle.AlwaysShow = false;
            yield return toggle.SetOnClick(delegate (Toggle x)
            {
                // Passes the toggle's Active state, together with green, to
                // HighlightService.Highlight for every Decor object found when clicked.
                Decor[] array = RemoteComponents.FindObjectsOfType<Decor>();
                foreach (Decor decor in array)
                {
                    HighlightService.Highlight(decor.GameObject, Color.green, x.Active);
                }
            }).SetOnRepaint(delegate (Toggle x)
            {
                x.Text = string.Format("{0} [{1}]", x.Name, x.Active ? "ON" : "OFF");
            });
            // Reusing the variable is harmless because the previous toggle was already yielded and
            // is referenced by the consumer.
            toggle = new Toggle();
            toggle.Name = "Highlight Non-Switching Interactive";
            toggle.AlwaysShow = false;
            yield return toggle.SetOnClick(delegate (Toggle x)
            {
                Decor[] array = RemoteComponents.FindObjectsOfType<Decor>();
                foreach (Decor decor in array)
                {
                    HighlightService.Highlight(decor.GameObject, Color.green, x.Active);
                }
            }).SetOnRepaint(delegate (Toggle x)
            {
                x.Text = string.Format("{0} [{1}]", x.Name, x.Active ? "ON" : "OFF");
            });
            yield break;
        }

        public override bool IsAutomationAvailable()
        {
            return false;
        }

        public void AttachButton(Button cheat)
        {
            // With no template, the descriptor is dropped silently and no UI element is made for
            // it.
            if (this.buttonTemplate == null)
            {
                return;
            }
            uGUICheatButton uguicheatButton = this.CreateButton();
            // Binding the descriptor to the new element links that element to this cheat's name,
            // click and repaint callbacks.
            uguicheatButton.cheat = cheat;
        }

        protected uGUICheatButton CreateButton()
        {
            if (this.buttonTemplate == null)
            {
                return null;
            }
            uGUICheatButton ugui = UnityEngine.Object.Instantiate<uGUICheatButton>(this.buttonTemplate);
            // Passing false keeps the clone's local layout values instead of keeping its world
            // position under the new parent.
            ugui.Transform.SetParent(this.content.transform, false);
            // The template's scale is copied explicitly so each clone matches it after
            // reparenting.
            ugui.LocalScale = this.buttonTemplate.LocalScale;
            // Clones are activated, so the template itself can stay inactive in the scene.
            ugui.SetActive(true);
            ugui.EventListener.MinDeltaDistance = new float?(40f);
            // Every traced event on a cheat button goes through OnButtonEvent, which keeps the
            // idle timer from closing the panel while it is in use.
            ugui.Trace += delegate (uGUIElement x)
            {
                this.OnButtonEvent(x);
            };
            return ugui;
        }

        private void OnButtonEvent(uGUIElement x)
        {
            // Any interaction restarts the idle countdown before the event is handed on.
            this.idleTime = 0f;
            // Hands the button's listener to RouteScrollRectEvent after the idle reset.
            uGUIEventListener.RouteScrollRectEvent(x.EventListener);
        }

        private void OnClose(uGUIEventListener source)
        {
            // The source is ignored, which is why Update and the New Game cheat can pass null.
            this.AnimateVisibility(false);
        }

        private void OnOpen(uGUIEventListener source)
        {
            // Flips between shown and hidden based on the current Visible state, so the same
            // button both opens and closes the panel.
            this.AnimateVisibility(!this.Visible);
        }
    }
}
