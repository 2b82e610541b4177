/*
 * Watches game state for camera moves or zooms and calls a callback once a target world point has
 * drifted far enough from the camera pivot on screen. Activate fetches the shared game-state
 * context and hooks its PropertyChanged event. Deactivate unhooks it and drops the callback, so
 * Activate has to run first. The handler returns early during a tutorial, when the HUD is visible
 * in a non-main layout, or when there is no camera control. If the callback returns true, the
 * watcher deactivates itself.
 */
namespace Brineria.Game.UI
{
    using System;
    using System.ComponentModel;
    using Brineria.Game.UI.uGUI.Windows;
    using Brineria.UI;
    using BRARIMEX;
    using UnityEngine;

    public class DragOut
    {
        public readonly LiveValueProxy<Vector3> targetPos = new LiveValueProxy<Vector3>();

        /// <summary>
        /// Fraction of the smaller screen side used as the per-axis threshold; on 1920x1080 with
        /// 0.05, the limit is 54 pixels.
        /// </summary>
        public float screenDelta = 0.05f;
        protected GameStateProperties gameState;
        /// <summary>
        /// Returning true stops watching, while false keeps listening for later camera changes.
        /// </summary>
        public Func<bool> onDragOut;

        public void Activate()
        {
            this.gameState = GameStateService.Mono.Union.GetOrCreateContext<GameStateProperties>();
            this.gameState.PropertyChanged += this.GameStateOnPropertyChanged;
        }

        public void Deactivate()
        {
            // Needs gameState, which is only set in Activate.
            this.gameState.PropertyChanged -= this.GameStateOnPropertyChanged;
            this.onDragOut = null;
        }

        private void GameStateOnPropertyChanged(object source, PropertyChangedEventArgs e)
        {
            if (this.gameState == null || e == null)
            {
                return;
            }

            if (this.onDragOut == null)
            {
                return;
            }

            var propertyName = e.PropertyName;
            if (propertyName != GameStateProperties.PLAYER_MOVE_CAMERA
                && propertyName != GameStateProperties.PLAYER_SCALE_CAMERA)
            {
                return;
            }

            // Clear runs on every camera move or scale change, before the tutorial and layout
            // checks, so it happens even when the distance test is skipped.
            this.gameState.Clear();
            if (HUDWindow.Mono.IsTutorial)
            {
                return;
            }

            var hudWindow = WindowService.HUDWindow;
            if (hudWindow.GetVisible() && hudWindow.Layout != HUDWindow.Layout.Main)
            {
                return;
            }

            var cameraControl = CameraControl.Mono;
            if (cameraControl == null)
            {
                return;
            }

            var cameraPivotPoint = cameraControl.GetPivotPoint(false);
            var cameraPivotScreen = cameraControl.camera.WorldToScreenPoint(cameraPivotPoint);
            var screenPos = cameraControl.camera.WorldToScreenPoint(this.targetPos.Value);

            // Screen-pixel difference; only x and y are compared, so the depth in z plays no part.
            var screenDelta = cameraPivotScreen - screenPos;

            var f = BRARIMEXMath.Min(Screen.width, Screen.height) * this.screenDelta;
            var offset = new Vector3(f, f, 0.0f);

            // One axis over the limit is enough; with the pivot at (960,540) and the target at
            // (900,540), dx is 60, which exceeds 54, so the callback fires.
            if (BRARIMEXMath.Abs(screenDelta.x) > offset.x
                || BRARIMEXMath.Abs(screenDelta.y) > offset.y)
            {
                if (this.onDragOut.Invoke())
                {
                    // Deactivate also nulls onDragOut, so any later event stops at the null check.
                    this.Deactivate();
                }
            }
        }
    }
}
