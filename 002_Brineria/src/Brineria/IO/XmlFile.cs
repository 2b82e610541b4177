/*
 * Reads and writes objects of type T as XML files or strings through one XmlSerializer built per
 * T. The static constructor fixes a default file named after T, and the parameterless Save and
 * Load overloads use it, so assigning DefaultPath redirects both. Failures are logged and turned
 * into a return value instead of an exception: false from Save, and the caller's fallback from the
 * Load methods.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Brineria.IO
{
	public class XmlFile<T>
	{
		public static string DefaultPath;
		public static readonly XmlSerializer DefaultSerializer;
    
		static XmlFile()
		{
			DefaultSerializer = new XmlSerializer(typeof(T));
			// In the editor the file goes under the project's data folder, and in builds under the
			// persistent data folder; a type named Settings gives .../Settings.xml.
			DefaultPath = string.Format("{0}/{1}.xml", Application.isEditor ? Application.dataPath : Application.persistentDataPath, typeof(T).Name);
		}

		public static bool Save(T obj)
		{
			return Save(obj, DefaultPath);
		}

		/// <summary>
		/// When def is omitted, [Optional] supplies default(T), so a missing or unreadable file
		/// yields null for reference types.
		/// </summary>
		public static T Load([Optional]T def)
		{
			return Load(DefaultPath, def);
		}
    
		public static T Load(string filename, [Optional] T def)
		{
			try
			{
				using(StreamReader reader = new StreamReader(filename))
				{
					return (T)DefaultSerializer.Deserialize(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));
				}
			}
			catch(Exception e)
			{
				Debug.LogException(e);

				return def;
			}
		}

		public static T LoadText(string text, [Optional] T def)
		{
			try
			{
				using(MemoryStream memStream = new MemoryStream())
				{
					using(StreamWriter writer = new StreamWriter(memStream))
					{
						writer.Write(text);
						writer.Flush();

						memStream.Position = 0;

						using(StreamReader reader = new StreamReader(memStream))
						{
							return (T)DefaultSerializer.Deserialize(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));
						}

					}
				}
			}
			catch(Exception e)
			{
				Debug.LogException(e);

				return def;
			}
		}

		public static bool Save(T obj, string filename)
		{
			try
			{
				using(StreamWriter stream = new StreamWriter(filename))
				{
					DefaultSerializer.Serialize(stream, obj);
				}

				return true;
			}
			catch(Exception e)
			{
				Debug.LogException(e);

				return false;
			}
		}
	}
}
