/*
 * Inspects the point holders of each runtime module, recording holders whose local scale is not
 * approximately one and point names that occur more than once within the same module. The results
 * accumulate across all modules between Start and Clear.
 */
using System.Collections.Generic;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Extensions;
using UnityEngine;

public class ValidateHolders : IAnalyzer, IRuntimeModuleAnalyzer
{
    public List<HolderData> scaledHolders;

    public List<SameHoldersData> sameHolderNames;

    public void Start()
    {
        scaledHolders = new List<HolderData>();
        sameHolderNames = new List<SameHoldersData>();
    }

    public void End()
    {}

	public void Clear()
    {
        scaledHolders.TryClear();
        scaledHolders = null;

        sameHolderNames.TryClear();
        sameHolderNames = null;
    }

    public void ProcessRuntimeModule(BuildingEntity entity, RuntimeBuildingModule runtimeModule, Object rawObject, string path)
    {
        if (!BuildingsAnalyzer.SatisfyModule(runtimeModule.module))
        {
            return;
        }

        var names = new List<string>();

        foreach (var point in runtimeModule.module.entity.Points) 
        {
            // Only points for which the module already reports a holder are inspected.
            if (!runtimeModule.HasPointHolder(point))
            {
                continue;
            }

            var holder = runtimeModule.GetOrCreatePointHolder(point);

            if (holder == null)
            {
                continue;
            }

            //check holder scale
            if (!BRARIMEXMath.Approximately(holder.transform.localScale, Vector3.one, 1e-06f))
            {
                scaledHolders.Add(new HolderData { point = point, transform = holder.transform });
            }

            //check same holders
            string name = point.name;
            
            // Names are compared within one module only, and every repeat after the first adds an
            // entry, so a name used three times gives two entries.
            if(names.Contains(name))
            {
                sameHolderNames.Add(new SameHoldersData { name = name, module = runtimeModule });
            }
            else
            {
                names.Add(name);
            }
        }
    }

}
