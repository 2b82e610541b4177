/*
 * Sends game analytics to a shared SDK instance. The constructor reads the config and sets up the
 * SDK, but only when both key and secret are non-null and the game is playing; it then creates a
 * persistent GameObject whose component reports app start, pause, resume and quit. Event and User
 * add default attributes (Swrve user id and player offline id) to the caller's dictionary before
 * sending. Payment first asks an injected store verifier, when there is one, then either records
 * the purchase or reports a failed receipt. Inject supplies the game, Swrve, verifier and locale
 * services that these paths read.
 */
using Brineria.Analytics;
using Brineria.Game;
using Brineria.Game.IAP;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using Project.Game.L10n;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using GameTokens=Brineria.Game.Routing.GameTokens;
using Object=UnityEngine.Object;
using Debug = UnityEngine.Debug;

namespace Brineria.Game
{
    /// <summary>
    /// Cytera analytics service. This class is placed here to
    /// protect from disposal between scene changes, Be careful when adding 
    /// instance data or modifying instance data values during a scene change.
    /// </summary>
    public class CyteraAnalyticsService : TinyDisposableObject, IInjectable, IService
    {
        #region Marked Types
        /// <summary>
        /// Container for the CyteraAnalytics SDK Configuration.
        /// </summary>
        public struct CyteraAnalyticsConfig
        {
            public string analyticsKey;
            public string analyticsSecret;
            public string appBundleID;
            public string appVersion;
        }

        /// <summary>
        /// SDK component interface.
        /// </summary>
        protected class CyteraComponent : MonoBehaviour
        {
            #region Instance Members
            public Cytera.ELVOFENAnalytics.ELVOFENAnalytics cyteraSDK;
            #endregion

            #region Generator Functions
            /// <summary>
            /// Outside play mode nothing is created and null is returned, which makes InitializeSDK
            /// stop before it initializes the SDK. DontDestroyOnLoad keeps the object alive across
            /// scene loads.
            /// </summary>
            public static CyteraComponent Create(string name, Cytera.ELVOFENAnalytics.ELVOFENAnalytics cyteraSDK)
            {
                if (!Application.isPlaying)
                {
                    return null;
                }

                var gameObject = new GameObject(name);
                DontDestroyOnLoad(gameObject);
                var component = gameObject.AddComponent<CyteraComponent>();
                component.cyteraSDK = cyteraSDK;
                return component;
            }
            #endregion

            #region MonoBehaviour Members
            /// <summary>
            /// Unity calls this once, before the component's first frame, so app start is logged
            /// once per created component.
            /// </summary>
            public void Start()
            {
                cyteraSDK.LogAppStart();
            }

            /// <summary>
            /// Unity passes true when the app goes to the background and false when it comes back.
            /// </summary>
            public void OnApplicationPause(bool paused)
            {
                if (paused)
                    cyteraSDK.LogAppBackground();
                else
                    cyteraSDK.LogAppForeground();
            }

            public void OnApplicationQuit()
            {
                cyteraSDK.LogAppEnd();
            }
            #endregion
        }
        #endregion //Marked Types

        #region Members
        protected GameService game;
        protected SwrveService swrve;
        protected Cytera.ELVOFENAnalytics.ELVOFENAnalytics cyteraSDK;
        protected CyteraComponent component;
        protected IStoreVerifier storeVerifier;
        protected ILocaleProvider localeProvider;
        /// <summary>
        /// Keys are matched case-insensitively. DoPayment reuses this dictionary and clears it
        /// before and after each payment, so fields from one payment never carry into the next.
        /// </summary>
        protected readonly Dictionary<string, object> jsonDataCache = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        #endregion //Members

        #region Constructor(s)
        /// <summary>
        /// SDK setup runs here, before Inject, so it depends on none of the injected services.
        /// </summary>
        public CyteraAnalyticsService()
        {
            var cyteraConfig = GetConfig();
            InitializeSDK(cyteraConfig);
        }
        #endregion //Constructor(s)

        #region IInjectable Members
        /// <summary>
        /// Injection point vor dependencies.
        /// </summary>
        /// <param name="context"></param>
        public void Inject(IContext context)
        {
            // Each AutoWire fills its field by reference from the context. The default-attribute,
            // verification and locale steps read these fields.
            context.AutoWire(ref game);
            context.AutoWire(ref swrve);
            context.AutoWire(ref storeVerifier);
            context.AutoWire(ref localeProvider);
        }
        #endregion //IInjectable

