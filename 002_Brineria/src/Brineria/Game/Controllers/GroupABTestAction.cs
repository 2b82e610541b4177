/*
 * Defines an A/B test action that moves the player into a user group when their level falls inside
 * a range. It does this through the app's ABService, which stores the group and emits the A/B
 * switch event.
 */
using System;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.Controllers
{
    /// <summary>
    /// Represents a command that calls into the engine to perform a specific task.
    /// </summary>
    public sealed class GroupABTestAction : ABTestAction, ICanCopy<GroupABTestAction>
    {
        public RangeInt32 level;
        public int userGroup;

        /// <summary>
        /// Executes this action
        /// </summary>
        /// <param name="gameService"></param>
        public override void Execute(GameService gameService)
        {
            // Players whose level lies outside the range are left unchanged.
            int level = gameService.Player.Level;
            if (!this.level.Contains( level ))
                return;

            // If no ABService is registered, the action does nothing.
            var service = Domain.App.GetObject<ABService>();
            if (service != null)
            {
                service.SetUserGroup( userGroup );
                service.ApplyUserGroupModifications();
            }
        }

        /// <summary>
        /// Any group action is absorbed. The one with the higher order supplies level and
        /// userGroup, and on equal order the existing values stay.
        /// </summary>
        public override bool Union(ABTestAction action)
        {
            var group = action as GroupABTestAction;
            if (group != null)
            {
                if( group.order > order )
                    Copy( group );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies only the range and group; this action's order is kept.
        /// </summary>
        public void Copy(GroupABTestAction other)
        {
            level = other.level;
            userGroup = other.userGroup;
        }
    }
}
