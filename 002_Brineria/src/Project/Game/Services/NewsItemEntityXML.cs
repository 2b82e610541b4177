/*
 * Builds news items and their links from XML attributes, and decides whether their platform lists
 * match the running Unity player. NewsItemEntityXML reads scalar attributes with defaults, turns
 * second-based dates into DateTime values, parses comma-separated platform IDs and hands the links
 * element to NewsLinkXml; both converters share ParsePlatforms. The extension methods choose the
 * first link whose platforms match, and treat an empty list as matching everywhere. The comparer
 * puts the latest start date first.
 */
using System;
using System.Collections.Generic;
using Brineria;
using Brineria.Data;
using Brineria.Xml;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Collections;
using System.Web;
using System.Xml.Linq;
using BRARIMEX.Extensions;
using UnityEngine;

namespace Project.Game.Services
{
	public class NewsItemEntityXML : XConverter<NewsItemEntity>, IComparer<NewsItemEntity>
	{
		public XName xID			= "id";
		public XName xTitle			= "title";
		public XName xDescription	= "text";
		public XName xDate			= "date";
		public XName xDateEnd		= "date_end";
		public XName xAsset			= "image_name";
		public XName xForce			= "force";
		public XName xActive		= "is_active";
		public XName xPlatformIDs	= "platform_ids";
		public XName xLinks			= "links";
		public XName xCountry		= "country";
		public XName xExcludeCountry= "country_disabled";
		public XName xForceEnd		= "force_end";

		public NewsItemEntityXML() : base("new") { }

		public override NewsItemEntity ToObject(XElement xml)
		{
			// A missing image attribute becomes an empty string rather than null.
			string uri = (string)xml.Attribute(xAsset) ?? string.Empty;

			// Missing values fall back to id 0 and false flags. Title and description have HTML
			// entities decoded.
			NewsItemEntity newsEntity = new NewsItemEntity
			{
				id			= xml.Attribute(xID).AsInt()		?? 0,
				title		= HttpUtility.HtmlDecode((string)xml.Attribute(xTitle) ?? String.Empty),
				description = HttpUtility.HtmlDecode((string)xml.Attribute(xDescription) ?? String.Empty),

				forced		= xml.Attribute(xForce).AsBool()	?? false,
				active		= xml.Attribute(xActive).AsBool()	?? false,
				imageUri	= uri,

				// Dates
				startDate	= GetDateTime(xml.Attribute(xDate)),
				endDate		= GetDateTime(xml.Attribute(xDateEnd)),
				forceEnd	= GetDateTime(xml.Attribute(xForceEnd))
			};

			// A fresh array is assigned to Platforms and then filled in place.
			ParsePlatforms(xml.Attribute(xPlatformIDs), newsEntity.Platforms = new DynamicArray<NewsPlatform>());
			newsEntity.Links			= ParseNewsLinks(xml.Element(xLinks));
			// Country lists are split on spaces into separate include and exclude tags.
			newsEntity.IncludeLanguages = ObjectWithTags.Parse((string)xml.Attribute(xCountry), ' ');
			newsEntity.ExcludeLanguages = ObjectWithTags.Parse((string)xml.Attribute(xExcludeCountry), ' ');

			return newsEntity;
		}

		private static DateTime GetDateTime(XAttribute xDateAttribute)
		{
			// The attribute is read as seconds. The result shifts UtcNow by the gap between that
			// value and GameTime.UnixTime(); for example, a gap of 3600 seconds gives one hour
			// after UtcNow. A missing or unparsable value gives DateTime.MaxValue, so a missing
			// end date never arrives.
			float? seconds = xDateAttribute.AsFloat();
			return seconds.HasValue ? DateTime.UtcNow + (GameTime.FromSeconds(seconds.Value) - GameTime.UnixTime()) : DateTime.MaxValue;
		}

		/// <summary>
		/// A missing attribute is parsed as empty text. IDs are separated by commas.
		/// </summary>
		public static void ParsePlatforms(XAttribute attribute, DynamicArray<NewsPlatform> buffer)
		{
			((TextPiece)((string)attribute ?? String.Empty)).ParseCSV<NewsPlatform>(',', ConvertToPlatform, buffer);
		}

		/// <summary>
		/// Integers are cast straight to NewsPlatform without a range check. Non-integer pieces
		/// yield Any and report false.
		/// </summary>
		public static bool ConvertToPlatform(TextPiece piece, out NewsPlatform value)
		{
			int intPlatform;
			if (TextPiece.TryInt32(piece, out intPlatform))
			{
				value = (NewsPlatform) intPlatform;
				return true;
			}

			value = NewsPlatform.Any;
			return false;
		}

		public static DynamicArray<NewsLink> ParseNewsLinks(XElement node)
		{
			var xml = new NewsLinkXml();
			// A null result is replaced with an empty array, so Links never holds null from this
			// path.
			return xml.ToDynamicArray(node) ?? new DynamicArray<NewsLink>();
		}

