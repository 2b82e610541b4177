/*
 * Analyzer contract for a decor set with its runtime modules and path.
 */
using System.Collections.Generic;
using UnityEngine;
using Brineria.Game;

public interface IDecorSetAnalyzer : IAnalyzer
{
    void ProcessDecorSet(BuildingDecorSet decorSet, List<RuntimeBuildingModule> modules, string path);
}
