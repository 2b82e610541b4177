/*
 * Shows a row of star images whose fill reflects a fractional value. On initialize, the "STAR"
 * template is moved under an inactive "prefabs" child so it no longer renders. InitialzieStars
 * clones the template into the layout until there are enough stars, activates the first count of
 * them and deactivates the rest, and reuses the clones across calls. FillStars spreads a value
 * over the stars' active images in order.
 */
using System;
using BRARIMEX.Data;
using Brineria.Game;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;
using Brineria.UI;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using Brineria.Game.Persistence;
using Brineria.Game.UI.uGUI.Windows;
using BRARIMEX.Collections;
using BRARIMEX;

namespace Brineria.Game.UI.uGUI
{
    public class uGUIStarsController : uGUIElement
    {
        public class Linker : UILinksStore
        {
            public GameObject Star { get { return this["STAR"]; } }
            public GameObject Layout { get { return this["LAYOUT"]; } }
        }

        public readonly Linker _ = new Linker();

        /// <summary>
        /// Wraps each cloned star. The static constructor registers its factory. OnInitialize
        /// resolves the "ACTIVE" and "PASSIVE" images through a link store borrowed from
        /// UILinksStore.Lazy and returned right after.
        /// </summary>
        public class StarView : RemoteComponent
        {
            static StarView()
            {
                Factory.Initialize<StarView>(() => new StarView());
            }

            public StarView()
                : base(false)
            {
            }

            public Image activeTexture;
            public Image passiveTexture;
            protected override void OnInitialize()
            {
                base.OnInitialize();
                UILinksStore linker = UILinksStore.Lazy.Get();
                UILinks.InitLinks(linker, gameObject);
                activeTexture = linker.GetComponentByObject<Image>("ACTIVE");
                passiveTexture = linker.GetComponentByObject<Image>("PASSIVE");
                UILinksStore.Lazy.Return(linker);
            }
        }

        protected int starCount;
        protected DynamicArray<StarView> stars; 

        public int Count
        {
            get { return starCount; }
        }

        /// <summary>
        /// InitialzieStars must have run first, because it creates the stars array. Each star gets
        /// the remaining value as its fill, and the value then drops by one. For example, 2.5 over
        /// three stars gives 2.5, 1.5 and 0.5; Unity clamps fillAmount to 0..1, so they show full,
        /// full and half. Deactivated stars are included, and stars without an active image are
        /// skipped without using up any value.
        /// </summary>
        public void FillStars(float value)
        {
            Initialize();
            for (int i = 0; i < stars.size; i++)
            {
                StarView star = stars.array[i];
                if (star.activeTexture == null)
                {
                    continue;
                }
                star.activeTexture.fillAmount = value;
                value--;
            }
        }

        protected override void OnInitialize()
        {
            UILinks.InitLinks(_, gameObject);
            base.OnInitialize();
            GameObject prefabs = new GameObject("prefabs");
            prefabs.SetActive(false);
            prefabs.transform.SetParent(transform);
            GameObject star = _.Star;

            if (star != null)
            {
                // Passing false re-parents the template without keeping its world position.
                star.transform.SetParent(prefabs.transform, false);
            }
        }

        public void InitialzieStars(int count)
        {
            Initialize();
            starCount = count;
            if (stars == null)
            {
                stars = new DynamicArray<StarView>();
            }
            stars.EnsureCapacity(count);
            
            GameObject layout = _.Layout;
            // The array only grows. A smaller count later keeps the extra clones but deactivates
            // them.
            while (stars.size < count)
            {
                GameObject children = _.Star.CloneTo(layout);
                StarView star = RemoteComponents.CreateRemoteComponent<StarView>(children);
                star.Initialize();                
                stars.AddUnsafe(star);
            }

            int i = 0;
            for (; i < count; i++)
            {
                stars.array[i].GameObject.Activate(true);
            }
            for (; i < stars.size; i++)
            {
                stars.array[i].GameObject.Activate(false);
            }
        }
    }
}