		public override XElement ToXml(NewsItemEntity value)
		{
			// This is not needed
			return null;
		}

		public int Compare(NewsItemEntity x, NewsItemEntity y)
		{
			// The comparison is negated so that later start dates sort first. For example, with x
			// starting after y, DateTime.Compare gives 1 and this returns -1, placing x before y.
			return -1 * (DateTime.Compare(x.startDate, y.startDate));
		}
	}

		/// <summary>
		/// Converts link elements named "link"; link platforms use the same comma-separated format
		/// as news items.
		/// </summary>
		public class NewsLinkXml : XConverter<NewsLink>
		{
			public NewsLinkXml()
				: this("link")
			{
			}

			public XName xID = "id";
			public XName xActionUri = "action_link";
			public XName xText = "text";
			public XName xPlatformIDs = "platform_ids";

			public NewsLinkXml(XName name) : base(name)
			{

			}

			public static char TagDelimiter = ' ';

			public override NewsLink ToObject(XElement xml)
			{
				NewsLink link = new NewsLink();
				link.id = xml.Attribute(xID).AsInt() ?? 0;

				NewsItemEntityXML.ParsePlatforms(xml.Attribute(xPlatformIDs), link.Platforms = new DynamicArray<NewsPlatform>());

				// actionUri stays null when the attribute is absent, whereas text becomes an empty
				// string.
				link.actionUri = (string)xml.Attribute(xActionUri);
				link.text = HttpUtility.HtmlDecode((string)xml.Attribute(xText) ?? String.Empty);

				return link;
			}
	}

	public class NewsLink : IHaveNewsPlatform
	{
		public int id;
		public string actionUri;
		public string text;
		public string imageUri;

		public DynamicArray<NewsPlatform> Platforms { get; set; }
	}

	public static class NewsLinksUtils
	{
		/// <summary>
		/// Returns the first link, in list order, whose platforms match the running player, or null
		/// when there are no links or none match.
		/// </summary>
		public static NewsLink GetActiveLink(this IHaveNewsLinks withNewsLinks)
		{
			if (withNewsLinks == null || withNewsLinks.Links.IsNullOrEmpty()) return null;

			var links = withNewsLinks.Links;
			for (int i = 0; i < withNewsLinks.Links.size; i++)
			{
				var link = links.array[i];
				if (link.IsPlatformSupported())
				{
					return link;
				}
			}

			return null;
		}
	}

	public static class NewsPlatformUtils
	{
		public static bool IsPlatformSupported(this IHaveNewsPlatform withPlatforms)
		{
			// A null or empty platform list counts as supported. Otherwise a single matching entry
			// is enough.
			if (withPlatforms == null || withPlatforms.Platforms.IsNullOrEmpty()) return true;

			var platforms = withPlatforms.Platforms;
			for (int i = 0; i < platforms.size; i++)
			{
				if (IsPlatformSupported(platforms.array[i]))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Several values map to the same player: Facebook and GoogleChrome both test WebGL, and
		/// Windows7 and Windows8 both test WindowsPlayer. StandAlone also accepts the macOS and
		/// Windows editors. WindowsPhone, Amazon and any unlisted value return false.
		/// </summary>
		public static bool IsPlatformSupported(NewsPlatform platform)
		{
			switch (platform)
			{
				case NewsPlatform.Any:
					return true;

				case NewsPlatform.Android:
					return Application.platform == RuntimePlatform.Android;

				case NewsPlatform.iOS:
					return Application.platform == RuntimePlatform.IPhonePlayer;

				case NewsPlatform.Facebook:
					return Application.platform == RuntimePlatform.WebGLPlayer;

				case NewsPlatform.MacOS:
					return (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXDashboardPlayer);

				case NewsPlatform.Windows7:
					return Application.platform == RuntimePlatform.WindowsPlayer;

				case NewsPlatform.StandAlone:
				{
					switch (Application.platform)
					{
						case RuntimePlatform.OSXEditor:
						case RuntimePlatform.OSXPlayer:
						case RuntimePlatform.WindowsPlayer:
						case RuntimePlatform.OSXDashboardPlayer:
						case RuntimePlatform.WindowsEditor:
						case RuntimePlatform.LinuxPlayer:
							return true;
						default:
							return false;
					}
				}
				case NewsPlatform.Windows8:
					return Application.platform == RuntimePlatform.WindowsPlayer;

				case NewsPlatform.WindowsPhone:
					return false;

				case NewsPlatform.Amazon:
					return false;

				case NewsPlatform.GoogleChrome:
					return Application.platform == RuntimePlatform.WebGLPlayer;

				case NewsPlatform.Samsung:
					var currentPlatform = Application.platform;
					return currentPlatform == RuntimePlatform.SamsungTVPlayer;
			}
			return false;
		}
	}
}
