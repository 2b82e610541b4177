/*
 * Config record for a decor: an ordered list of states plus path, set and flags, with ID and
 * entity status for the shared interfaces. A state is found either by its own index field or by
 * mapping a 0..1 progress value onto its list position. Only the set name goes into the prefab
 * asset URI that is written into the resource tree.
 */
using System;
using System.Collections.Generic;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Brineria.Game.Config
{
    [Serializable]
    public class DecorEntity : IHaveEntityStatus, IRequireResources, IHaveID
    {
        public List<DecorStateEntity> states = new List<DecorStateEntity>();
        public string path;
        public string set;
        public bool fade;
        public bool persistent;

        protected Dictionary<int, IList<WaypointGroupEntity>> interactions;

        //--------------------------------------------------------------------------
        // IHaveID
        //--------------------------------------------------------------------------

        public int ID { get; set; }

        //--------------------------------------------------------------------------
        // IHaveEntityStatus
        //--------------------------------------------------------------------------

        public EntityStatus EntityStatus { get; set; }

        //--------------------------------------------------------------------------
        // DecorEntity
        //--------------------------------------------------------------------------

        public DecorStateEntity GetState(int stateIndex)
        {
            // Matches on each state's index field, not its list position, and returns the first
            // match, or null when none matches.
            for (var i = 0; i < states.Count; i++)
            {
                var state = states[i];
                if (state.index == stateIndex)
                {
                    return state;
                }
            }
            return null;
        }

        public override string ToString()
        {
            return string.Format("DecorEntity:{0} {1}", ID, path);
        }

        //--------------------------------------------------------------------------
        // IRequireResources
        //--------------------------------------------------------------------------

        public AssetUri GetPrefabPath()
        {
            return new AssetUri("decors", set, null);
        }

        public void WriteResourceTree(ResourceNode node)
        {
            // Reassigning the parameter sends the write to the child node created for this entity,
            // so the caller's node is left unchanged.
            node = node.CreateNode(this);
            node.WritePath(this.GetPrefabPath());
        }

        public DecorStateEntity GetStateByProgress(float progress)
        {
            if(states.IsNullOrEmpty()) return null;
            // Progress within 0.000001 of 1 maps to the last state, so a value like 0.9999995 does
            // not floor down to the state before it.
            if(BRARIMEXMath.Approximately(progress, 1f, 0.000001f))
            {
                return states.GetLastOrDefault();
            }
            // Progress is scaled over the last index. With 4 states, 0.5 gives floor(0.5*3)=1 and
            // 0.9 gives floor(2.7)=2.
            int idx = Mathf.FloorToInt(progress*(states.Count - 1));
            return states.GetByIndex(idx);
        }
    }
}
