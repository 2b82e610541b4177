/*
 * Tracks one outfit texture loaded through the resource system. It subscribes to the resource at
 * the entity's path, and on each notification stores the texture and marks it ready but not
 * applied, so NpcOutfitter applies it again. A null entity gives an empty texture that is ready at
 * once.
 */
using System;
using Brineria.Game.AI;
using Brineria.ResourceSystem;
using UnityEngine;

[Serializable]
public class OutfitTexture : Brineria.ResourceSystem.IReference<Brineria.ResourceSystem.IResourceInfo>
{
    public bool hasColorOverride;
    public bool isReady;
    public bool applied;
    protected GameAsset resource;
    public OutfitTextureType textureType;
    public Color color;

    public OutfitTexture(OutfitTextureEntity entity)
    {
        if (entity == null)
        {
            Texture = null;
            isReady = true;
        }
        else
        {
            string path = entity.path;

            resource = GameResources.RequireByPath(path);
            resource.Subscribe(this);
        }
    }

    public Texture2D Texture
    {
        get;
        protected set;
    }

    /// <summary>
    /// A second call does nothing, because resource is cleared on the first.
    /// </summary>
    public void Release()
    {
        if (resource == null)
            return;

        resource.Unsubscribe(this);
        resource = null;
    }

    public void Notify(Brineria.ResourceSystem.IResourceInfo source)
    {
        switch (source.Status)
        {
            case ResourceStatus.Void:
                break;
            case ResourceStatus.Success:
            // An error status also marks the texture ready, holding whatever AsTexture2D returns.
            case ResourceStatus.Error:
                Texture = source.AsTexture2D();
                isReady = true;
                applied = false;
                break;
            case ResourceStatus.Dispose:
                Release();
                break;
        }
    }
}
