/*
 * Wraps the Unity WWW constructor that sends encodedData to url with the given headers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SwrveUnity
{
    public static class CrossPlatformUtils
    {
        public static WWW MakeWWW(String url, byte[] encodedData, Dictionary<string, string> headers)
        {
            return new WWW(url, encodedData, headers);
        }
    }
}
