/*
 * Exposes environment flags as static read-only fields that the static constructor computes once.
 * Each resolver returns a fixed value: the Live environment, a pro license, the GooglePlay store
 * and the platform text android. As a result, Develop comes out false.
 */
using UnityEngine;

namespace Brineria.Game 
{
    /// <summary>
    /// This is a user-accessible call of Game properties that are / may be
    /// usefull inside conditional compilation switches
    /// </summary>
    public static class GameEnv
    {
        public static readonly bool IsEditor;
        public static readonly bool IsProLicense;
        public static readonly bool Develop;
        public static readonly DeployEnvironment DeployEnv;
        public static readonly AppStore ApplicationStore;
        public static readonly string ApplicationPlatform;

        static GameEnv()
        {
            // DeployEnv is resolved first because Develop is derived from it.
            DeployEnv = GameEnv.ResolveDeployEnv();
            Develop = IsDevelop(DeployEnv);
            IsProLicense = GameEnv.ResolveProLicense();
            ApplicationStore = GameEnv.ResolveApplicatonStore();
            ApplicationPlatform = GameEnv.ResolveApplicationPlatform();
        }

        /// <summary>
        /// Local, Development and Integration count as development, and QA, Stage and Live do not.
        /// Any other enum value falls to default and also counts as development.
        /// </summary>
        public static bool IsDevelop(DeployEnvironment env)
        {
            switch (env)
            {
                // Sub-develop levels        
                case DeployEnvironment.Local:
                case DeployEnvironment.Development:
                case DeployEnvironment.Integration:
                    return true;

                case DeployEnvironment.QA:
                case DeployEnvironment.Stage:
                case DeployEnvironment.Live:
                    return false;

                default:
                    return true;
            }
        }

        private static DeployEnvironment ResolveDeployEnv()
        {
            return DeployEnvironment.Live;
        }

        private static bool ResolveProLicense()
        {
            return true;
        }

        private static AppStore ResolveApplicatonStore()
        {
            return AppStore.GooglePlay;
        }

        private static string ResolveApplicationPlatform()
        {
            return "android";
        }
    }
}
