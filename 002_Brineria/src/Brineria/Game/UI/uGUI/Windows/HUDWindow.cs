/*
 * Holds the HUD button logic as a lazily created shared instance. It opens the bank, store,
 * collections and world map windows and focuses special buildings. It switches editor tools
 * through the uGUI HUD's editor logic and resolves tool labels and view modes. The focus helpers
 * return 0 on success and negative codes when a building, icon manager or focuser is missing.
 */
using CityBuilder.Roads;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;
using Brineria;
using Brineria.Data;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
    /// <summary>
    /// HUD Window model
    /// </summary>
    public class HUDWindow
    {
        private static HUDWindow _mono;
        #region properties

        /// <summary>
        /// True only while an active player exists and is in the primary tutorial.
        /// </summary>
        public bool IsTutorial {
            get {
                var player = GameService.ActivePlayer;
                return (player != null && player.Tutorial.IsPrimaryTutorial());
            }
        }
        #endregion

        public enum Layout
        {
            Main,
            Editor,
            Build,
            ConstructionPreview,
            WorldMap,
        }

        public enum EditMode
        {
            None,
            Move,
            Rotate,
            Destroy,
            Road,
        }

        #region public methods
        public HUDWindow() { }

        public static HUDWindow Mono {
            get { return _mono ?? (_mono = new HUDWindow()); }
        }

        public void CurrencyClick(CurrencyType currency)
        {
            var bank = WindowService.BankWindow;
            // Any currency other than coins opens the money tab.
            bank.TabToSelect = currency == CurrencyType.Coins ? BankTabId.Coins : BankTabId.Money;
            bank.Clenup();
            bank.Open(true).ToFront();
        }

        public void NextQuest()
        {
            QuestService.NextQuestAssist();
        }

        public void OpenConstructions()
        {
            WindowService.StoreUI.Focus();
        }

        public void OpenProfessionals()
        {
            var window = WindowService.CollectionsWindow;
            if (window == null) return;
            window.Open();
            window.SetLayout(ProfsWindowTools.Layout.Workers);
        }

        /// <summary>
        /// Puts the given window in the editor layout and then selects the move tool.
        /// </summary>
        public void EditClick(IHUDWindow window)
        {
            window.Layout = Layout.Editor;
            SetMode(HUDWindow.EditMode.Move);
        }

        public void RotateClick(uGUIHUDWindow uGuihudWindow)
        {
            // Adds a 90 degree turn around the vertical axis to the camera's pending rotation, if
            // a camera control exists.
            var cameraControl = CameraControl.Mono;
            if (cameraControl != null)
                cameraControl.rotationDelta += new UnityEngine.Vector3(0, 90, 0);
        }

        /// <summary>
        /// A Default view mode on the window is replaced by the game's current one. In the main
        /// city with the world map open, this only returns to the main layout. Otherwise the game
        /// travels to the main city.
        /// </summary>
        public void GoHomeClick(IHUDWindow window)
        {
            var viewMode = window.ViewMode;
            var layout = window.Layout;

            viewMode = (viewMode == GameViewMode.Default) ? GameService.Active.View.ViewMode : viewMode;
            var replaceCase = viewMode == GameViewMode.Main;
            if (replaceCase && layout == Layout.WorldMap)
            {
                window.Layout = Layout.Main;
            }
            else
            {
                GameService.Active.GoToMainCity();
            }
        }

        #endregion

        /// <summary>
        /// Non-default modes pass through unchanged. Default resolves to the active game's view
        /// mode. With no active game or view, viewMode is always Default at the last line, so Main
        /// is returned.
        /// </summary>
        public GameViewMode GetViewMode(GameViewMode viewMode)
        {
            if (viewMode != GameViewMode.Default) return viewMode;

            GameView view = GameService.Active != null ? GameService.Active.View : null;
            if (view != null) return view.ViewMode;
            return viewMode != GameViewMode.Default ? viewMode : GameViewMode.Main;
        }

        /// <summary>
        /// Road tools are named by their material. Broken returns a fixed string instead of a text
        /// service entry, and unknown modes or materials give null.
        /// </summary>
        public string GetToolName(EditMode mode, RoadMaterialType roadMaterial)
        {
            switch (mode)
            {
                case EditMode.Move:
                    return TextService.HUDWindow.Move;

                case EditMode.Rotate:
                    return TextService.HUDWindow.Rotate;

                case EditMode.Destroy:
                    return TextService.HUDWindow.Remove;

                case EditMode.Road:
                    switch (roadMaterial)
                    {
                        case RoadMaterialType.Asphalt:
                            return TextService.HUDWindow.Asphalt;

                        case RoadMaterialType.Pedestrian:
                            return TextService.HUDWindow.Footpath;

                        case RoadMaterialType.Water:
                            return TextService.HUDWindow.Water;

                        case RoadMaterialType.Dirt:
                            return TextService.HUDWindow.Dirt;

                        case RoadMaterialType.Broken:
                            return "Broken";

                        default:
                            break;
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Both tool helpers act only when the HUD window is the uGUI implementation, and then go
        /// through its static editor logic.
        /// </summary>
        public void SetMode(EditMode mode)
        {
            if (WindowService.HUDWindow is uGUIHUDWindow) {
                uGUIHUDWindow.EditorLogic.SetMode(mode, true);
            }
        }

        public void Cancel()
        {
            if (WindowService.HUDWindow is uGUIHUDWindow) {
                uGUIHUDWindow.EditorLogic.Cancel();
            }
        }

        /// <summary>
        /// Returns -1 when no such building exists, otherwise the FocusBuilding result.
        /// </summary>
        public int OpenChests(uGUIHUDWindow uGuihudWindow)
        {
            var chest = BuildingManager.GetChestAltar();
            if (chest == null) return -1;
            else return HUDWindow.FocusBuilding(chest);
        }

        public int OpenTrade(uGUIHUDWindow uGuihudWindow)
        {
            var chest = BuildingManager.GetTradePort();
            if (chest == null) return -1;
            else return HUDWindow.FocusBuilding(chest);
        }

        public int OpenTravel(uGUIHUDWindow uGuihudWindow)
        {
            var ui = WindowService.WorldMapUI;
            ui.Focus( false, true);
            return 0;
        }

        /// <summary>
        /// Returns -2 without an icon manager, -3 without a focuser, and 0 after focusing.
        /// </summary>
        private static int FocusBuilding(CityBuilder.Buildings.Data.IPlacingBuilding chest)
        {
            var buildingIconManager = chest.BuildingIconManager;
            if (buildingIconManager == null) return -2;
            var focuser = buildingIconManager.Focuser;
            if (focuser == null) return -3;
            focuser.Focus();
            return 0;
        }
        public void OpenWorldMap()
        {
            WindowService.WorldMapUI.Open().ToFront();
        }

        public void OpenAhievements(uGUIHUDWindow uGuihudWindow)
        {
            TaskService.FocusMauiChallengeBuilding();
        }
    }
}
