/*
 * Buffers object pairs reported between ticks and hands each pair to the collision listeners as a
 * two-element array, then empties the buffer. One lazily created instance drives an endless
 * enumerator, wrapped as a cancelable promise at construction, that does this delivery each time
 * it advances.
 */
using System.Collections;
using Promises;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

public class CollisionManager
{
    protected static CollisionManager mono;
    public BRARIMEX.EventList<System.Action<object[]>> collision;
    /// <summary>
    /// Parallel buffers: index i of array1 and array2 together form one pair, so they are always
    /// added to and cleared together.
    /// </summary>
    protected DynamicArray<object> array1;
    protected DynamicArray<object> array2;

    protected ICancelablePromise collisionTicker;

    public CollisionManager()
    {
        array1 = new DynamicArray<object>();
        array2 = new DynamicArray<object>();
        collision = new BRARIMEX.EventList<System.Action<object[]>>();
        collisionTicker = PromiseHelpers.AsCancelable(CollisionDetector());
    }


    public static CollisionManager Mono
    {
        get
        {
            return mono ?? (mono = new CollisionManager());
        }
    }


    IEnumerator CollisionDetector()
    {
        while (true)
        {
            for (int i = 0; i < array1.Count; i++)
            {
                collision.Execute(new object[] { array1[i], array2[i] });
            }
            array1.Clear();
            array2.Clear();
            yield return null;
        }
    }


    /// <summary>
    /// Skips a pair already buffered in either order, compared by reference, so registering B,A
    /// after A,B adds nothing.
    /// </summary>
    public void RegisterCollision(object first, object second)
    {

        for (int i = 0; i < array1.Count; i++)
        {
            if ((array1[i] == first && array2[i] == second)||(array2[i]== first && array1[i] == second)){
                return;
            }
        }
        array1.Add(first);
        array2.Add(second);
    }
}
