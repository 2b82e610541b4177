/*
 * Forwards analytics from the game to whichever SDK services were injected: swrve, cytera, kochava
 * and an automation report service. Inject fills these fields from the context. Kochava is wired
 * only outside the editor and outside the Amazon store. Any service left null is skipped by every
 * call. Events go only to the systems the event names. User attributes go to swrve as text, with
 * kochava referrer and attribution data added, and to cytera as typed objects. Payments go to both
 * with rewards split into currency and item lists. The two dictionaries and two arrays are reused
 * buffers, so each call overwrites what the previous one built.
 */
using System;
using System.Collections.Generic;
using Brineria.Analytics;
using Brineria.Game.IAP;
using Brineria.Game.Routing;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game {

    /// <summary>
    /// This is the central hub for all analytics.  It forwards events, user data and purchases to the configured SDKs.
    /// </summary>
	public class AnalyticsService : IInjectable, IService
    {

        #region Fields

        protected GameService                                       game;
        protected SwrveService                                      swrve;
		protected KochavaService                                    kochava;
        protected CyteraAnalyticsService                            cytera;
        protected Project.Game.Automation.AutomationReportService   automation;

        /// <summary>
        /// Text form of attributes for swrve, cleared and refilled on every User and Event call.
        /// </summary>
        protected readonly Dictionary<string, string>               jsonText        = new Dictionary<string, string>(TextKey.TextNonSensitiveASCIIEquality.Default);
        /// <summary>
        /// Typed form of attributes for cytera, cleared before each fill.
        /// </summary>
        protected readonly Dictionary<string, object>               jsonObjects     = new Dictionary<string, object>(TextKey.TextNonSensitiveASCIIEquality.Default);
        /// <summary>
        /// Filled by FillRewards and read by both Payment calls, so it must be refilled before each
        /// payment is sent.
        /// </summary>
        protected readonly DynamicArray<Brineria.Analytics.AnalyticsItem>    items           = new DynamicArray<Brineria.Analytics.AnalyticsItem>();
        protected readonly DynamicArray<Brineria.Analytics.AnalyticsItem>    currencies      = new DynamicArray<Brineria.Analytics.AnalyticsItem>();

        #endregion
        #region Methods

        public void Inject(IContext context)
        {
            context.AutoWire(ref game);
            context.AutoWire(ref swrve);
            context.AutoWire(ref cytera);
            context.AutoWire(ref automation);

            // In the editor kochava stays null, so User sends no referrer or attribution data.
            if (GameEnv.IsEditor) return;

            if (GameEnv.ApplicationStore != AppStore.Amazon)
            {
                context.AutoWire(ref kochava);
            }
        }

        /// <summary>
        /// The Conditional attribute removes calls to these methods unless DEBUG_ANALYTICS is
        /// defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_ANALYTICS")]
        static void LogAnalyticEvent(string text)
        {
        }

        [System.Diagnostics.Conditional("DEBUG_ANALYTICS")]
        static void LogAnalyticEvent(string name, Brineria.Analytics.AnalyticsPurchase value)
        {
            // Writes product and transaction details as indented lines, skipping whichever is
            // null.
            using (IndentedWriter writer = IndentedWriter.Get())
            {
                writer.WriteLine("Analytics Event: ", name);

                var product = value.product;
                if (product != null)
                {
                    writer.WriteLine("Product: ");
                    writer.Indent++;
                    writer.WriteLine("ID: ", product.ID);
                    writer.WriteLine("Price: ", product.Price);
                    writer.WriteLine("CurrencyCode: ", product.CurrencyCode);
                    writer.WriteLine("CurrencySymbol: ", product.CurrencySymbol);
                    writer.WriteLine("FormattedPrice: ", product.FormattedPrice);
                    writer.Indent--;
                }

                var transaction = value.transaction;
                if (transaction != null)
                {
                    writer.WriteLine("Transaction: ");
                    writer.Indent++;
                    writer.WriteLine("ID: ", transaction.ID);
                    writer.WriteLine("ProductID: ", transaction.ProductID);
                    writer.WriteLine("Receipt: ", transaction.Receipt);
                    writer.Indent--;
                }
            }
        }

        [System.Diagnostics.Conditional("DEBUG_ANALYTICS")]
        static void LogAnalyticEvent(string name, object attributes)
        {
            // Serializes the attributes with TinyJson only when they are not null.
            string json = attributes != null ? TinyJson.ToJson(attributes, true) : null;
        }

        /// <summary>
        /// Only swrve and cytera count; kochava and automation alone do not make this true.
        /// </summary>
        public bool HasAnySDK
        {
            get
            {
                if (swrve != null ) return true;
                if (cytera != null) return true;
                return false;
            }
        }

        /// <summary>
        /// Only swrve receives the user's years.
        /// </summary>
        public void SetUserYears( int years )
        {
            if( swrve != null ) swrve.SetUserYears( years );
        }

        public void Event(AnalyticEvent e)
        {
            // An event naming no system is dropped before any attribute conversion.
            if (e.HasAnySystem()) Event(e, e.attributes);
        }

        /// <summary>
        /// Swrve gets text values plus the Kochava referrer and attribution data when they are
        /// present; the Cytera service gets typed values instead.
        /// </summary>
        public void User(IRouteValues attributes)
        {
            attributes.PreventSystemTokens(); // must be called at top level of process to prevent recursive stack overflow issues

            if( swrve != null )
            {
                jsonText.Clear();
                attributes.ToTextDictionary(jsonText);
                if (kochava != null)
                {
                    // Referrer and attribution data are added only when kochava is present and the
                    // values are non-empty.
                    string referrerID = kochava.Referrer;
                    if (string.IsNullOrEmpty(referrerID) == false)
                    {
                        jsonText["swrve.referrer_id"] = referrerID;
                    }
                    string attrText = kochava.AttributionData;
                    if (string.IsNullOrEmpty(attrText) == false)
                    {
                        jsonText["kochava_raw_data"] = attrText;
                    }
                }
                swrve.User( jsonText );
            }

            if (cytera != null)
            {
                jsonObjects.Clear();
                ToObjectDictionary( attributes, jsonObjects );
                cytera.User( jsonObjects );
            }
        }

        /// <summary>
        /// Each system only receives the event when the event names it, using the keys "swrve",
        /// "cytera" and "automation".
        /// </summary>
        protected void Event(AnalyticEvent e, IRouteValues attributes)
        {
            string name = e.name;

            attributes.PreventSystemTokens(); // must be called at top level of process to prevent recursive stack overflow issues

            // For example, an event naming only "cytera" skips the swrve and automation branches.
            if( swrve != null && e.HasSystem("swrve") )
            {
                jsonText.Clear();
                attributes.ToTextDictionary(jsonText);
                swrve.Event( name, jsonText );
            }

            if( cytera != null && e.HasSystem("cytera") )
            {
                jsonObjects.Clear();
                ToObjectDictionary( attributes, jsonObjects );
                cytera.Event( name, jsonObjects );
            }

            if (automation != null && e.HasSystem("automation"))
            {
                automation.TrackEvent( e, attributes );
            }
        }
        
        /// <summary>
        /// We need to isolate this purchase event so we can verify revenue
        /// and not include any other analytic events via events, for instance, new Currency
        /// </summary>
        public void Payment(AnalyticsPurchase payment)
		{
			IStoreProduct product = payment.product;
			IStoreTransaction transaction = payment.transaction;

			// Rewards are converted only when swrve or cytera will receive them.
			if (HasAnySDK) FillRewards(payment.rewards);
			
			if( swrve != null )
			{
				swrve.Payment( product, transaction, currencies, items );
			}

			if( cytera != null )
			{
				cytera.Payment( product, transaction, currencies, items );
			}
        }

        /// <summary>
        /// Only swrve receives currency grants and item purchases.
        /// </summary>
        public void CurrencyGiven( string currency, double amount )
        {
            if( swrve != null ) swrve.CurrencyGiven( currency, amount );
        }

        public void Purchase(Brineria.Analytics.AnalyticsItem item, Brineria.Analytics.AnalyticsItem price)
        {
            if( swrve != null ) swrve.Purchase( item, price );
        }

        public void FlushQueue()
        {
            // Only cytera has a queue to flush.
            if(cytera != null) cytera.FlushQueue();
        }

        /// <summary>
        /// Clears both lists, then keeps only two kinds of reward. Type 255 with ID 1001 or 1002
        /// becomes an SC or HC currency entry. Type 5 becomes an item named by its ID. For example,
        /// type 255, ID 1001, count 50 becomes (SC, 50). Every other type or ID is ignored.
        /// </summary>
        protected void FillRewards(IList<GameEntityCount> rewards)
		{
			items.Clear();
			currencies.Clear();
			
			for (int i = 0, n = rewards.Count; i < n; i++)
			{
				GameEntityCount count	= rewards[i];
				GameEntity entity		= count.entity;
				int value				= count.count;
				
				switch (entity.type)
				{
					case 255:
						switch (entity.ID)
						{
							case 1001:	currencies.Add(new Brineria.Analytics.AnalyticsItem(GameTokens.SC, value)); break;
							case 1002:	currencies.Add(new Brineria.Analytics.AnalyticsItem(GameTokens.HC, value)); break;
						}
						break;
						
					case 5:
						items.Add(new Brineria.Analytics.AnalyticsItem(entity.ID.ToString(), value));
						break;
				}
			}
		}

        /// <summary>
        /// Null or empty attributes add nothing, and the dictionary is not cleared here, so callers
        /// clear it first.
        /// </summary>
        private void ToObjectDictionary( IRouteValues attributes, IDictionary<string,object> dictionary )
        {
            if (attributes == null) return;
            if (attributes.Count < 1) return;

            foreach (var key in attributes.Keys)
            {
                PackValue value = attributes[key];

                // results in non-collapsed double values which we want to preserve for analytics collection
                object valueAsObject = value.IsFractional ? (object)value.AsDouble() : value.AsObject();
                dictionary[key.value] = valueAsObject;
            }
        }

        /// <summary>
        /// Copies string pairs unchanged, overwriting keys already present.
        /// </summary>
        private void ToObjectDictionary(IDictionary<string,string> attributes, IDictionary<string,object> dictionary)
        {
            if (attributes == null) return;
            if (attributes.Count < 1) return;

            foreach (var pair in attributes)
            {
                dictionary[pair.Key] = pair.Value;
            }
        }
        #endregion
    }
}
