/*
 * Picks a key at random, with probability proportional to its weight, for float or int weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX;

public static class KeyValuePairExtensions
{
    public static T GetCumulativeRandom<T>(this IEnumerable<KeyValuePair<T,float>> pPair)
    {
        var rnd = BRARIMEXMath.Random;
        // ToDictionary throws on duplicate keys. The draw is scaled by the total, so weights A = 1
        // and B = 3 give sum 4: a scaled draw below 1 picks A, otherwise B.
        var elementDict = pPair.ToDictionary(pair => pair.Key, pair => pair.Value);
        var sum = elementDict.GetSum(item => item.Value);
        var result = (float)rnd.NextDouble();
        var curvalue = 0f;
        foreach (var pair in elementDict)
        {
            curvalue += pair.Value;
            if (result*sum < curvalue)
                return pair.Key;
        }
                
        return default(T);
    }

    public static T GetCumulativeRandom<T>(this IEnumerable<KeyValuePair<T,int>> pPair)
    {
        var elementDict = pPair.ToDictionary(pair => pair.Key, pair => pair.Value);
        
        var totalWeight = elementDict.GetSum(item => item.Value);
        var rnd = BRARIMEXMath.Random;
        // Cumulative walk: with A = 2 and B = 3, a draw below 2 picks A, and a draw from 2 up to
        // below 5 picks B. A draw that is not below the running total returns default(T).
        var randomWeightValue = rnd.Next(totalWeight);
        var curvalue = 0;
        foreach (var pair in elementDict)
        {
            curvalue += pair.Value;
            if (randomWeightValue < curvalue)
                return pair.Key;
        }

        return default(T);
    }
}
