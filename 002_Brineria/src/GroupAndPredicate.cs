/*
 * Combines predicates with logical AND in insertion order, stopping at the first false. The
 * constructor and Clear seed the list with an always-true predicate, so an empty group evaluates
 * to true. RemoveLast on a freshly cleared group removes that seed, and calling it again throws.
 */
using System;
using System.Collections.Generic;

public class GroupAndPredicate<T>
{
    protected List<Predicate<T>> predicates;

    public GroupAndPredicate()
    {
        predicates = new List<Predicate<T>>{(obj) => { return true; }};
    }

    protected void Initialize()
    {
        predicates = new List<Predicate<T>>{(obj) => { return true; }};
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
            if (!predicates[predicateIndex].Invoke(subject))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Both conversions bind Evaluate on this instance, so later Add or Clear calls change what an
    /// already converted delegate returns.
    /// </summary>
    public static implicit operator Func<T, bool>(GroupAndPredicate<T> predic)
    {
        return new Func<T, bool>(predic.Evaluate);
    }

    public static implicit operator Predicate<T>(GroupAndPredicate<T> predic)
    {
        return new Predicate<T>(predic.Evaluate);
    }
}
