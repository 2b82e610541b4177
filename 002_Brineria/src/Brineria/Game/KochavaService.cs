/*
 * Creates a Kochava component that persists across scene loads, configures it before it becomes
 * active, and turns its attribution result into an analytic event plus a short referrer string.
 * AfterPropertiesSet builds the component through CreateKochava and Setup. It then either handles
 * attribution that Kochava already holds or registers ProcessAttributionData to run when
 * attribution arrives. Referrer and AttributionData stay null until that processing happens.
 */
using System;
using System.Collections.Generic;
using Brineria.Analytics;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using UnityEngine;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
    public class KochavaService : IInitializingService, IService
    {
        protected Kochava kochava;
        protected string referrer;
        protected string attributionData;

        public KochavaService() { }

        public string Referrer
        {
            get { return referrer; }
        }

        public string AttributionData
        {
            get { return attributionData; }
        }

        public void AfterPropertiesSet(IContext context)
        {
            kochava = CreateKochava();

            attributionData = Kochava.AttributionDataStr;
            // An empty static value means attribution has not arrived yet, so processing waits for
            // the callback instead of running now.
            if(string.IsNullOrEmpty(attributionData))
            {
                Kochava.SetAttributionCallback(ProcessAttributionData);
            }
            else
            {
                ProcessAttributionData(attributionData);
            }
        }

        private void ProcessAttributionData(string data)
        {
            attributionData = data;

            new AnalyticEvent("sdks.kochava.attribution")
            {
                attributes = new RouteValuesList {
                { "data", data }
                },
                systems = new[] {
                "swrve"
                }
            }.Emit();

            // The event above is emitted even for the literal "false" payload; only the referrer
            // parsing is skipped for it.
            if (data.Equals("false")) { return; }

            // swrve compatibility
            try
            {
                // The payload must be a JSON object with network and campaign keys, e.g. network
                // "a" and campaign "b" gives referrer "a.b". Anything else throws, is logged, and
                // leaves referrer unchanged.
                var dict = (IDictionary<string, object>)SwrveMiniJSON.Json.Deserialize(data);
                referrer = $"{dict["network"]}.{dict["campaign"]}";
            }
            catch (Exception e) { Log.Exception(e); }
        }

        ////////////////////////////////////////////////////////////////

        protected Kochava CreateKochava()
        {
            var go = new GameObject("#kochava");
            GameObject.DontDestroyOnLoad(go);

            // Adding the component while the object is inactive delays its Awake and OnEnable
            // until reactivation, so Setup's values are in place before it starts.
            go.SetActive(false);

            kochava = go.AddComponent<Kochava>();
            Setup(kochava);

            go.SetActive(true);

            return kochava;
        }

        protected void Setup(Kochava instance)
        {
            instance.appCurrency = "USD";
            instance.requestAttribution = true;
            instance.sessionTracking = Kochava.KochSessionTracking.full;
            instance.kochavaAppId = GetKochavaAppID();
        }

        private static string GetKochavaAppID() => "YOUR_KOCHAVA_APP_ID";
    }
}
