/*
 * Data group binding OceanFestStep values to OceanFestStepItem renderers, adding nothing.
 */
using Brineria.Game.UI.uGUI.UIComponents;

namespace Project.Game.UI.uGUI.Windows.OceanFest
{
    public class OceanFestStepsDataGroup : ConstDataGroup<OceanFestStepItem, OceanFestStep>
    {

    }
}