        #region ICyteraAnalyticsService Members
        /// <summary>
        /// Default attributes are written into the caller's dictionary even when the SDK is missing
        /// and nothing is sent.
        /// </summary>
        public void Event(string eventName, Dictionary<string, object> attributes)
        {
            AttachDefaultAtrributes(attributes);
            if (cyteraSDK == null)
            {
                return;
            }

            try
            {
                object tact;
                var isGA = false;

                if (attributes != null)
                {
                    // A METHOD entry chooses the send path. With METHOD "game_action", the whole
                    // dictionary goes to LogGameAction. With another string, for example
                    // "level_up", that string replaces eventName and the call becomes
                    // LogAnalyticsEventWithContext("level_up", attributes). A null dictionary
                    // sends only the name through LogEvent.
                    if (attributes.TryGetValue(CyteraTokens.METHOD, out tact))
                    {
                        isGA = tact.Equals("game_action");
                        if (tact is string)
                        {
                            eventName = tact as string;
                        }
                    }
                }

                if (isGA)
                {
                    cyteraSDK.LogGameAction(attributes);
                }
                else if (attributes == null)
                {
                    cyteraSDK.LogEvent(eventName);
                }
                else
                {
                    cyteraSDK.LogAnalyticsEventWithContext(eventName, attributes);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception while trying to send event " + eventName + " to Cytera analytics.");
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// User data is sent as a "player_info" event with context. It shares Event's default
        /// attributes and error handling.
        /// </summary>
        public void User(Dictionary<string, object> attributes)
        {
            AttachDefaultAtrributes(attributes);
            if (cyteraSDK == null)
            {
                return;
            }

            try
            {
                cyteraSDK.LogAnalyticsEventWithContext("player_info", attributes);
            }
            catch (Exception e)
            {
                Debug.LogError("Exception while trying to send USER event to Cytera analytics.");
                Debug.LogException(e);
            }
        }
        #endregion //ICyteraAnalyticsService Members

        #region IStoreAnalyticsContract Members
        /// <summary>
        /// With no verifier, the purchase is recorded at once. Otherwise it is recorded only after
        /// Verify reports success. A failed result, or an error thrown during verification, is
        /// reported as a failed receipt instead.
        /// </summary>
        public void Payment(IStoreProduct product, IStoreTransaction transaction, IList<AnalyticsItem> currencies, IList<AnalyticsItem> items)
        {
            if (storeVerifier == null)
            {
                DoPayment(product, transaction, currencies, items);
            }
            else
            {
                storeVerifier.Verify(product, transaction)
                    .Tap(result =>
                    {
                        if (result.success)
                        {
                            DoPayment(product, transaction, currencies, items);
                        }
                        else
                        {
                            NotifyVerificationFail(result);
                        }
                    })
                    .Catch(e =>
                    {
                        var result = new TransactionVerifyResult();
                        result.success = false;
                        result.name = "runtime error";
                        // The message is the exception's Message when there is one, otherwise
                        // ToString of the error, or an empty string when the error is null.
                        result.message = e is Exception ? (e as Exception).Message : (e != null ? e.ToString() : string.Empty);
                        result.transactionID = transaction.ID;
                        NotifyVerificationFail(result);
                    });
            }
        }

        /// <summary>
        /// Order matters here: first the dictionary is cleared, then the defaults are written, then
        /// the purchase fields. A key written by both steps ends up holding the purchase value.
        /// </summary>
        protected void DoPayment(IStoreProduct product, IStoreTransaction transaction, IList<AnalyticsItem> currencies, IList<AnalyticsItem> items)
        {
            jsonDataCache.Clear();
            AttachDefaultAtrributes(jsonDataCache);
            PopulateByPurchase(jsonDataCache, product, transaction, currencies, items);

            if (cyteraSDK != null)
            {
                cyteraSDK.LogAnalyticsEventWithContext("payment_action", jsonDataCache);
            }

            jsonDataCache.Clear();
        }

        /// <summary>
        /// A fresh dictionary is built with the IAP context, the failed_receipt action, the
        /// message, and the result code stored under LEVEL. No default attributes are attached.
        /// </summary>
        protected void NotifyVerificationFail(TransactionVerifyResult result)
        {
            var template = new Dictionary<string, object>();
            template[CyteraTokens.CONTEXT] = "IAP";
            template[CyteraTokens.ACTION] = "failed_receipt";
            template[CyteraTokens.MESSAGE] = result.message;
            template[CyteraTokens.LEVEL] = result.code;

            // Unlike the other senders this does not check cyteraSDK for null.
            cyteraSDK.LogGameAction(template);
        }
        #endregion //IStoreAnalyticsContract Members

        #region Methods
        /// <summary>
        /// Only asks the SDK to send its queued events, and only when the SDK was set up.
        /// </summary>
        public void FlushQueue()
        {
            if (cyteraSDK != null)
            {
                cyteraSDK.FlushAnalyticsQueue();
            }
        }

        /// <summary>
        /// Under the dispose pattern, disposing is false on the finalizer path, so Unity objects
        /// are touched only during an explicit Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            // Only the GameObject is destroyed; cyteraSDK keeps referring to the shared SDK
            // instance.
            component.TryGameObject().Destroy();
            component = null;
        }

        /// <summary>
        /// A null dictionary is ignored. A null Swrve id or missing player leaves that key
        /// unwritten, and existing keys are overwritten.
        /// </summary>
        private void AttachDefaultAtrributes(IDictionary<string, object> attributes)
        {
            if (attributes == null)
            {
                return;
            }

            if (swrve != null)
            {
                var swid = swrve.UserID;
                if (swid != null)
                {
                    attributes[CyteraTokens.SWRVE_ID] = swid;
                }
            }

            var player = game != null ? game.Player : null;
            if (player != null)
            {
                // Same player id is written again under CyteraTokens.PLAYER_ID for payments, in
                // case the two tokens differ.
                attributes[GameTokens.PLAYER_ID] = player.OfflineID;
            }
        }

        /// <summary>
        /// The price string is parsed as a double and stored negated, so "4.99" becomes -4.99. An
        /// unparsable price leaves AMOUNT_PAID unset, but the currency code is still stored
        /// whenever there is a product. LEVEL holds the player's level here.
        /// </summary>
        private void PopulateByPurchase(IDictionary<string, object> attributes, IStoreProduct product, IStoreTransaction transaction, IList<AnalyticsItem> currencies, IList<AnalyticsItem> items)
        {
            attributes[CyteraTokens.CONTEXT] = "store";
            attributes[CyteraTokens.SUBTYPE] = "consumable";
            attributes[CyteraTokens.LOCALE] = localeProvider.LanguageID;

            if (product != null)
            {
                double cost;
                if (double.TryParse(product.Price, out cost))
                {
                    attributes[CyteraTokens.AMOUNT_PAID] = -cost;
                }

                attributes[CyteraTokens.CURRENCY] = product.CurrencyCode;
            }

            PopulateByCurrencyList(attributes, currencies);

            var player = game != null ? game.Player : null;
            if (player != null)
            {
                attributes[CyteraTokens.PLAYER_ID] = player.OfflineID;
                attributes[CyteraTokens.LEVEL] = player.Level;
            }
        }

        /// <summary>
        /// Only currencies named GameTokens.HC are used. Each one formats PEARL_PACK_SIZE with its
        /// quantity and writes TYPE plus an ITEM entry with a count of 1. With several HC entries,
        /// the last one's values remain.
        /// </summary>
        private void PopulateByCurrencyList(IDictionary<string, object> attributes, IList<AnalyticsItem> currencies)
        {
            if (currencies == null)
            {
                return;
            }

            if (currencies.Count < 1)
            {
                return;
            }

            using (var routes = RouteValuesFactory.Get())
            {
                for (int i = 0, ilen = currencies.Count; i < ilen; ++i)
                {
                    var item = currencies[i];
                    if (item.name == GameTokens.HC)
                    {
                        routes[CyteraTokens.PEARL_PACK_SIZE_PARAM] = item.quantity;
                        var type = RouteUtility.Format(CyteraTokens.PEARL_PACK_SIZE, routes);
                        var itemAttributes = new Dictionary<string, object>(2);
                        itemAttributes[CyteraTokens.ITEM_ID] = type;
                        itemAttributes[CyteraTokens.ITEM_COUNT] = 1;
                        attributes[CyteraTokens.TYPE] = type;
                        attributes[CyteraTokens.ITEM] = itemAttributes;
                    }
                    // Clearing after each item stops one quantity from feeding into the next
                    // format call. The using block disposes the route values when the loop ends.
                    routes.Clear();
                }
            }
        }

        /// <summary>
        /// When the key or secret is null, cyteraSDK stays null, and the null checks in Event,
        /// User, DoPayment and FlushQueue skip sending.
        /// </summary>
        private void InitializeSDK(CyteraAnalyticsConfig config)
        {
            if (config.analyticsKey == null)
            {
                return;
            }
            if (config.analyticsSecret == null)
            {
                return;
            }

            cyteraSDK = Cytera.ELVOFENAnalytics.ELVOFENAnalytics.SharedAnalytics;
            component = CyteraComponent.Create("[ELVOFENAnalytics]", cyteraSDK);
            if (component == null)
            {
                return;
            }
            cyteraSDK.initWithAnalyticsKeySerect(component, config.analyticsKey, config.analyticsSecret);
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only when
        /// DEBUG_ANALYTICS_CYTERA is defined.
        /// </summary>
        [Conditional("DEBUG_ANALYTICS_CYTERA")]
        private static void PrintEvent(string name, string attributes)
        {
            var message = "Cytera Event: " + name + " " + attributes;
        }

        [Conditional("DEBUG_ANALYTICS_CYTERA")]
        private static void PrintEvent(string name, ICollection attributes)
        {
            var message = TinyJson.ToJson(attributes, pretty: true);
        }

        /// <summary>
        /// This keeps the configataion seperate and easilt replaceable as we increment through the builds
        /// </summary>
        /// <returns></returns>
        static CyteraAnalyticsConfig GetConfig()
        {
            // Only the key and secret are set; appBundleID and appVersion stay null.
            var config = new CyteraAnalyticsConfig
            {
                analyticsKey = "YOUR_ANALYTICS_KEY",
                analyticsSecret = "YOUR_ANALYTICS_SECRET"
            };

            return config;
        }
        #endregion //Methods
    }
}
