/*
 * Shows name labels over each placed building that has an icon manager and over each of its
 * runtime decors, cloning a template text object for every label. ShowAllNames first destroys
 * existing labels, then adds one multi-line label per building listing its module object names
 * with "(Clone)" removed, plus one label per runtime decor showing its fullPath. Each label is
 * placed 0.3 units above the top centre of its target's collider bounds. HideAllNames destroys
 * every tracked label and resets the list to null.
 */
using System;
using System.Text;

using System.Collections.Generic;

using BRARIMEX;
using BRARIMEX.Utility;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;

using UnityEngine;
using UnityEngine.UI;

using Brineria.Game.UI;
using Brineria.UI;
using Brineria.UI.uGUI;

using CityBuilder.Buildings;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;


namespace Brineria.Game.UI.uGUI.Windows
{
    public class uGUIObjectNamesController : uGUIController
    {
        protected readonly Linker _ = new Linker();
        /// <summary>
        /// Null until the first label is created, and again after HideAllNames.
        /// </summary>
        protected List<Text> labels = null;

        protected override void OnInitialize()
        {
            // The controller's object is activated before links are bound and base initialization
            // runs.
            gameObject.SetActive(true);
            _.InitLinks(gameObject);
            base.OnInitialize();
        }

        public void ShowAllNames()
        {
            HideAllNames();
            Initialize();

            // One pooled builder serves every building: its length is reset after each label and
            // it is returned at the end.
            StringBuilder buffer = StringBuilderPool.Lazy.Get();
            var placed_buildings = BRARIMEX.ServiceLocation.Services.Get<IBuildingManager>().PlacedBuildings;

            foreach(IPlacingBuilding building in placed_buildings)
            {
                if(building == null)
                    continue;

                UIBuildingControl icon_manager = building.BuildingIconManager;

                if(icon_manager == null)
                    continue;

                var decors = building.PlacingWrapper.complexBuilding.modules;

                // Modules named "Wall(Clone)" and "Roof" give the text "Wall" and "Roof" on
                // separate lines.
                for(int i = 0; i < decors.Count; i++)
                    buffer.AppendLine(decors[i].GameObject.name.Replace("(Clone)", string.Empty));

                CreateLabel(icon_manager.gameObject, buffer.ToString(), Color.white);
                buffer.Length = 0;

                foreach(Decor decor in building.PlacingWrapper.complexBuilding.Decors)
                {
                    if(decor == null)
                        continue;

                    RuntimeDecor r_decor = decor.RuntimeDecor;

                    if(r_decor == null)
                        continue;

                    CreateLabel(r_decor.GameObject, r_decor.fullPath, Color.white);
                }
            }

            StringBuilderPool.Lazy.Return(buffer);
        }

        Text CreateLabel(GameObject o, string name, Color color)
        {
            // A null name falls back to the target object's name.
            if(name == null)
                name = o.name;

            // The template clone is activated, named and coloured, then parented to this
            // transform.
            GameObject label = _.ObjectNameSource.CloneTo(gameObject);
            Text label_text = label.RequireComponent<Text>();

            label_text.gameObject.SetActive(true);

            label_text.name = name + "-label";
            label_text.color = color;
            label_text.text = name;
            label_text.transform.SetParent(transform);
            // Position is set in world space from the target's collider bounds, so the label sits
            // above the target whatever its parent.
            label_text.transform.position = o.transform.GetColliderBounds(false, true).TopCenter() + Vector3.up * 0.3f;

            // Created lazily because HideAllNames sets the list back to null.
            if(labels == null)
                labels = new List<Text>();

            labels.Add(label_text);
            return label_text;
        }

        public void HideAllNames()
        {
            if(labels == null)
                return;

            foreach(Text i in labels)
                i.Destroy();

            // Dropping the list lets the next CreateLabel start a fresh one.
            labels = null;
        }

        public class Linker : UILinksStore
        {
            public GameObject ObjectNameSource { get { return this["OBJECT_NAME"]; } }
        }
    }
}
