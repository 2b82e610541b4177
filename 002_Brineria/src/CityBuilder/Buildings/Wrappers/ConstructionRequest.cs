/*
 * Carries the settings for one construction pass. ExecuteSideConstructionRoutine reads state,
 * onlyBaseConstruction and height, and the other flags are only carried and printed here.
 */
using System.Linq;
using System.Text;

namespace CityBuilder.Buildings.Wrappers
{
    public class ConstructionRequest
    {
        public bool state;
        public float height;
        public bool enableRoof;
        public bool removeRoof;
        public bool animateRoofRemoval;
        public bool onlyBaseConstruction;
        public bool animate;

        /// <summary>
        /// Prints one "name value" line per field, with a trailing newline on each.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.Append("state " + state + "\n");
            sb.Append("height " + height + "\n");
            sb.Append("enableRoof " + enableRoof + "\n");
            sb.Append("removeRoof " + removeRoof + "\n");
            sb.Append("animateRoofRemoval " + animateRoofRemoval + "\n");
            sb.Append("animate " + animate + "\n");
            sb.Append("onlyBaseConstruction " + onlyBaseConstruction + "\n");

            return sb.ToString();
        }
    }
}
