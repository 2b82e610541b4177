/*
 * Analyzer contract that inspects one module of a building entity.
 */
using Brineria.Game;

public interface IModuleAnalyzer : IAnalyzer
{
    void ProcessModule(BuildingEntity entity, BuildingModule module);
}
