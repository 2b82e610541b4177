/*
 * Keeps a table of localized texts, keyed case-insensitively, together with a language code, in a
 * lazily created shared Language that Lang and the static helpers read. A lookup that misses falls
 * back to the key itself or to a given default. Because the dictionary is not serialized, the
 * texts list mirrors it: it is filled from the dictionary just before serialization, then read
 * back into it and emptied just after.
 */
using System.Collections.Generic;
using System.Text;
using BRARIMEX;
using UnityEngine;
using BRARIMEX.Extensions;
using UnityEngine.Rendering;

namespace Brineria 
{
	//Lang
	public static class Lang 
	{
		public static bool Debug
		{
			get { return false; }
		}

		/// <summary>
		/// A missing key comes back unchanged, so an untranslated label shows its key.
		/// </summary>
		public static string GetText(string key)
		{
			return Language.Lang.GetText(key, key);
		}

		public static string GetText(string key, string defaultValue)
		{
			return Language.Lang.GetText(key, defaultValue);
		}
	}

	
	//Language
	[System.Serializable]
	public class Language : IEnumerable<KeyValuePair<string, string>>, ISerializationCallbackReceiver
	{
		[System.Serializable]
		public struct LanguageKeyValue
		{
			public string name;
			public string value;
		}

		protected static Language lang;
		public static readonly PlayerPref<int> OnlyKeys = "language_only_keys";

		[SerializeField] protected string code = "en";
		[SerializeField] protected List<LanguageKeyValue> texts;

		protected Dictionary<string, string> context;

		public Language()
		{
			context = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
		}
	
		/// <summary>
		/// Created on first read, so the getter never returns null; assigning a new value replaces
		/// the shared table for every later lookup.
		/// </summary>
		public static Language Lang
		{
			get
			{
				if(lang == null)
				{
					lang = new Language();
				}
			
				return lang;
			}
			set
			{
				lang = value;
			}
		}
		
		public static void Set(string key, string text)
		{
			Language.Lang[key] = text;
		}
		
		public static string Get(string key)
		{
			return Language.Lang[key];
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Stored in lower case, so "EN" becomes "en"; a null value throws on ToLower.
		/// </summary>
		public string Code
		{
			set
			{
				code = value.ToLower();
			}
			get
			{
				return code;
			}
		}

		public string this[string key]
		{
			get
			{
				// Returns null for a null or missing key; the extension methods turn that null
				// into their fallback.
				return key != null && context.TryGetValue(key, out string value) ? value : null;
			}

			set
			{
				context[key] = value;
			}
		}

		public void Add(KeyValuePair<string, string> keyValue)
		{
			this[keyValue.Key] = keyValue.Value;
		}

		public void Add(LanguageKeyValue keyValue)
		{
			this[keyValue.name] = keyValue.value;
		}

		/// <summary>
		/// Merges another language in: its code replaces this one's and its entries overwrite equal
		/// keys, while keys present only here stay.
		/// </summary>
		public void Populate(Language language)
		{
			if(language == null)
				return;

			code = language.code;
		
			foreach(var pair in language.context)
			{
				context[pair.Key] = pair.Value;
			}
		}

		public void Clear()
		{
			context.Clear();
		}

		public void Print()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("Language: {0}\n", Code);

			foreach(KeyValuePair<string, string> pair in this)
			{
				builder.AppendFormat("{0} = {1}\n", pair.Key, pair.Value);
			}

			Debug.Log(builder);
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return context.GetEnumerator();
		}

		public void OnBeforeSerialize()
		{
			if(texts == null)
			{
				texts = new List<LanguageKeyValue>(context.Count);
			}
			else
			{
				texts.Clear();
			}

			foreach(KeyValuePair<string, string> pair in context)
			{
				texts.Add(new LanguageKeyValue { name = pair.Key, value = pair.Value });
			}
		}

		/// <summary>
		/// Entries go through the indexer, so a later duplicate name overwrites an earlier one.
		/// </summary>
		public void OnAfterDeserialize()
		{
			if(texts.IsNullOrEmpty())
			{
				return;
			}

			if(context == null)
			{
				context = new Dictionary<string, string>(texts.Count);
			}
		
			int count = texts.Count;
			for(int i = 0; i < count; ++i)
			{
				Add(texts[i]);
			}

			texts.Clear();
		}
	}

	public static class LanguageExtensions
	{
		public static string GetText(this Language language, string key)
		{
			// A null language or a missing entry gives the key back, so "menu.play" with no
			// translation returns "menu.play".
			return language == null ? key : (language[key] ?? key);
		}

		public static string GetText(this Language language, string key, string defaultValue)
		{
			return language == null ? defaultValue : (language[key] ?? defaultValue);
		}
	}
}
