/*
 * Spawns pooled collectible icons for a list of drop rewards and animates them away from a
 * building, then reports each one when it is collected. Drop(list) sorts the contents, holds a
 * placeholder in the window queue, and starts DropRoutine, which calls the single-content Drop
 * about once every 0.9 seconds. Each icon is moved by a bounce tween aimed at a target, a nearby
 * free grid cell or a point on a ring around the building. A static CellTrack, shared by every
 * instance, counts the icons per cell so that later drops spread out. Collecting is raised with
 * each content as it is collected, either from Collect or from ValueOnCollected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using BRARIMEX;
using Brineria.Collections;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Motion;
using Brineria.UI;
using Brineria.Game;
using UnityEngine;

namespace Brineria.Game.UI
{
	public class UIDropControl : MonoBehaviour
	{
        /// <summary>
        /// Loaded once, on the first call to LegacyValueTween, and then shared by every instance.
        /// </summary>
        protected static AnimationCurve bounceCurve;
        /// <summary>
        /// Parent for the spawned collectibles and text points; Start falls back to this object's
        /// own transform when it is left empty.
        /// </summary>
        public Transform attachPoint;

        /// <summary>
        /// Live collectibles from this control. ValueOnCollected removes them one by one, and
        /// Collect empties the whole list.
        /// </summary>
        public List<UICollectible> collectibles;
        public UIBuildingControl buildingControl;
                
        /// <summary>
        /// Raised once for each collected content, with this control as the sender.
        /// </summary>
        public event System.Action<UIDropControl, DropContent> Collecting;

        /// <summary>
        /// Static, so icons dropped by different buildings count against the same cells when a
        /// landing cell is chosen.
        /// </summary>
        protected static CellTrack cellTrack = new CellTrack();

        /// <summary>
        /// Two-way index between grid cell keys and the icon objects resting on them. Cell keys map
        /// to sets of objects, and instance IDs map back to keys so that Remove can find an
        /// object's cell from the object alone.
        /// </summary>
        protected class CellTrack
        {
            public Dictionary<Vector2, HashSet<GameObject>> keyToObjects;
            public Dictionary<int, Vector2> objectsToKey;

            public CellTrack()
            {
                keyToObjects = new Dictionary<Vector2, HashSet<GameObject>>();
                objectsToKey = new Dictionary<int, Vector2>();
            }

            /// <summary>
            /// Records owner under key. The first object on a cell creates its set, and later
            /// objects join the existing set.
            /// </summary>
            public void Add(Vector2 key, GameObject owner)
            {
                objectsToKey[owner.GetInstanceID()] = key;

                HashSet<GameObject> objs;

                if(keyToObjects.TryGetValue(key, out objs) && objs != null)
                {
                    objs.Add(owner);
                }
                else
                {
                    keyToObjects[key] = new HashSet<GameObject>() { owner };
                }
            }

            /// <summary>
            /// Undoes Add for owner and does nothing if owner was never added. When the last object
            /// leaves a cell, the key is dropped, so an empty cell is read as count 0 by the tween
            /// selection loops.
            /// </summary>
            public void Remove(GameObject owner)
            {
                Vector2 key;

                int instID = owner.GetInstanceID();

                if(!objectsToKey.TryGetValue(instID, out key))
                {
                    return;
                }

                objectsToKey.Remove(instID);

                HashSet<GameObject> objs;

                if(!keyToObjects.TryGetValue(key, out objs))
                {
                    return;
                }

                if(objs == null || !objs.Remove(owner))
                {
                    return;
                }

                if(objs.Count <= 0)
                {
                    keyToObjects.Remove(key);
                }
            }
        }

        /// <summary>
        /// Sets the default attach point here, so a Drop made before Start runs has no fallback.
        /// </summary>
        public void Start()
		{
            if(attachPoint == null)
            {
                attachPoint = transform;
            }
		}

		/// <summary>
		/// Shows or hides every current collectible; does nothing while the list is null.
		/// </summary>
		public void SetVisible(bool isVisible)
		{
			if(collectibles != null)
			{
				foreach(UICollectible collectible in collectibles)
				{
					collectible.SetVisible(isVisible);
				}
			}
		}

		/// <summary>
		/// Collects every outstanding collectible at once, raising Collecting for each.
		/// </summary>
		public void Collect(bool animate)
		{
            if(collectibles == null)
            {
                return;
            }

			for(int i=0; i<collectibles.Count; ++i)
			{
				UICollectible collectible = collectibles[i];

				// Unsubscribing first keeps ValueOnCollected, which removes entries from
				// collectibles and raises Collecting, from running again for this item while the
				// list is being walked.
				collectible.Collected -= ValueOnCollected;

                this.IvokeCollecting(collectible.content);

                collectible.Collect(animate);
                collectibles[i] = null;
			}

			// Every slot was nulled inside the loop, so Clear only resets the count.
			collectibles.Clear();
		}

		/// <summary>
		/// Drops a batch of contents over time. A null list is ignored. The list passed in is
		/// sorted in place, so the caller sees the new order.
		/// </summary>
		public void Drop(List<DropContent> contents, Transform target = null, bool autoCollect = false)
		{
            if(contents == null)
            {
                return;
            }

            // Descending by GetContentSortValue: coins (1201), then money (1001), material (501),
            // item (101) and XP (11).
            contents.Sort(SortContentDropOrder);

			// Priority -999 placeholder in the window queue. DropRoutine disposes it only after
			// the last drop plus 0.25 seconds, so the queue entry spans the whole sequence.
			var effectQueueObject = new GameQueueObject();
            effectQueueObject.Priority = -999;
            effectQueueObject.Func = o =>
            {
                return;
            };

			WindowSystem.Mono.Queue.Enqueue(effectQueueObject);

			// With three contents the placeholder lives about 3 × 0.9 + 0.25 = 2.95 seconds.
			this.StartCoroutine(this.DropRoutine(contents, target, autoCollect, effectQueueObject));
		}

		/// <summary>
		/// Spawns one collectible for content and starts its motion. Null content is ignored, and
		/// any type outside the five listed ones throws.
		/// </summary>
		public void Drop(DropContent content, Transform target, bool autoCollect = false)
		{
            if(content == null)
            {
                return;
            }

			switch(content.Type)
			{
				case DropType.Money:
				case DropType.Coins:
				case DropType.XP:
				case DropType.Item:
                case DropType.Material:
                {
					if(collectibles == null)
					{
						collectibles = new List<UICollectible>();
					}

					// Taken from a shared pool and re-parented to attachPoint at local zero with
					// zero world rotation, so every drop starts from the same spot.
					UICollectible collectible = UICollectiblePool.Single.Get();
                    string spriteName = string.Empty;

                    // Only materials get a sprite name; the other types pass an empty one.
                    if(content.Type == DropType.Material)
                    {
                        spriteName = DropContent.GetRawMaterialName(content.ItemID);
                    }

                    collectible.SetContent(content, spriteName);
                    collectible.transform.parent = attachPoint;
                    collectible.transform.localPosition = Vector3.zero;
                    collectible.transform.eulerAngles = Vector3.zero;
                    // UI events stay off while the icon flies. For 3D icons, the MultiplyWork
                    // below switches them back on.
                    collectible.ProcessUIEvents = false;

                    collectibles.Add(collectible);
                    collectible.SetVisible(true);
                    collectible.SetActive(true);

                    // This subscription lets a collection triggered by the collectible itself go
                    // through ValueOnCollected.
                    collectible.Collected += ValueOnCollected;

                    if(collectible.itemIcon3D != null)
					{
						if(collectible.itemIcon3D)
						{
							// Runs the drop tween together with a step that turns ProcessUIEvents
							// back on.
							this.StartCoroutine(new MultiplyWork()
								{
									() => this.DropValueTween(collectible.itemIcon3D, content, target),
									() => collectible.ProcessUIEvents = true
								});
						}

                        // Assigned as the next routine of the collectible's tween routine, so the
                        // collection-intent check for this content belongs to this icon.
                        collectible.tweenRoutine.NextRoutine = CollectionItemTweenContinue(content);

                        collectible.RegisterAutomation();
                    }
                    else if (collectible.valueIcon != null)
                    {
                        // -- Set the object to look at the camera
						// -- Even though it can be done on the object (such as mone, xp etc.) just in case!

                        var cPos = CameraControl.Mono.transform.position - collectible.valueIcon.transform.position;
                        cPos = new Vector3(cPos.x, 0f, cPos.z);
                        collectible.valueIcon.transform.forward = cPos;

                        // -- Clear the things that has the local euler angles
                        for(int i = 0; i < collectible.valueIcon.transform.childCount; i++)
                        {
                            collectible.valueIcon.transform.GetChild(i).localEulerAngles = Vector3.zero;
                        }
                        // -- End of look at

                        MultiplyWork work = new MultiplyWork();

                        // With autoCollect the value icon collects itself with animation.
                        // Otherwise the coroutine is started with no steps and the icon waits to
                        // be collected.
                        if(autoCollect)
                        {
                            //  Manual Collect
                            work.Add(()=>
                            {
                                collectible.Collect(true);                                
                            });
                        }

                        this.StartCoroutine(work);

                        collectible.RegisterAutomation();
                    }
                    else
                    {
                        // With neither a 3D nor a value icon there is nothing to show, so the drop
                        // counts as collected at once and Collecting is raised straight away.
                        ValueOnCollected(collectible);
                    }

                    break;
                }

				// Unhandled drop types stop here instead of spawning an icon.
				default: throw new ArgumentOutOfRangeException("content");
			}
		}

		#region Implementation

        /// <summary>
        /// Null check needed because the event may have no subscribers.
        /// </summary>
        protected virtual void IvokeCollecting(DropContent content)
        {
            if(this.Collecting != null)
            {
                this.Collecting(this, content);
            }
        }

		/// <summary>
		/// Handles a collectible reporting itself collected. It frees the icon's cell in the shared
		/// CellTrack, detaches the handler, drops the collectible from the list and raises
		/// Collecting.
		/// </summary>
		protected virtual void ValueOnCollected(UICollectible source)
		{
            var content = source.content;

            if(source.itemIcon3D)
            {
                // Freeing the cell makes it count as empty again for later drops that choose
                // landing cells by icon count.
                cellTrack.Remove(source.itemIcon3D.gameObject);
            }

            if(source.valueIcon != null)
            {
                // Lists every type that Drop accepts, so any value icon spawned by Drop is
                // untracked here.
                switch(content.Type)
                {
                    case DropType.Money:
                    case DropType.Coins:
                    case DropType.XP:
                    case DropType.Item:
                    case DropType.Material:
                        cellTrack.Remove(source.valueIcon.gameObject);
                    break;
                }
            }

            source.Collected -= ValueOnCollected;
            collectibles.Remove(source);

            IvokeCollecting(content);
        }

        /// <summary>
        /// Creates an empty named child at attachPoint with unit local scale at the local origin
        /// and returns its transform.
        /// </summary>
        protected Transform CreateTextPoint(string objectName)
        {
            Transform t = new GameObject(objectName).transform;
            t.parent = attachPoint;
            t.localScale = Vector3.one;
            t.localPosition = Vector3.zero;

            return t;
        }

        /// <summary>
        /// Spaces the drops 0.9 seconds apart. The queue placeholder is disposed on both the null
        /// path and the normal path, so it is released in either case.
        /// </summary>
        protected IEnumerator DropRoutine(List<DropContent> contents, Transform target = null, bool autoCollect = false, GameQueueObject effectQueueObject = null)
        {
            if(contents == null)
            {
                Disposer.Dispose(effectQueueObject);
                yield break;
            }

            foreach(DropContent content in contents)
            {
                Drop(content, target, autoCollect);
                yield return new WaitForSeconds(0.9f);
            }

            yield return new WaitForSeconds(0.25f);
            Disposer.Dispose(effectQueueObject);
		}

        /// <summary>
        /// Picks the motion. A given target wins and gets a single bounce toward its position at
        /// the time of the call. Otherwise the content's behaviour selects the job, decor or
        /// default building tween.
        /// </summary>
        protected IEnumerator DropValueTween(UIWorldObject icon, DropContent content, Transform target)
        {
            if(target)
            {
                return this.BounceTween(icon, LiveValue.Create(target.position), 1);
            }
            else
            {
                switch(content.Behaviour)
                {
                    case DropBehaviour.DropAfterJob:
                    {
                        return this.JobItemDropTween(icon, content);
                    }

                    case DropBehaviour.DropFromDecor:
                    {
                        return this.DecorDropTween(icon, content);
                    }

                    default:
                    {
                        return this.BounceValueTween(icon, content);
                    }
                }
            }
        }

        /// <summary>
        /// Lands within half a cell of the icon's current spot, four units above the terrain there,
        /// with four bounces.
        /// </summary>
        private IEnumerator DecorDropTween(UIWorldObject icon, DropContent content)
        {
            Vector3 toPosition = icon.transform.position + UnityEngine.Random.insideUnitSphere * CityBuilder.Managers.GridManager.CellSize * 0.5f;
            toPosition.y = TerrainManager.StaticHeight(toPosition) + 4.0f;
            
            yield return this.BounceTween(icon, LiveValue.Create(toPosition), 4);
        }

        /// <summary>
        /// Chooses the landing spot among the cells around the building. A cell qualifies if a
        /// placing road is registered on it or GridOperations.TestCell accepts it. The cell with
        /// the fewest tracked icons wins, and ties go to the one whose point is nearest the camera.
        /// </summary>
        protected IEnumerator BounceValueTween(UIWorldObject icon, DropContent content)
        {
            Vector3 cameraPos = UnityEngine.Camera.main.transform.position;

            SceneRoadBuilder sceneRoadBuilder = BRARIMEX.ServiceLocation.Services.Get<SceneRoadBuilder>();
            List<GridCell> cells = new List<GridCell>();
            cells.AddRange(this.buildingControl.BuildingObject.BuildingMovementResult.CellsAround);

            int foundInstCount = int.MaxValue;
            GridCell foundCell = null;
            IPlacingRoad foundRoad = null;
            float dirSqr = float.MaxValue;
            Vector3 foundPoint = Vector3.zero;

            for(int i=0; i<cells.Count; ++i)
            {
                GridCell cell = cells[i];
                Vector2 key = new Vector2(cell.X, cell.Y);

                IPlacingRoad placingRoad;

                // The empty branch only means the cell is accepted; any other cell is skipped by
                // the continue below.
                if(sceneRoadBuilder.placingRoads.TryGetValue(cell, out placingRoad) || GridOperations.TestCell(cell))
                {
                }
                else
                {
                    continue;
                }

                // A road cell is compared by the road's centre point, and any other cell by its
                // pivot.
                Vector3 testPoint = placingRoad != null ? placingRoad.BuildingMovementResult.CenterPoint : cell.Pivot;

                HashSet<GameObject> objs;
                cellTrack.keyToObjects.TryGetValue(key, out objs);

                bool isFound = false;
                int instCount = (objs != null ? objs.Count : 0);
                
                // Example: cells holding 2, 0 and 0 icons. The first is taken because 2 is less
                // than int.MaxValue, then the second replaces it with 0. The third replaces it
                // only if it is closer to the camera.
                if(instCount < foundInstCount)
                {
                    isFound = true;
                }
                else if(instCount == foundInstCount)
                {
                    isFound = (cameraPos - testPoint).sqrMagnitude < dirSqr; 
                }

                if(!isFound)
                {
                    continue;
                }

                foundCell = cell;
                foundRoad = placingRoad;
                foundInstCount = instCount;
                foundPoint = testPoint;
                dirSqr = (cameraPos - foundPoint).sqrMagnitude;
            }

            Vector3 toPositionBias;

            if(foundCell != null)
            {
                Vector3 targetPoint;

                // A random offset of up to half the road span, or half the cell size, on x and z
                // keeps icons on the same cell from stacking exactly.
                if(foundRoad != null)
                {
                    targetPoint = foundRoad.BuildingMovementResult.CenterPoint;
                    targetPoint.x += foundRoad.SpaceX * UnityEngine.Random.Range(0.0f, 0.5f);
                    targetPoint.z += foundRoad.SpaceY * UnityEngine.Random.Range(0.0f, 0.5f);
                }
                else
                {
                    var cellSize = BRARIMEX.ServiceLocation.Services.Get<CityBuilder.Managers.GridManager>().cellSize;
                    targetPoint = foundCell.Pivot;

                    targetPoint.x += cellSize * UnityEngine.Random.Range(0.0f, 0.5f);
                    targetPoint.z += cellSize * UnityEngine.Random.Range(0.0f, 0.5f);
                }
                
                toPositionBias = targetPoint - icon.transform.position;
                Vector2 foundKey = new Vector2(foundCell.X, foundCell.Y);

                // Registering the icon raises that cell's count, so the next icon prefers another
                // cell until this one is collected.
                cellTrack.Add(foundKey, icon.gameObject);
            }
            else
            {
                // When no cell qualifies, the icon goes to a ring around the building. For
                // example, extents (3, 5, 2) give a radius of max(3, 5) + 2 = 7, and the direction
                // comes from GetContentAngle.
                Bounds bounds = this.buildingControl.GetBounds();

                Vector3 extents = bounds.extents;
                float expandSize = Mathf.Max(extents.x, extents.y) + 2.0f;

                float angle = GetContentAngle(content.Type) * Mathf.Deg2Rad;
                
                toPositionBias = new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle)) * expandSize;
            }

            Vector3 toPosition = icon.transform.position + toPositionBias;
            // Adds the terrain height plus four to the current y value before the bounce toward
            // that point.
            toPosition.y += TerrainManager.StaticHeight(toPosition) + 4.0f;

            yield return this.BounceTween(icon, LiveValue.Create(toPosition), 4);
        }

        /// <summary>
        /// Same selection shape as BounceValueTween, but the only candidate is the cell under the
        /// building's centre.
        /// </summary>
        protected IEnumerator JobItemDropTween(UIWorldObject icon, DropContent content)
        {
            Vector3 cameraPos = UnityEngine.Camera.main.transform.position;

            SceneRoadBuilder sceneRoadBuilder = BRARIMEX.ServiceLocation.Services.Get<SceneRoadBuilder>();
            List<GridCell> cells = new List<GridCell>();
            cells.Add(GridCell.FromPosition(this.buildingControl.BuildingObject.BuildingMovementResult.CenterPoint));

            int foundInstCount = int.MaxValue;
            GridCell foundCell = null;
            IPlacingRoad foundRoad = null;
            float dirSqr = float.MaxValue;
            Vector3 foundPoint = Vector3.zero;

            for(int i = 0; i < cells.Count; ++i)
            {
                GridCell cell = cells[i];
                Vector2 key = new Vector2(cell.X, cell.Y);

                IPlacingRoad placingRoad;

                if(sceneRoadBuilder.placingRoads.TryGetValue(cell, out placingRoad) || GridOperations.TestCell(cell))
                {
                }
                else
                {
                    continue;
                }

                Vector3 testPoint = placingRoad != null ? placingRoad.BuildingMovementResult.CenterPoint : cell.Pivot;

                HashSet<GameObject> objs;
                cellTrack.keyToObjects.TryGetValue(key, out objs);

                bool isFound = false;
                int instCount = (objs != null ? objs.Count : 0);

                if(instCount < foundInstCount)
                {
                    isFound = true;
                }
                else if(instCount == foundInstCount)
                {
                    isFound = (cameraPos - testPoint).sqrMagnitude < dirSqr;
                }

                if(!isFound)
                {
                    continue;
                }

                foundRoad = placingRoad;
                foundInstCount = instCount;
                foundPoint = testPoint;
                dirSqr = (cameraPos - foundPoint).sqrMagnitude;
            }
            // Set after the loop from the building centre, independently of the loop's result. The
            // loop's effect is whether foundRoad holds a road.
            foundCell = GridCell.FromPosition(this.buildingControl.BuildingObject.BuildingMovementResult.CenterPoint);

            Vector3 toPositionBias;

            if(foundCell != null)
            {
                Vector3 targetPoint;

                // With a road, the icon goes to the road centre. Otherwise it goes five units from
                // the camera's view point toward the camera and five units to the camera's right,
                // at the view point's height.
                if(foundRoad != null)
                {
                    targetPoint = foundRoad.BuildingMovementResult.CenterPoint;
                }
                else
                {
                    targetPoint = CameraControl.Mono.GetViewPoint();
                    float height = targetPoint.y;
                    targetPoint = targetPoint + (CameraControl.Mono.transform.position - targetPoint).normalized * 5f;
                    targetPoint = targetPoint + CameraControl.Mono.transform.right.normalized * 5f;
                    targetPoint.y = height;
                }

                toPositionBias = targetPoint - icon.transform.position;
                Vector2 foundKey = new Vector2(foundCell.X, foundCell.Y);

                cellTrack.Add(foundKey, icon.gameObject);
            }
            else
            {
                Bounds bounds = this.buildingControl.GetBounds();

                Vector3 extents = bounds.extents;
                
                float expandSize = Mathf.Max(extents.x, extents.y) + 2.0f;

                float angle = GetContentAngle(content.Type) * Mathf.Deg2Rad;

                toPositionBias = new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle)) * expandSize;
            }

            Vector3 toPosition = icon.transform.position + toPositionBias;
            toPosition.y += TerrainManager.StaticHeight(toPosition) + 4.0f;

            yield return this.BounceTween(icon, LiveValue.Create(toPosition), 4);                        
        }

        /// <summary>
        /// Moves the icon along a straight horizontal line toward toPosition. Its height first
        /// rises by a quarter of the vertical gap with sine ease-out, then falls to the target with
        /// bounce ease-out. Both phases move at 50 units per second.
        /// </summary>
        protected IEnumerator BounceTween(UIWorldObject icon, ILiveValue<Vector3> toPosition, int bounces = 4)
        {
            Timeline timeline = new Timeline() { PlayStyle = PlayStyle.Once };
            SineEase throwEase = new SineEase() { EaseMode = EasingMode.EaseOut };
            BounceEase bounceEase = new BounceEase() { EaseMode = EasingMode.EaseOut, Bounces = bounces };

            Vector3 from = icon.transform.position;
            // Example: from.y = 20 and target y = 4 give throwY = 4, throwTime = 0.08, fallTime =
            // (24 − 4) / 50 = 0.4 and a total duration of 0.48 seconds.
            float throwY = Mathf.Abs(from.y - toPosition.Value.y) * 0.25f;

            float throwTime = throwY / 50.0f;
            float fallTime = Mathf.Abs((from.y + throwY) - toPosition.Value.y) / 50.0f;
            
            timeline.Duration = throwTime + fallTime;
            timeline.Play(true);

            do
            {
                // The target is read again every frame through the live value, so the horizontal
                // path follows it if it changes.
                Vector3 now = Tween.Lerp(from, toPosition.Value, timeline.Normalized);
                if(timeline.Time < throwTime)
                {
                    // The 0.001 floor keeps the eased parameter above zero at the start of each
                    // phase.
                    float t = Mathf.Max(0.001f, Mathf.Clamp01(timeline.Time / throwTime));
                    now.y = Tween.Lerp(from.y, from.y + throwY, throwEase.Ease(t));
                }
                else
                {
                    float t = Mathf.Max(0.001f, Mathf.Clamp01((timeline.Time - throwTime) / fallTime));
                    now.y = Tween.Lerp(from.y + throwY, toPosition.Value.y, bounceEase.Ease(t));
                }

                icon.transform.position = now;

                yield return null;
            }
            while(timeline.Advance(Time.deltaTime));

            // Snaps to the exact target once the timeline ends, so any remaining frame error is
            // removed.
            icon.transform.position = toPosition.Value;
        }

        /// <summary>
        /// Older motion: spreads the icon out on x and z over a linear curve while the configured
        /// bounce curve moves y. Each tween's per-frame delta is added to the local position until
        /// both tweens report they have finished.
        /// </summary>
        protected IEnumerator LegacyValueTween(UIWorldObject icon, DropContent content)
        {
            if(bounceCurve == null)
            {
                bounceCurve = (AnimationCurve)ConfigService.MotionConfig.GetCurve("bounce");
            }

            float angle = GetContentAngle(content.Type) * Mathf.Deg2Rad;
            float x = Mathf.Cos(angle);
            float y = Mathf.Sin(angle);

            var placeTween = new VectorTween()
            {
                Animation = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f),
                From = Vector3.zero,
                To = new Vector3(y, 0.0f, x) * 10.0f
            };
            placeTween.Restart();


            var bounceTween = new FloatTween()
            {
                Animation = bounceCurve,
                From = 0.0f,
                To = 10.0f,
            };
            bounceTween.Restart();

            // Stops the icon's own Animation and turns highlighting off on this control's object
            // before moving it by hand.
            icon.GetComponent<Animation>().Stop();
            HighlightService.HighlightOff(this.gameObject);

            bool isPlaying = true;

            while(isPlaying)
            {
                isPlaying = false;
                isPlaying |= placeTween.Advance(UnityEngine.Time.deltaTime);
                isPlaying |= bounceTween.Advance(UnityEngine.Time.deltaTime);

                Vector3 pos = icon.transform.localPosition;
                pos.x += placeTween.Delta.x;
                pos.z += placeTween.Delta.z;
                pos.y += bounceTween.Delta;

                icon.transform.localPosition = pos;

                yield return null;
            }
        }

        /// <summary>
        /// Runs after a 3D item's tween. If the current collection intent is waiting for this item,
        /// it opens the finder window on a collection layout. Otherwise it clears the intent. With
        /// no intent item it does nothing.
        /// </summary>
        protected IEnumerator CollectionItemTweenContinue(DropContent content)
        {
            CollectionIntent intent = IntentService.Collection;

            if(intent.Item == null)
            {
                yield break;
            }

            if(intent.Item.ItemID == content.ItemID)  // The collected itemid. is the first intent
            {
                Brineria.Game.UI.uGUI.Windows.uGUIFinderController window = WindowService.FinderController;

                // The collection of an open construction with a player building takes precedence
                // over the intent's own collection. If neither is set, the window keeps its
                // current collection.
                if(IntentService.OpenConstruction.PlayerBuilding != null)
                {
                    window.Data.Collection = IntentService.OpenConstruction.Collection;
                }
                else if(intent.Collection != null)
                {
                    window.Data.Collection = intent.Collection;
                }

                window.Layout = uGUIFinderController.LayoutType.ProfCollection;
                window.Focus();
            }
            else  // Clear the intent if it's not the first intent
            {
                intent.Clear(); // Clear Any Intent
            }
        }

		/// <summary>
		/// Returns a direction in degrees with up to 89 degrees of random spread. XP lands in 0–89,
		/// and money, coins, items and materials land in 240–329, so XP lands apart from the rest.
		/// Other types get 0.
		/// </summary>
		protected static float GetContentAngle(DropType type)
		{
			int distance = UnityEngine.Random.Range(0, 90);

			switch(type)
			{
				case DropType.XP:       return distance + 0;
				case DropType.Item:     return distance + 240;
				case DropType.Money:    return distance + 240;
				case DropType.Coins:    return distance + 240;
                case DropType.Material: return distance + 240;
                default:                return 0.0f;
			}
		}

        /// <summary>
        /// Negated comparison, so higher values sort first.
        /// </summary>
        protected static int SortContentDropOrder(DropContent x, DropContent y)
        {
            return -GetContentSortValue(x).CompareTo(GetContentSortValue(y));
        }

        /// <summary>
        /// Null content scores 0 and sorts last; a type not listed keeps the base value 1.
        /// </summary>
        protected static int GetContentSortValue(DropContent content)
        {
            if(content == null)
            {
                return 0;
            }

            int dropPacketSortValue = 1;

            switch(content.Type)
            {
                case DropType.Coins:
                    dropPacketSortValue += 1200;  // highest priority
                    break;
                case DropType.Money:
                    dropPacketSortValue += 1000;
                    break;
                case DropType.XP:
                    dropPacketSortValue += 10;
                    break;
                case DropType.Item:
                    dropPacketSortValue += 100;
                    break;
                case DropType.Material:
                    dropPacketSortValue += 500;
                    break;
            }

            return dropPacketSortValue;
        }

		#endregion
	}

}
