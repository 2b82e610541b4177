/*
 * Converts a PlayerTutorial to and from a single XML element that keeps all its data in
 * attributes: a locked-contract count, completed tutorial ids and played intro names, with both
 * lists joined by ';'. Default returns one shared converter, created the first time it is used.
 */
using Brineria.Game.Xml;
using Brineria.Xml;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace Brineria.Game
{
	public class PlayerTutorialXml : XConverter<PlayerTutorial>
	{
		public PlayerTutorialXml() : this("Tutorial") {}

		public     XName            completeXName	= "complete";
		public     XName            playMovieXName	= "playedIntro";
		public     XName            lockedXName		= "lockedContracts";

		public PlayerTutorialXml(string name) : base(name) 	{ }

		protected static PlayerTutorialXml defaultConverter;
		public static   PlayerTutorialXml Default {
			get {
				return defaultConverter ?? (defaultConverter = new PlayerTutorialXml());
			}
		}

		public override PlayerTutorial ToObject(XElement xml)
		{
			PlayerTutorial o = new PlayerTutorial(null);
			o.lockedContractCount = (int?)xml.Attribute(lockedXName) ?? 0;
			// Ids go into a set, so "3;7;3" reads back as {3, 7}.
			HashSet<int> complete = o.CompleteTutorials = new HashSet<int>();

			XmlFormat.Split<int>((string)xml.Attribute(completeXName), ';', int.TryParse,
				(int x) => complete.Add(x)
			);

			// A missing attribute becomes an empty string, so ParseCSV always gets text to split.
			BRARIMEX.TextPiece value     = (BRARIMEX.TextPiece)((string)xml.Attribute(playMovieXName) ?? string.Empty);
			value.ParseCSV(";", BRARIMEX.TextPiece.TryText, o.LazyPlayedIntro);

			return o;
		}

		public override XElement ToXml(PlayerTutorial value)
		{
			if (value == null) {
				return null;
			}

            XElement xml = new XElement(XName,
				new XAttribute(lockedXName, value.lockedContractCount)
			);

			if (value.CompleteTutorials != null)
			{
				XmlFormat.Joiner joiner = new XmlFormat.Joiner(";");
				// A set has no defined order, so the ids may be written in a different order from
				// the one they were read in.
				foreach(int index in value.CompleteTutorials) {
					joiner.Write(index.ToString(CultureInfo.InvariantCulture));
				}

				// An empty set writes no attribute, which reads back as an empty set.
				if (joiner.Length > 0) {
					xml.Add(new XAttribute(completeXName, joiner.Flush()));
				}
			}

			XmlFormat.Joiner playedMovieWriter = new XmlFormat.Joiner(";");
			BRARIMEX.Collections.DynamicArray<string> playedMovie = value.LazyPlayedIntro;
			// Only the first size slots are live, and null names are skipped; the attribute is
			// still written when no names remain.
			for (int i=0; i < playedMovie.size; i++) {
                string movie = playedMovie.array[i];
                if (movie == null) {
                    continue;
                }

				playedMovieWriter.Write(movie);
			}

			xml.Add(new XAttribute(
				playMovieXName,
				playedMovieWriter.Flush()
			));

			return xml;
		}
	}
}
