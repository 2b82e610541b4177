/*
 * Declares the video-ad lifecycle events and their payload: the player's ad id and the placement.
 * Each event is looked up by a slash path from a scope bound to this type with no prefix.
 */
namespace Brineria.Game {
    public class VideoAdsEvent {

        #region 0_VIDEOADS

        private static readonly MVCS.IEventScope events = MVCS.EventScopeFactory.OfType(
            typeof(VideoAdsEvent), 
            null
        );

        /// <summary>
        /// The events through SHOULD_REWARD follow one ad through init, load, display, failure and
        /// reward, going by their paths.
        /// </summary>
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_INIT = events.Require("ads/video/init");
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_DID_LOAD = events.Require("ads/video/load");
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_DID_FAIL_TO_LOAD = events.Require("ads/video/fail-load");
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_DID_APPEAR = events.Require("ads/video/appear");
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_DID_DISAPPEAR = events.Require("ads/video/disappear");
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_DID_FAIL_TO_PLAY = events.Require("ads/video/fail-to-play");
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_SHOULD_REWARD = events.Require("ads/video/should-reward");

        /// <summary>
        /// These three share the ads/video/offer path prefix, which keeps offer flow apart from
        /// playback events.
        /// </summary>
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_OFFER_TRIGGERED = events.Require("ads/video/offer-show");
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_OFFER_EXTENDED = events.Require("ads/video/offer-show-avaible");
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_OFFER_ACCEPTED = events.Require("ads/video/offer-accepted");

        /// <summary>
        /// Its path sits under ads/video beside the playback events, not under the offer prefix.
        /// </summary>
        public static readonly MVCS.EventTemplate<VideoAdsEvent> VIDEOADS_REWARD_RECEIVED = events.Require("ads/video/reward-received");
        #endregion

        /// <summary>
        /// Plain public payload fields, set by whoever emits the event.
        /// </summary>
        public string player_ads_id;
        public string placement;
    }
} // namespace Brineria.Game
