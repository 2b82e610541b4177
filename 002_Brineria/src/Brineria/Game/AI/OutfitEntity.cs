/*
 * Defines serializable data records for NPC outfits, the textures they use, and per-outfit texture
 * settings. Outfit and texture records expose uniqueID as their ID. A texture record can add its
 * asset path to a resource tree.
 */
using System.Collections.Generic;
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows;

using UnityEngine;

using Brineria.ResourceSystem;
using UnityEngine.UI;



namespace Brineria.Game.AI
{
	[System.SerializableAttribute()]
	public class OutfitEntity : IHaveEntityStatus, IHaveTags, IHaveID {
		public string name;
		public int uniqueID;
		public int outfitBaseEntityID;
		public CreatureEquipmentEntity equipment;
		public List<OutfitTextureInfo> outfitTextureInfos;
		public bool randomizable;
		public string path;
		/// <summary>
		/// By default the idle pose is turned 200 degrees about the vertical axis.
		/// </summary>
		public UnityEngine.Vector3 idleEuler = new UnityEngine.Vector3(0f,200,0f);
		public float walkSpeed;
		public float runSpeed;
		public AssetUri uiIcon;
		public AssetUri uiModel;

		public int ID {
			get { return uniqueID; }
		}
		public EntityStatus EntityStatus { get; set; }
		public IObjectWithTags Tags { get; set; }
	}
	
	[System.SerializableAttribute()]
	public class OutfitTextureEntity : IRequireResources, IHaveID {
		public string path;
		public int uniqueID;
		public int textureID;
		public OutfitTextureType type;
		public bool randomizable;
		public List<int> outfitBases;
		public ObjectWithTags attributes;

		public int ID {
			get { return uniqueID; }
		}
		/// <summary>
		/// Returns the text after the last '/', so "a/b/coat" gives "coat". A path with no '/'
		/// comes back whole.
		/// </summary>
		public string ShortName {
			get {
				var split = path.Split('/');
				return split.Length >= 1 ? split[split.Length-1] : path;
			}
		}
		/// <summary>
		/// Parses the stored path into an AssetUri each time it is called.
		/// </summary>
		public AssetUri GetTexturePath() {
			return AssetUri.Parse(path);
		}
		/// <summary>
		/// Makes a child node for this texture and writes the path into that child, not into the
		/// node passed in.
		/// </summary>
		public void WriteResourceTree(ResourceNode node) {
			node = node.CreateNode(this);
			node.WritePath(this.GetTexturePath());
		}
	}
	
	public static class OutfitExtensionMethods {
    	/// <summary>
    	/// An outfit qualifies for random citizens exactly when its randomizable flag is set.
    	/// </summary>
    	public static bool CanBeRandomCitizen(this OutfitEntity outfitEntity) {
			return outfitEntity.randomizable;
        }
	}

    [System.SerializableAttribute()]
	public class OutfitTextureInfo {
		public int textureID;
		public OutfitTextureType textureType;
		/// <summary>
		/// These are tag sets attached to one texture slot of an outfit, next to its color and
		/// color mode.
		/// </summary>
		public ObjectWithTags always;
		public ObjectWithTags never;
		public Color color;
		public TextureColorMode colorType;
	}
}
