/*
 * Blackboard contract: a named dictionary of variables keyed by name, a GameObject as the property
 * bind target, and methods to add, get, read and set variables by name.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using ParadoxNotion.Serialization;
using ParadoxNotion.Serialization.FullSerializer;
using ParadoxNotion.Design;

namespace NodeCanvas.Framework
{
    /// <summary> Common for blackboards and variables</summary>
    [ParadoxNotion.Design.SpoofAOT]
    public interface IBlackboard
    {
        string name                                                             {get; set;}
        Dictionary<string, Variable> variables                                  {get; set;}
        GameObject propertiesBindTarget                                         {get;}
        
        Variable AddVariable(string varName, Type type);
        /// <summary>
        /// The ofType parameter defaults to null, so a name alone is enough.
        /// </summary>
        Variable GetVariable(string varName, Type ofType = null);
        Variable<T> GetVariable<T>(string varName);
        T GetValue<T>(string varName);
		/// <summary>
		/// SetValue takes an untyped object and returns the Variable it touched.
		/// </summary>
		Variable SetValue(string varName, object value);
		string[] GetVariableNames();
        /// <summary>
        /// An overload of GetVariableNames that is filtered by a Type.
        /// </summary>
        string[] GetVariableNames(Type ofType);
    }
}
