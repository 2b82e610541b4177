/*
 * Maps resource type keys to runtime types in both directions. Each key names one Type, and each
 * Type keeps the list of keys naming it, in registration order. Submit and Remove update both
 * dictionaries together so they mirror each other, and a Type's list is removed once it empties.
 * ManifestTypesByName fixes the key to NameKey32 and provides the default table of Unity asset
 * types, filled by collection-initializer calls to Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using UnityEngine;

namespace Brineria.ResourceSystem
{
    public class ManifestTypes<TKey> : IEnumerable, IManifestTypes<TKey>
    {
        /// <summary>
        /// Used both for the key dictionary and for removing keys from per-type lists, so both
        /// agree on which keys are equal.
        /// </summary>
        protected readonly IEqualityComparer<TKey> equality;
        protected readonly Dictionary<TKey, Type> keyToType;
        /// <summary>
        /// Types compare with default equality, so a derived type has its own entry;
        /// ManifestUtility.GetPrimaryKey walks base types for that reason.
        /// </summary>
        protected readonly Dictionary<Type, DynamicArray<TKey>> typeToKeys;

        public ManifestTypes() : this(EqualityComparer<TKey>.Default)
        {}

        public ManifestTypes(IEqualityComparer<TKey> equality)
        {
            this.equality = equality;
            this.keyToType = new Dictionary<TKey, Type>(equality);
            this.typeToKeys = new Dictionary<Type, DynamicArray<TKey>>();
        }

        public bool GetType(TKey key, out Type type)
        {
            return this.keyToType.TryGetValue(key, out type);
        }

        public bool Contains(TKey key)
        {
            return this.keyToType.ContainsKey(key);
        }

        /// <summary>
        /// Hands out the stored list itself, so changing it would bypass keyToType.
        /// </summary>
        public bool GetKeys(Type type, out IList<TKey> keys)
        {
            DynamicArray<TKey> array;
            if(this.typeToKeys.TryGetValue(type, out array))
            {
                keys = array;
                return true;
            }

            keys = null;
            return false;
        }

        /// <summary>
        /// Returns the first key registered for the type, or default when the type is unknown.
        /// </summary>
        public TKey GetKey(Type type)
        {
            DynamicArray<TKey> array;
            return this.typeToKeys.TryGetValue(type, out array) ? array[0] : default(TKey);
        }

        public bool GetKey(Type type, out TKey key)
        {
            DynamicArray<TKey> array;
            if (this.typeToKeys.TryGetValue(type, out array))
            {
                key = array[0];
                return true;
            }

            key = default(TKey);
            return false;
        }

        /// <summary>
        /// With overwrite false, an existing key is left untouched and false is returned.
        /// Resubmitting the same type also returns false. Moving a key to another type first
        /// removes it from the old type's list and drops that list if it empties. Example: moving
        /// key Texture from Texture to Texture2D leaves Texture with no entry.
        /// </summary>
        public bool Submit(TKey key, Type type, bool overwrite)
        {
            Type prevType;
            DynamicArray<TKey> keys;
            if (this.keyToType.TryGetValue(key, out prevType))
            {
                if (overwrite == false)
                    return false;

                if (type == prevType)
                    return false;

                keys = this.typeToKeys[prevType];
                keys.Remove(key, this.equality);
                if (keys.size < 1)
                {
                    this.typeToKeys.Remove(prevType);
                }
            }

            this.keyToType[key] = type;

            if (this.typeToKeys.TryGetValue(type, out keys))
            {
                // AddUnique keeps a key from appearing twice in one type's list.
                keys.AddUnique(key, this.equality);
            }
            else
            {
                this.typeToKeys[type] = new DynamicArray<TKey>() { key };
            }

            return true;
        }

        public bool Remove(TKey key)
        {
            Type currType;
            if (this.keyToType.TryGetValue(key, out currType) == false)
                return false;

            this.keyToType.Remove(key);

            // Every key in keyToType is listed under its type, so this lookup finds the list.
            var keys = this.typeToKeys[currType];
            keys.Remove(key, this.equality);
            if (keys.size < 1)
            {
                this.typeToKeys.Remove(currType);
            }

            return true;
        }

        /// <summary>
        /// Lets collection initializers register types. A second entry for an existing key is
        /// ignored because overwrite is false.
        /// </summary>
        public void Add(TKey key, Type type)
        {
            this.Submit(key, type, false);
        }

        /// <summary>
        /// Yields boxed KeyValuePair&lt;TKey, Type&gt; entries from the key dictionary.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this.keyToType.GetEnumerator();
        }
    }

    public class ManifestTypesByName : ManifestTypes<NameKey32>
    {
        /// <summary>
        /// Names built from string literals; they are the keys the default table and the download
        /// priority table use.
        /// </summary>
        public static readonly NameKey32 FontType           = "Font";
        public static readonly NameKey32 MeshType           = "Mesh";
        public static readonly NameKey32 TextType           = "Text";
        public static readonly NameKey32 FlareType          = "Flare";
        public static readonly NameKey32 AudioType          = "Audio";
        public static readonly NameKey32 SceneType          = "Scene";
        public static readonly NameKey32 AvatarType         = "Avatar";
        public static readonly NameKey32 ShaderType         = "Shader";
        public static readonly NameKey32 TerrainType        = "Terrain";
        public static readonly NameKey32 CubemapType        = "Cubemap";
        public static readonly NameKey32 TextureType        = "Texture";
        public static readonly NameKey32 MaterialType       = "Material";
        public static readonly NameKey32 Texture2DType      = "Texture2D";
        public static readonly NameKey32 AnimationType      = "Animation";
        public static readonly NameKey32 GameObjectType     = "GameObject";
        public static readonly NameKey32 ScriptableObjectType = "ScriptableObject";
        public static readonly NameKey32 AnimatorControllerType = "AnimatorController";

        /// <summary>
        /// Built once at type initialization; Manifest's parameterless constructor uses this shared
        /// table.
        /// </summary>
        public static readonly ManifestTypesByName Default = CreateDefault();

        /// <summary>
        /// Keys compare with NameKey32.EqualityByKey.
        /// </summary>
        public ManifestTypesByName() : this(BRARIMEX.NameKey32.EqualityByKey.Default)
        {}

        public ManifestTypesByName(IEqualityComparer<NameKey32> equality) : base(equality)
        {

        }

        public static ManifestTypesByName CreateDefault()
        {
            // AnimatorControllerType is listed twice, and Add does not overwrite, so the key stays
            // mapped to RuntimeAnimatorController and AnimatorOverrideController gets no key here.
            // Scene maps to the SceneAsset class of this namespace.
            return new ManifestTypesByName()
            {
                { FontType, typeof(Font) },
                { MeshType, typeof(Mesh) },
                { TextType, typeof(TextAsset) },
                { FlareType, typeof(Flare) },
                { AudioType, typeof(AudioClip) },
                { SceneType, typeof(SceneAsset) },
                { AvatarType, typeof(Avatar) },
                { ShaderType, typeof(Shader) },

                { TextureType, typeof(Texture) },
                { CubemapType, typeof(Cubemap) },
                { TerrainType, typeof(TerrainData) },
                { MaterialType, typeof(Material) },
                { Texture2DType, typeof(Texture2D) },
                { GameObjectType, typeof(GameObject) },
                { AnimationType, typeof(AnimationClip) },
                { ScriptableObjectType, typeof(ScriptableObject) },
                { AnimatorControllerType, typeof(UnityEngine.RuntimeAnimatorController) },
                { AnimatorControllerType, typeof(UnityEngine.AnimatorOverrideController) },
            };
        }
    }
}
