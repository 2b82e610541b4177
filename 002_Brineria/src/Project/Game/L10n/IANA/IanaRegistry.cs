/*
 * Parses text laid out like the IANA language subtag registry into IanaSubtag values. Lines before
 * the first "%%" are the file header and are ignored. Each later "%%" closes the current record
 * and starts a new one, and the record still open at the end is added too. Each field line is
 * split on ": " into a name and a value; known names fill the record, and an unknown name throws.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using JetBrains.Annotations;
using UnityEngine;

namespace Project.Game.L10n.IANA
{
	public class IanaRegistry
	{
		public static void Parse(string data, [NotNull] ICollection<IanaSubtag> results, System.IProgress<double> progress = null)
		{
			using(var reader = new StringReader(data))
			{
				var entity = new IanaSubtag();

				DynamicArray<TextPiece> parts = new DynamicArray<TextPiece>();
				int headers = 0;

				for(string line = reader.ReadLine(); line != null; line = reader.ReadLine())
				{
					// Reported once per line, before the line is handled.
					if(progress != null) progress.Report(reader.Progress);

					if(line == "%%")
					{
						headers++;
						if(headers == 1) continue;

						// The struct is added by value, so starting a fresh one keeps later fields
						// out of the stored record.
						results.Add(entity);
						entity = new IanaSubtag();

						continue;
					}
					
					if(headers <= 0)
					{
						// unexpected header format
						continue;
					}

					// skip additional lines
					if(line.StartsWith(" ")) continue;

					parts.Clear();

					TextPiece textPiece = new TextPiece(line);
					textPiece.Split(": ", parts);

					TextPiece name = parts.array[0];
					TextPiece value = parts.array[1];
					
					if(name.Equals("Type", StringComparison.OrdinalIgnoreCase))
					{
						entity.type = ResolveType(value);
					}
					else if(name.Equals("Deprecated", StringComparison.OrdinalIgnoreCase))
					{
						// The field's presence alone marks the subtag deprecated; its value is not
						// read.
						entity.deprecated = true;
					}
					else if(name.Equals("Preferred-Value", StringComparison.OrdinalIgnoreCase))
					{
						entity.preferred = value.ToString();
					}
					else if(name.Equals("Description", StringComparison.OrdinalIgnoreCase))
					{
						// A record with several Description lines keeps the last one.
						entity.description = value.ToString();
					}
					else if(name.Equals("Tag", StringComparison.OrdinalIgnoreCase) || name.Equals("SubTag", StringComparison.OrdinalIgnoreCase))
					{
						entity.value = value.ToString();
					}
					else if(
						name.Equals("Added", StringComparison.OrdinalIgnoreCase) ||
						name.Equals("Scope", StringComparison.OrdinalIgnoreCase) ||
						name.Equals("Prefix", StringComparison.OrdinalIgnoreCase) ||
						name.Equals("Comments", StringComparison.OrdinalIgnoreCase) ||
						name.Equals("MacroLanguage", StringComparison.OrdinalIgnoreCase) ||
						name.Equals("Suppress-Script", StringComparison.OrdinalIgnoreCase)
					){
						// Known fields that the record does not store.
						continue;
					}
					else
					{
						throw new Exception("Unknown name of property: " + name);
					}
				}

				// Text with no "%%" line yields no records.
				if(headers > 0) results.Add(entity);
			}
		}


		/// <summary>
		/// Matches case-insensitively and throws for any other type name.
		/// </summary>
		static IanaType ResolveType(TextPiece type)
		{
			if(type.Equals("language", StringComparison.OrdinalIgnoreCase))
			{
				return IanaType.Language;
			}

			if(type.Equals("extlang", StringComparison.OrdinalIgnoreCase))
			{
				return IanaType.ExtLang;
			}

			if(type.Equals("script", StringComparison.OrdinalIgnoreCase))
			{
				return IanaType.Script;
			}

			if(type.Equals("region", StringComparison.OrdinalIgnoreCase))
			{
				return IanaType.Region;
			}

			if(type.Equals("variant", StringComparison.OrdinalIgnoreCase))
			{
				return IanaType.Variant;
			}

			if(type.Equals("grandfathered", StringComparison.OrdinalIgnoreCase))
			{
				return IanaType.Grandfathered;
			}

			if(type.Equals("redundant", StringComparison.OrdinalIgnoreCase))
			{
				return IanaType.Redundant;
			}

			throw new ArgumentException("Unable to resolve type of property: " + type);
		}
	}
}
