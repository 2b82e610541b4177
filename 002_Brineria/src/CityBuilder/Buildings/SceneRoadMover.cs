using System;
using System.Collections;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace CityBuilder.Buildings {
    /// <summary>
    /// Road variant: ignores click and drag, and in remove mode keeps raising PressedOnRoad for
    /// each road under the finger while it is held.
    /// </summary>
    public class SceneRoadMover : SceneBuildingMover {
        #region Private Members

        /// <summary>
        /// Deals with road building. 
        /// </summary>
        private static INewSceneBuildingEditor _sceneBuildingEditor = null; 

        private static UnityService _roadService;
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the Unity Service that this class uses to run Coroutines.
        /// </summary>
        public static UnityService RoadService {
            // Created lazily on first use and reused afterwards, so all presser coroutines run on
            // one service object.
            get {
                if (_roadService == null) {
                    _roadService = UnityService.Create("RoadService");
                }

                return _roadService;
            }
        }

        public static INewSceneBuildingEditor sceneBuildingEditor
        {
            get
            {
                if (_sceneBuildingEditor == null)
                {
                    _sceneBuildingEditor = Services.Get<INewSceneBuildingEditor>();
                }

                return _sceneBuildingEditor;
            }
        }

        #endregion
        #region Unity Methods

        private void Awake() {
            // Zero doubles as "not cached yet", so these lookups repeat on every Awake if a layer
            // name resolves to 0.
            if (mSFLayer == 0){
                mSFLayer = LayerMask.NameToLayer("SF-UI");
            }

            if (mBuildingLayer == 0){
                mBuildingLayer = LayerMask.NameToLayer("3D-UI");
            }
        }

        #endregion

        /// <summary>
        /// A public static field rather than an event, so any caller can replace or clear every
        /// handler.
        /// </summary>
        public static Action<IPlacingBuilding> PressedOnRoad;



        #region Road Mover

        /// <summary>
        /// Gets the <see cref="bool"/> to see if the input is down. 
        /// </summary>
        /// <value><c>true</c> if input down; otherwise, <c>false</c>.</value>
        static bool InputDown {
            get {
                bool rtn = false;
                // Exactly one touch that has not ended counts as down; with zero or several
                // touches it falls back to the left mouse button.
                if (Input.touchCount == 1 && Input.GetTouch (0).phase != TouchPhase.Ended) {
                    rtn = true;
                }
                else {
                    rtn = Input.GetMouseButton (0);
                }
                return rtn;
            }
        }

        /// <summary>
        /// Coroutine that is started on mouse down if it isn't already running, that is raising an event that 
        /// we are over a road while the mouse is down.
        /// </summary>
        /// <returns>The presser.</returns>
        public static IEnumerator Presser() {                                  
            // Set before the first yield so a second OnPress in the same frame does not start
            // another presser.
            _presserRunning = true;

            // Blocks all camera movement for as long as the finger is held; disposing the ticket
            // on loop exit releases it.
            using (CameraControl.GlobalBlocker.Ticket(CameraBlockFlags.All)) {
                // Checks once per frame, so each road under the finger is reported once per frame,
                // and repeatedly if the finger stays on it.
                while (InputDown)
                {
                    var mPlac = BuildingUnderTouch();
                    if ((mPlac is IPlacingRoad)&&(PressedOnRoad!=null)){
                        PressedOnRoad.Invoke(mPlac);
                    }
                    yield return null;
                }
            }

            // Only reached when input is released; if the coroutine is stopped early this stays
            // true and no new presser starts.
            _presserRunning = false;
        }




        /// <summary>
        /// Gets the input position on screen.
        /// </summary>
        /// <value>The input position on screen.</value>
        protected static Vector3 InputPositionOnScreen {
            get {
                int count = Input.touchCount;
                // With several touches this uses the mouse position, matching InputDown's
                // single-touch rule.
                if (count == 1) {
                    return Input.GetTouch (0).position;
                }
                else {
                    return Input.mousePosition;
                }
            }
        }

        /// <summary>
        /// Checks to see what building is touched.
        /// </summary>
        /// <returns>The building under touch.</returns>
        protected static IPlacingBuilding BuildingUnderTouch() {
            Vector3 screenPosition = InputPositionOnScreen;
            // Hits only colliders on the building layer within 9001 units; returns null when
            // nothing is hit or the manager has no entry.
            RaycastHit hit = new RaycastHit ();
            // Position the ray on the screen to where the input is.             
            Ray ray = Camera.main.ScreenPointToRay (screenPosition);
            // Cast a ray out and see if we hit the 3d ui layer and a building. 
            if (Physics.Raycast (ray, out hit, 9001f, 1 << mBuildingLayer)) {
                // Gets the IPlacingBuilding building out of the registry service.
                return Services.Get<IBuildingManager> ().GetByGameObject (hit.collider.gameObject);
            }

            return null;
        }
        #endregion


        #region Private Members

        /// <summary>
        /// Boolean that determines if the Road Presser coroutine is running or not. 
        /// </summary>
        static bool _presserRunning = false;
        public static bool pressingRoad = false;

        /// <summary>
        /// The Cached Layer ID of the 2D UI Layer.
        /// </summary>
        protected static int mSFLayer = 0;

        /// <summary>
        /// The Cached Layer ID of the Building Collision Layer. 
        /// </summary>
        protected static int mBuildingLayer = 0;
        #endregion
        public override void OnDrag(Vector2 delta)
        {
        }

        public override void OnPress(bool isPressed)
        {
            if (sceneBuildingEditor.InEditMode){
                // Only a press that starts in remove mode starts the presser; the release is
                // handled by InputDown going false.
                if ((sceneBuildingEditor.BuildingEditingOperation == BuildingEditingOperation.Remove) && isPressed){
                    if (!_presserRunning) {
                        RoadService.StartCoroutine(Presser());
                    }
                }

            }

        }

        public override void OnClick()
        {
        }
    }
}
