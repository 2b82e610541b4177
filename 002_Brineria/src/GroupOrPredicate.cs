/*
 * Combines predicates with logical OR in insertion order, stopping at the first true. The list
 * starts empty, so an empty group evaluates to false, and RemoveLast on it throws because RemoveAt
 * receives -1. Implementing IEnumerable alongside Add lets the group be filled with
 * collection-initializer syntax.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GroupOrPredicate<T> : IEnumerable<Predicate<T>>
{
    protected List<Predicate<T>> predicates;

    public GroupOrPredicate()
    {
        predicates = new List<Predicate<T>>();
    }

    protected void Initialize()
    {
        predicates = new List<Predicate<T>>();
    }

    public void Clear()
    {
        Initialize();
    }

    public void Add(Predicate<T> newPredicate)
    {
        predicates.Add(newPredicate);
    }

    public void RemoveLast()
    {
        predicates.RemoveAt(predicates.Count - 1);
    }

    public bool Evaluate(T subject)
    {
        for (int predicateIndex = 0; predicateIndex < predicates.Count; predicateIndex++)
        {
            if (predicates[predicateIndex].Invoke(subject))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// These bind Evaluate on this instance, so the delegate reflects predicates added or cleared
    /// after the conversion.
    /// </summary>
    public static implicit operator Func<T, bool>(GroupOrPredicate<T> predic)
    {
        return new Func<T, bool>(predic.Evaluate);
    }

    public static implicit operator Predicate<T>(GroupOrPredicate<T> predic)
    {
        return new Predicate<T>(predic.Evaluate);
    }

    /// <summary>
    /// Clear swaps in a new list, so an enumerator taken earlier keeps walking the old list.
    /// Calling Add during enumeration makes the List enumerator throw.
    /// </summary>
    public IEnumerator<Predicate<T>> GetEnumerator()
    {
        return predicates.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
