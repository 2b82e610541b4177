/*
 * Reads a version number from the text after the last underscore in a GameObject's name.
 */
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.UI.uGUI
{
    [ExecuteInEditMode]
    public class uGUISymbol : MonoBehaviour
    {
        public static int GetVersion(GameObject symbol)
        {
            if (symbol == null)
                return -1;

            var name = symbol.name;

            var index = name.LastIndexOf('_');

            if (index < 0)
                return -1;

            var text = name.Substring(index + 1);

            int rst;

            // Example: "Badge_3" gives 3. A null object or a name with no underscore gives -1,
            // while unparsable text such as "Badge_x" is logged and gives 0.
            if (int.TryParse(text, out rst))
                return rst;

            Debug.LogError("Fail to parse version of symbol: " + UnityTools.GetHierarchy(symbol) + " versionText: " + text);
            return 0;
        }
    }
}
