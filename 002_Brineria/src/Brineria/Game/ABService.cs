using System;
using Brineria.Game.Events;
using Brineria.MVCS;
using Project.Game.Configuration;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
    /// <summary>
    /// Provides services for controlling A/B tests.
    /// </summary>
    public class ABService : IInjectable, IService
    {
        /// <summary>
        /// The stored group is -1 until one is assigned; InitializeUserGroup treats any negative
        /// value as unassigned.
        /// </summary>
        protected static readonly PlayerPref<int> UserGroupPref = "user-group";
        protected static readonly PlayerPref<long> UserCreationTimePref = "user-creation-time";

        /// <summary>
        /// Set by SetUserGroup and by InitializeUserGroup, and cleared only by
        /// ApplyUserGroupModifications.
        /// </summary>
        protected bool userGroupModified;

        protected ContentConfigService configService;

        /// <summary>
        /// Gets the user group assigned to the current user.
        /// </summary>
        public int GetUserGroup()
        {
            return UserGroupPref.GetValue(-1);
        }

        /// <summary>
        /// Sets the user group to the specified value.
        /// </summary>
        /// <param name="userGroup"></param>
        public void SetUserGroup(int userGroup)
        {
            UserGroupPref.Value = userGroup;
            userGroupModified = true;
        }

        /// <summary>
        /// Initializes this service with the specified context.
        /// </summary>
        /// <param name="context"></param>
        public void Inject(IContext context)
        {
            context.AutoWire(ref configService);
        }

        /// <summary>
        /// Gets whether the user group has been modified.
        /// </summary>
        public bool IsUserGroupModified
        {
            get { return userGroupModified; }
        }

        /// <summary>
        /// Applies the user group modifications.
        /// </summary>
        public void ApplyUserGroupModifications()
        {
            // The flag is cleared before the event is emitted, so a second call with no new change
            // still emits again.
            userGroupModified = false;

            int group = UserGroupPref.Value;

            using( var dest = PackFactory.Get() )
            {
                // Group 0 is reported as the control ("main") and every other group as the variant
                // ("alt").
                dest["test"] = "alt_balance";
                dest["message"] = (group==0 ? "main" : "alt");
                dest["control"] = (group==0 ? "1" : "0");
                dest["variant"] = (group==0 ? "0" : "1");
                ABTestingEvent.SWITCH.Emit(dest);
            }
        }

        /// <summary>
        /// Initializes the user's group if it hasn't been initialized yet
        /// </summary>
        /// <remarks>
        /// Must be run after the content distribution service is initialized. Specifically after the cohort configuration
        /// is available.
        /// </remarks>
        public void InitializeUserGroup()
        {
            int userGroup = UserGroupPref.GetValue(-1);
            // A stored group of 0 or more is kept, so cohort assignment runs at most once per
            // stored preference.
            if (userGroup >= 0)
                return;

            userGroupModified = true;
            // This is the wall-clock creation time in Unix seconds; it is stored and then used as
            // the key for picking the cohort.
            long creationTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            UserCreationTimePref.Value = creationTime;

            // Defensive check for editor tests
            if (configService == null)
                return;

            // Get the cohort config
            var config = configService.CreateConfigurationFlow();
            // The cohort table lives in this config, and it must be loaded before userCohorts is
            // read below.
            config.UseConfig( ContentConfigID.DynamicConfig2 );

            // Make sure we have a cohort configuration available.
            config.Run(false);

            // Defensive check for editor tests
            var cohorts = GameData.DynamicConfig.userCohorts;
            if (cohorts == null)
                return;

            // Get the cohort from the configuration
            userGroup = cohorts.GetUserType( creationTime );
            // If either editor-test return above is taken, the flag is already set but the group
            // stays -1, so the next call tries again.
            SetUserGroup( userGroup );
        }
    }
}
