/*
 * Analyzer contract that inspects whole building entities one at a time.
 */
using Brineria.Game;

public interface IBuildingAnalyzer : IAnalyzer
{
    void ProcessBuilding(BuildingEntity building);
}
