/*
 * Stores named GameObject references as a serialized list of key-value pairs, reachable by string
 * key, by list index or through IDictionary. Lookups scan the list in order and return the first
 * matching key. Setting a null or destroyed object removes the entry instead of storing it, and a
 * null key or a negative index returns this component's own GameObject. Key comparisons in the
 * interface methods are ordinal, while the public string indexer ignores case by default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

public class UIObjectLinks : MonoBehaviour, IDictionary<string, GameObject> {
    #region IDictionary<string,GameObject> implementation

    ICollection<string> IDictionary<string, GameObject>.Keys {
        // Keys and Values are new list copies, so changing them leaves the links untouched.
        get { return links != null ? links.ConvertAll(x => x.key) : new List<string>(); }
    }

    ICollection<GameObject> IDictionary<string, GameObject>.Values {
        get { return links != null ? links.ConvertAll(x => x.value) : new List<GameObject>(); }
    }

    void IDictionary<string, GameObject>.Add(string key, GameObject value) {
        // Adding a key that already exists replaces its value instead of throwing, and a null
        // value removes the key.
        Set(key, value, StringComparison.Ordinal);
    }

    bool IDictionary<string, GameObject>.ContainsKey(string key) {
        return links.Exists(x => string.Equals(key, x.key));
    }

    bool IDictionary<string, GameObject>.Remove(string key) {
        return Remove(key, StringComparison.Ordinal);
    }

    bool IDictionary<string, GameObject>.TryGetValue(string key, out GameObject value) {
        int index = -1;
        if ( links != null && links.Count > 0 ) 
        {
            index = links.FindIndex(x => x.key == key);
        }

        // The match uses ==, which is ordinal and case-sensitive, unlike the public Get's default.
        value = index < 0 ? null : links[index].value;
        return index >= 0;
    }
    #endregion

    #region ICollection<KeyValuePair<string,GameObject>> implementation

    void ICollection<KeyValuePair<string, GameObject>>.Add(KeyValuePair<string, GameObject> item) {
        Set(item.Key, item.Value, StringComparison.Ordinal);
    }

    void ICollection<KeyValuePair<string, GameObject>>.Clear() {
        links.Clear();
    }

    bool ICollection<KeyValuePair<string, GameObject>>.Contains(KeyValuePair<string, GameObject> item) {
        return links != null && !(links.FindIndex(x => x.key == item.Key && x.value == item.Value) < 0);
    }

    void ICollection<KeyValuePair<string, GameObject>>.CopyTo(KeyValuePair<string, GameObject>[] array, int arrayIndex) {
        if(links != null) {
            // Copies in list order starting at arrayIndex, with each KeyValue converting
            // implicitly to a KeyValuePair.
            for(int i=0;i<links.Count;i++)
                array[i + arrayIndex] = links[i];
        }
    }

    int ICollection<KeyValuePair<string, GameObject>>.Count {
        get { return links != null ? links.Count : 0; }
    }

    bool ICollection<KeyValuePair<string, GameObject>>.IsReadOnly {
        get { return false; }
    }

    bool ICollection<KeyValuePair<string, GameObject>>.Remove(KeyValuePair<string, GameObject> item) {
        return links.RemoveAll(x => x.key == item.Key && x.value == item.Value) > 0;
    }

    #endregion

    #region IEnumerable<KeyValuePair<string,GameObject>> implementation

    System.Collections.Generic.IEnumerator<KeyValuePair<string, GameObject>> System.Collections.Generic.IEnumerable<KeyValuePair<string, GameObject>>.GetEnumerator() {
        foreach(var link in links)
            yield return link;
    }

    #endregion

    #region IEnumerable implementation

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        foreach(var link in links)
            yield return link;
    }
    #endregion

    [Serializable]
	public struct KeyValue {
		public string key;
		public GameObject value;
		public KeyValue(string key, GameObject value) {
			this.key = key;
			this.value = value;
		}
		public static implicit operator KeyValuePair<string, GameObject>(KeyValue keyValue) {
			return new KeyValuePair<string, GameObject>(keyValue.key, keyValue.value);
		}
	}

	/// <summary>
	/// Entries in insertion order; the list stays null until the first Set with a key and a live
	/// object.
	/// </summary>
	[SerializeField, HideInInspector] protected List<KeyValue> links;
	public GameObject this[string key] {
        get { return Get(key); }
        set { Set(key, value); }
    }

    /// <summary>
    /// Looks up by list position: a negative index reads this component's GameObject, and an index
    /// past the end reads null.
    /// </summary>
    public GameObject this[int index] {
        get { return Get(index); }
		set { Set(index, value); }
	}

	public List<KeyValue> Links { get { return links; } set { links = value; } }

	public GameObject Get(int index) {
		if (index < 0)
			return gameObject;
		if (links == null || links.Count < 1)
			return null;
		if (links.Count <= index)
			return null;
		return links[index].value;
	}

	public void Set(int index, GameObject value) {
		if (links == null || links.Count <= index)
			return;
		// Assigning null or a destroyed object removes the entry at that position and shifts later
		// entries down by one.
		if (value)
		{
			var link = links[index];
			link.value = value;
			links[index] = link;
		}
		else
		{
			links.RemoveAt(index);
		}
	}

	public void Remove(int index) {
		if (links != null && links.Count > index)
			links.RemoveAt(index);
	}

    public GameObject Get(string key, [Optional, DefaultParameterValue(StringComparison.OrdinalIgnoreCase)] StringComparison comparison) {
        if (key == null) {
			return gameObject;
		}
		if (links == null) {
			return null;
		}
		// Returns the first match in list order. Keys that differ only in case can both exist
		// after ordinal Set calls, and the case-insensitive default then returns whichever comes
		// first.
		for (int i = 0, lCount = links.Count; i < lCount; i++) {
			var link = links[i];
			if (string.Equals(key, link.key, comparison)) {
				return link.value;
			}
		}
		return null;
	}

    public void Set(string key, GameObject value, [Optional, DefaultParameterValue(StringComparison.OrdinalIgnoreCase)] StringComparison comparison) {
        // Null or empty keys are ignored for both adding and removing.
        if(string.IsNullOrEmpty(key)) {
			return;
		}
		if (value) {
			if (links == null) {
				links = new List<KeyValue>(){new KeyValue(key, value)};
			} else {
				if (links.Count < 1) {
					links.Add(new KeyValue(key, value));
				} else {
					var index = links.FindIndex(x => string.Equals(key, x.key, comparison));
					if (index < 0) {
						links.Add(new KeyValue(key, value));
					} else {
						// The struct is copied out, changed and written back, because an element
						// of a list of structs cannot be changed in place.
						var link = links[index];
						link.value = value;
						links[index] = link;
					}
				}
			}
		} else if (links != null && links.Count > 0) {
			// A null or destroyed value removes only the first matching entry, while
			// Remove(string, comparison) removes every match.
			var index = links.FindIndex(x => string.Equals(key, x.key, comparison));
			if (index >= 0) {
				links.RemoveAt(index);
			}
		}
	}

    public bool Remove(string key, StringComparison comparison) {
		return links != null && links.RemoveAll(x => string.Equals(key, x.key, comparison)) > 0;
	}
}
