/*
 * Keeps a single static library whose root object is created on first use, is inactive and
 * survives scene loads. Push parents objects under it so they become inactive in the hierarchy,
 * and after disposal pushed objects are destroyed instead.
 */
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;

/// <summary>
/// The RuntimeObjectLibrary
/// </summary>
public class RuntimeObjectLibrary : Brineria.RuntimeComponent
{
    static protected RuntimeObjectLibrary instance = new RuntimeObjectLibrary();

    public static void Push(GameObject other)
    {
        // Root is null only once the library is disposed and holds no root; this overload then
        // ignores the object.
        if (instance.Root == null) return;
        if (instance.IsDisposed)
        {
            other.Destroy();
        }
        else if (other != null)
        {
            other.transform.SetParent(instance.Root);
        }
    }

    public static void Push(Transform other)
    {
        if (instance.IsDisposed)
        {
            UnityTools.TryGameObject(other).Destroy();
        }
        else if(other != null)
        {
            other.SetParent(instance.Root);
        }
    }

    protected Transform root;
    protected Transform Root
    {
        get
        {
            if (root != null)
            {
                return root;
            }
            // After disposal, no new root is created.
            if (IsDisposed)
            {
                return null;
            }
            GameObject rootGObject = new GameObject("#RuntimeObjectLibrary");
            rootGObject.SetActive(false);
            root = rootGObject.transform;
            Object.DontDestroyOnLoad(rootGObject);

            return root;
        }
    }

    protected RuntimeObjectLibrary() : base(true) { }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            // Destroys the root along with every object parented under it.
            UnityTools.TryGameObject(root).Destroy();
        }
    }
}
