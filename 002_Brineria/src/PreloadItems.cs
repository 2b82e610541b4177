/*
 * Loads the XML configuration from the local source when this component wakes.
 */
using Brineria;
using Project.Game.Configuration;
using UnityEngine;

public class PreloadItems : MonoBehaviour
{
    void Awake()
    {
		Main.LoadXml(ConfigSourceType.Local);
    }
}
