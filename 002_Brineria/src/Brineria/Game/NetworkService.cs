/*
 * Decides whether an external URL may be opened, opens it through Unity, and reports the outcome
 * as a promise. CanOpenURL checks device reachability first. If Inject wired in an activity, it
 * then checks guided access and a restricted browser profile, returning the first matching error
 * fact or Fact.OK. OpenURL runs those checks and calls Application.OpenURL only when none of them
 * fails.
 */
using Brineria.MVCS;

using BRARIMEX;
using BRARIMEX.ServiceLocation;

using UnityEngine;

namespace Brineria.Game
{
    public class NetworkService : IInjectable, IService
    {
        // Fact ------------------------------------------------------------------------------------

        protected static readonly Fact ERR_GUIDED_ACCESS    = new Fact(403, "ERR_NETWORK_GUIDED_ACCESS");
        /// <summary>
        /// Both access restrictions share status 403 and differ only by key, while being offline
        /// uses 503, so callers can tell a device policy block from missing connectivity.
        /// </summary>
        protected static readonly Fact ERR_RESTRICTED_PROFILE    = new Fact(403, "ERR_NETWORK_RESTRICTED_PROFILE");
        protected static readonly Fact ERR_NO_NETWORKACCESS    = new Fact(503, "ERR_NETWORK_NO_ACCESS");

        // Members ---------------------------------------------------------------------------------

        protected INativeActivity           activity;

        // Properties ------------------------------------------------------------------------------

        public bool HasInternterAccess
        {
            get
            {
                var networkReachability = Application.internetReachability;

                // Only LAN and carrier-data reachability count as access; NotReachable falls
                // through to the default and yields false.
                switch (networkReachability)
                {
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        return true;

                    default:
                        return false;
                }
            }
        }

        // IInjectable -----------------------------------------------------------------------------

        public void Inject(IContext context)
        {
            context.AutoWire(ref activity);
        }

        // Interface -------------------------------------------------------------------------------

        public Fact CanOpenURL(string url)
        {
            if (!HasInternterAccess)
            {
                return ERR_NO_NETWORKACCESS;
            }

            // When no activity was wired in, the device policy checks are skipped and connectivity
            // alone decides the result.
            if (activity != null)
            {
                if (activity.IsGuidedAcccess)
                {
                    return ERR_GUIDED_ACCESS;
                }

                if (activity.IsRestrictedBrowserProfile)
                {
                    return ERR_RESTRICTED_PROFILE;
                }
            }

            return Fact.OK;
        }

        public IFuture OpenURL(string url)
        {
            try
            {
                // A faulty fact becomes the rejection reason, and any exception thrown while
                // checking or opening is also caught and rejected, so callers see failures only
                // through the returned promise.
                var fact    = CanOpenURL(url);
                if (fact.Faulty)
                {
                    return Promise.Reject(fact);
                }

                Application.OpenURL(url);
                return Promise.Resolve();
            }
            catch (System.Exception exception)
            {
                return Promise.Reject(exception);
            }
        }
    }
}
