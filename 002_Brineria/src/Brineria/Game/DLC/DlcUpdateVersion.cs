/*
 * Keeps the regular and forced update versions read from serialized data, storing both the raw
 * strings and the parsed semantic versions.
 */
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Serialization;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.DLC {
	public class DlcUpdateVersion : IResetable, IDeserializable, ISerializeable {
		/// <summary>
		/// True only when the update key is present and its text parses as a semantic version;
		/// without it, updateVersion should not be read.
		/// </summary>
		public bool hasUpdateVersion;
		public SemVersion updateVersion;
		
		public bool hasForceUpdateVersion;
		public SemVersion forceUpdateVersion;


		/// <summary>
		/// Serialize writes these raw strings back, so a round trip keeps the original text even
		/// when it failed to parse; null is written as an empty string.
		/// </summary>
		private string rawUpdate;
		private string rawForceUpdate;


		#region ISerializeable

		public void Serialize(IPackWriteOnly info, ISerializationContext context) {
			info["update"] = rawUpdate ?? string.Empty;
			info["force_update"] = rawForceUpdate ?? string.Empty;
		}
		
		public void Deserialize(IPackReadOnly info, ISerializationContext context) {
			hasUpdateVersion = PackUtils.Ref(info, "update", ref rawUpdate)
				&& SemVersion.TryParse(rawUpdate, out updateVersion);
			hasForceUpdateVersion = PackUtils.Ref(info, "force_update", ref rawForceUpdate)
				&& SemVersion.TryParse(rawForceUpdate, out forceUpdateVersion);

			UnityEngine.Debug.Log($"DlcUpdateVersion: parse update {hasUpdateVersion} {rawUpdate} {updateVersion}");
			UnityEngine.Debug.Log($"DlcUpdateVersion: parse force_update {hasForceUpdateVersion} {rawForceUpdate} {forceUpdateVersion}");
		}
		

		#endregion


		#region IResetable

		/// <summary>
		/// Clears the flags and raw text but leaves the parsed version fields as they were, so
		/// readers must check the has flags first.
		/// </summary>
		public void Reset() {
			hasUpdateVersion = false;
			hasForceUpdateVersion = false;

			rawUpdate = null;
			rawForceUpdate = null;
		}

		#endregion
	}
} // namespace Brineria.Game.DLC
