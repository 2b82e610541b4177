/*
 * Top-level automation settings deserialised from packed data: time scale, termination limits,
 * quitting and the config list, with ConfigsForCycle choosing which configs a launch runs.
 */
using System.Linq;
using Brineria;
using Project.Game.BehaveAutomation.Configs;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using UnityEngine;

namespace Project.Game.BehaveAutomation.Controllers
{
    public class GameAutomation : IDeserializable
    {
        public bool enabled;

        public float? timeScale;

        public bool terminate;
        /// <summary>
        /// Unset limits become int.MaxValue when AutomationController builds the terminator.
        /// </summary>
        public int? maxTimeInSeconds;
        public int? timeoutInSeconds;

        public bool? quitAfterAutomation;

        public bool enableCycling;

        protected DynamicArray<AutomationConfig> configs = new DynamicArray<AutomationConfig>();

        /// <summary>
        /// With cycling, returns a new list of the configs whose AutomationRun equals the cycle, so
        /// runs 0, 1 and 1 with cycle 1 give two configs; without cycling, it returns the stored
        /// list itself.
        /// </summary>
        public DynamicArray<AutomationConfig> ConfigsForCycle(int cycle)
        {
            if (enableCycling)
            {
                return new DynamicArray<AutomationConfig>(configs.Where((x) => { return (x.AutomationRun == cycle); }));
            }
            
            return configs;
        }

        public void Deserialize(IPackReadOnly info, ISerializationContext context)
        {
            PackUtils.Ref(info, (PackKey)"enabled", ref enabled);
            PackUtils.Ref(info, (PackKey)"timeScale", ref timeScale);

            PackUtils.Ref(info, (PackKey)"terminate", ref terminate);
            PackUtils.Ref(info, (PackKey)"maxTimeInSeconds", ref maxTimeInSeconds);
            PackUtils.Ref(info, (PackKey)"timeoutInSeconds", ref timeoutInSeconds);
            PackUtils.Ref(info, (PackKey)"quitAfterAutomation", ref quitAfterAutomation);
            PackUtils.Ref(info, (PackKey)"enableCycling", ref enableCycling);



            context.UnpackList(info[(PackKey)"configs"], configs);
        }
    }
}
