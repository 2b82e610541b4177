/*
 * Unity asset that holds subtag strings in separate arrays for languages, scripts, regions,
 * variants and extended languages.
 */
using UnityEngine;

namespace Project.Game.L10n.IANA
{
	public class IanaRegistryScriptable : ScriptableObject
	{
		[SerializeField]
		public string[] languages;

		[SerializeField]
		public string[] scripts;

		[SerializeField]
		public string[] regions;

		[SerializeField]
		public string[] variants;

		[SerializeField]
		public string[] extlangs;
	}
}
