using Brineria.Game;
using UnityEngine;

namespace Brineria
{
	/*
	 * Initializes the native classes. Must be the first order in editor :: script execution order settings.
	 */
	public class RuntimeSetup : MonoBehaviour
	{
		public Project.Game.Configuration.ConfigSourceType source = Project.Game.Configuration.ConfigSourceType.Remote;

		public bool xml;

		public bool destroyScript;

		public bool destroyObject = true;

        public void Awake()
        {
            // The domain is set up before the XML configuration loads and before this object can
            // be destroyed.
            Brineria.MVCS.Domain.Main<GameContext>();

            // Load framework configuration.
            if (xml) Main.LoadXml(source);

            // Perform destroy operations.
            if (destroyObject)
            {
                // Destroying the object also removes this script, so destroyScript counts only
                // when destroyObject is false.
                Destroy(gameObject);
            }
            else if (destroyScript)
            {
                Destroy(this);
            }
        }
    }
}
