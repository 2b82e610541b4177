/*
 * Analyzer contract for a runtime module, its raw Unity object and path.
 */
using Brineria.Game;
using System;

public interface IRuntimeModuleAnalyzer : IAnalyzer
{
    void ProcessRuntimeModule(BuildingEntity entity, RuntimeBuildingModule runtimeModule, UnityEngine.Object rawObject, string path);
}
