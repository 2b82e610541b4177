/*
 * Shows the game version in a label on repaint, but only when the UI config's debug flag is on;
 * otherwise the label is blanked.
 */
using Brineria.UI.uGUI;
using UnityEngine.UI;
using BRARIMEX.Utility;

public class uGUIVersionWidget : uGUIElement
{
	public Text versionLabel;

	protected override void OnRepaint()
	{
		base.OnRepaint();

		if(!Brineria.Game.ConfigService.UIConfig.showDebug)
		{
			versionLabel.SetText(string.Empty);
			return;
		}

		var info = Brineria.Game.GameInfo.Version;
		// Without a version name the label reads development.
		versionLabel.SetText(info.HasVersionName ? info.GetVersionName(false) : "development");
	}
}
