/*
 * RuntimeObject is the base for pooled wrappers around one scene GameObject, and Release hands the
 * wrapper back to its Pool. OnAcquire snapshots the local transforms of all descendants when an
 * Animation is present. OnReturn resets alpha, reapplies that snapshot, removes the object from
 * CameraLookThrough, pushes it to RuntimeObjectLibrary, and then fires and clears Releasing.
 * TransformState stores and reapplies one transform's local position, rotation and scale.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using Brineria;
using Brineria.Game;
using Brineria.Game.Components;
using Brineria.Game.Config;
using Brineria.Game.Events;
using Brineria.Game.UI;
using Brineria.ResourceSystem;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TextPiece = BRARIMEX.TextPiece;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Brineria.Game
{
    public abstract class RuntimeObject: IHavePool,IPoolObject
    {
        /// <summary>
        /// Cleared after every OnReturn, so subscribers must subscribe again after each
        /// acquisition.
        /// </summary>
        public event BRARIMEX.EventHandler<RuntimeObject> Releasing;
        public GameObject GameObject { get; set; }

        protected List<TransformState> savedState;
        /// <summary>
        /// With no pool set, Release does nothing.
        /// </summary>
        public virtual void Release()
        {
            if (Pool != null)
                Pool.ReturnObject(this);
        }

        public virtual void OnAcquire()
        {
            if (GameObject == null)
            {
                return;
            }


            // Only an Animation component, not an Animator, triggers the snapshot; the list is
            // reused across acquisitions.
            Animation animations = GameObject.GetComponentInChildren<Animation>();

            if( animations != null)
            {
                if( savedState != null)
                {
                    savedState.Clear();
                }else
                {
                    savedState = new List<TransformState>();
                }

                List<Transform> transforms = ListPool<Transform>.Lazy.Get();
                GameObject.GetComponentsInChildren(transforms);

                for(int i = 0; i < transforms.Count; i++)
                {
                    savedState.Add(TransformState.GetFromTransform(transforms[i]));
                }
            }
        }

        public virtual void OnReturn()
        {
            if (GameObject != null)
            {
                //make sure alpha is always reset.
                AlphaObject aO = AlphaObject.Get(GameObject);
                if (aO != null)
                {
                    aO.Reset();
                }

                AlphaComponent.Get(GameObject)?.Reset();

                // Puts back local transforms that animations may have moved since acquisition.
                if(savedState!=null)
                {
                    foreach( TransformState transState in savedState)
                    {
                        transState.Apply();
                    }
                }

                if (CameraLookThrough.Mono)
                {
                    CameraLookThrough.Mono.RemoveActive(GameObject.transform);
                }

                RuntimeObjectLibrary.Push(GameObject);
            }

            // Fired after the reset, so handlers see the object already restored.
            Releasing?.Invoke(this);
            Releasing = null;
        }

        public virtual void OnDestroy()
        {
            GameObject.Destroy();
        }

        public Pool Pool { get; set; }
    }

    public class TransformState
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        private Transform transform;

        public static TransformState GetFromTransform( Transform transform)
        {
            if( transform == null)
            {
                return null;
            }

            return new TransformState
            {
                transform = transform,
                position = transform.localPosition,
                rotation = transform.localRotation,
                scale = transform.localScale
            };
        }

        /// <summary>
        /// Writes the stored local values back to the captured transform, which must still exist.
        /// </summary>
        public void Apply()
        {
            transform.localPosition = position;
            transform.localRotation = rotation;
            transform.localScale = scale;
        }
    }
}
