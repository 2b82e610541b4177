/*
 * Downloads the news feed of the latest DLC pack and turns its XML into news, banner and community
 * items. It keeps only the items that apply to this platform, locale and moment. LoadNews starts a
 * load or reuses the one held in loadPromise. StartLoadNews finds the feed URL from the current
 * locale, ConfigLoaded parses and filters the result, and TryRejectLoad or ResolveLoad settles the
 * shared promise. Ids stored by SetNewsAsViewed are compared with the loaded news to compute
 * HasAnyNewItems.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Linq;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;

using Promises;

using UnityEngine;

using Brineria;
using Brineria.ResourceSystem;
using Brineria.Game.DLC;
using Brineria.MVCS;
using Brineria.Xml;

namespace Project.Game.Services
{
    /// <summary>
    /// Banner or community entry parsed by FeaturedItemXML; NewsHubService.ParceItems makes its
    /// image path absolute.
    /// </summary>
    public class FeaturedItemEntity : IHaveTags, IHaveNewsLinks, IHaveNewsPlatform
    {
        public int id;

        /// <summary>
        /// Use for full url.
        /// This may be used by the hub (and is required when none available).
        /// </summary>
        public string imageUri;

        public int sortId;

        public string title;

        public string description;

        /// <summary>
        /// Optional : Active link.
        /// </summary>
        public string Url
        {
            get
            {
                // The link chosen by NewsLinksUtils decides the URL; with no active link the item
                // has no URL.
                var activeLink = NewsLinksUtils.GetActiveLink(this);
                return activeLink != null ? activeLink.actionUri : null;
            }
        }

        public IObjectWithTags Tags
        {
            get;
            set;
        }

        public DynamicArray<NewsPlatform> Platforms
        {
            get;
            set;
        }

        public DynamicArray<NewsLink> Links
        {
            get;
            set;
        }
    }

    public class FeaturedItemXML : XConverter<FeaturedItemEntity>, IComparer<FeaturedItemEntity>
    {
        /// <summary>
        /// Attribute and element names read from each item. They are public fields, so a caller can
        /// change them before parsing.
        /// </summary>
        public XName xID               = "id";

        public XName xAsset            = "image_name";

        public XName xSortId           = "order";

        public XName xTitle            = "title";

        public XName xDescription      = "text";
        public XName xTags             = "tags";

        public XName xPlatformIDs      = "platform_ids";

        public XName xLinks            = "links";
        ////////////////////////////////////////////////////////////////

        public static char TagDelimiter = ' ';

        public FeaturedItemXML() : this("Item")
        {

        }

        public FeaturedItemXML(XName name) : base(name)
        {
        }

        public override FeaturedItemEntity ToObject(XElement xml)
        {
            // Missing attributes become defaults: id and order become 0 and texts become empty.
            // Title and description are HTML-decoded, e.g. "Tom &amp; Jerry" becomes "Tom &
            // Jerry".
            var imageUri        = (string)xml.Attribute(xAsset) ?? string.Empty;

            var entity          = new FeaturedItemEntity() {
                id              = xml.Attribute(xID).AsInt() ?? 0,
                sortId          = xml.Attribute(xSortId).AsInt() ?? 0,
                title           = HttpUtility.HtmlDecode((string)xml.Attribute(xTitle) ?? string.Empty),
                description     = HttpUtility.HtmlDecode((string)xml.Attribute(xDescription) ?? string.Empty),
                Tags            = ObjectWithTags.Parse((string)xml.Attribute(xTags), TagDelimiter),
                imageUri        = imageUri,
            };

            // Platforms always receives a fresh array before parsing, so it is non-null even when
            // the attribute is missing.
            NewsItemEntityXML.ParsePlatforms(xml.Attribute(xPlatformIDs), entity.Platforms = new DynamicArray<NewsPlatform>());

            entity.Links    = NewsItemEntityXML.ParseNewsLinks(xml.Element(xLinks));

            return entity;
        }

        ////////////////////////////////////////////////////////////////
        // IComparer
        ////////////////////////////////////////////////////////////////
        public int Compare(FeaturedItemEntity x, FeaturedItemEntity y)
        {
            // Sorts ascending by sortId, e.g. order 2 comes before order 5.
            return x.sortId - y.sortId;
        }

        public override XElement ToXml(FeaturedItemEntity value)
        {
            return null;
        }
    }

    public class NewsItemEntity : IHaveNewsLinks, IHaveNewsPlatform
    {
        public int      id;
        public bool     forced;
        public bool     active;

        public string   title;
        public string   description;

        public DateTime startDate;
        public DateTime endDate;
        public DateTime forceEnd;

        /// <summary>
        /// Use for full url.
        /// This may be used by the hub (and is required when none available).
        /// </summary>
        public string   imageUri;

        /// <summary>
        /// Optional : cta text.
        /// </summary>
        public string button
        {
            get
            {
                var activeLink = NewsLinksUtils.GetActiveLink(this);
                return activeLink != null ? activeLink.text : null;
            }
        }

        /// <summary>
        /// Optional : Active link.
        /// </summary>
        public string   Url
        {
            get
            {
                var activeLink = NewsLinksUtils.GetActiveLink(this);
                return activeLink != null ? activeLink.actionUri : null;
            }
        }

        /// <summary>
        /// Language tags compared with the locale tag built in ConfigLoaded; an empty set places no
        /// restriction.
        /// </summary>
        public ObjectWithTags IncludeLanguages
        {
            get;
            set;
        }

        public ObjectWithTags ExcludeLanguages
        {
            get;
            set;
        }

        public DynamicArray<NewsPlatform> Platforms
        {
            get;
            set;
        }

        public DynamicArray<NewsLink> Links
        {
            get;
            set;
        }

        public bool IsForced()
        {
            // A forced item with forceEnd at MaxValue stays forced indefinitely. Any item whose
            // forceEnd is set and still ahead of the current UTC time counts as forced even when
            // forced is false.
            if (forced && forceEnd == DateTime.MaxValue)
            {
                return true;
            }

            if (forceEnd != DateTime.MaxValue  && forceEnd > DateTime.UtcNow)
            {
                return true;
            }

            return false;
        }
    }

    public class NewsHubService : IInjectable, IService
    {
        /// <summary>
        /// Results of the last parse; news is null until a load succeeds. featured and snLinks keep
        /// their previous values when a new feed lacks their block.
        /// </summary>
        public DynamicArray<NewsItemEntity>     news;
        public DynamicArray<FeaturedItemEntity> featured;
        public DynamicArray<FeaturedItemEntity> snLinks;

        private static Action has;

        public bool HasAnyNewItems
        {
            get; private set;
        }

        /// <summary>
        /// Every LoadNews caller gets this object until it is replaced, so concurrent callers wait
        /// on the same download.
        /// </summary>
        protected Deferred loadPromise;

        protected PlayerPrefSet<int> viewedNews    = "viewed_news";

        protected DateTime lastLoadTime     = DateTime.MinValue;

        protected DlcService dlcService;

        public void Inject(IContext context)
        {
            context.AutoWire(ref dlcService);
        }

        public void PreloadNews()
        {
            LoadNews().Done(() =>
            {
                // if player exists we will show messages instantly
                var player  = GameService.ActivePlayer;
                if (player != null)
                {
                    // News is shown at once only when a player is active; otherwise nothing is
                    // shown here.
                    var view    = GameService.Active.View;

                    view.MainView.TryShowNews();
                }
            });
        }

        public IPromise LoadNews(bool force = false)
        {
            // A new load starts when none exists, when forced, or when the last one began over
            // five minutes ago. For example, calls at 10:00 and 10:03 share one promise, while a
            // call at 10:06 starts a new download.
            if (loadPromise == null || force || lastLoadTime.AddMinutes(5) < DateTime.Now)
            {
                lastLoadTime = DateTime.Now;

                loadPromise = new Deferred();
                StartLoadNews();
                return loadPromise;
            }

            return loadPromise;
        }

        public void SetNewsAsViewed()
        {
            var idList  = new DynamicArray<int>();

            // Replaces the stored set with the ids of the current news, so ids from older feeds
            // are dropped from it.
            for (int i = 0; i < news.size; i++)
            {
                idList.Add(news.array[i].id);
            }

            viewedNews.SetValue(idList);
        }

        private void StartLoadNews()
        {
            var languageSrv = Context.Game.Get<LanguageService>();
            if (languageSrv == null)
            {
                TryRejectLoad("lang service is null");
                return;
            }

            // Any English variant collapses to "EN" for the pack lookup, e.g. "en" becomes "EN",
            // while "fr-FR" becomes "FR-FR". A locale missing from the pack falls back to the "EN"
            // entry.
            var locale      = languageSrv.Locale.ToUpper();
            if (locale.StartsWith("EN"))
            {
                locale      = "EN";
            }

            var lastPack    = dlcService.LatestPacks;
            if (lastPack == null)
            {
                TryRejectLoad("last dlc pack is null, try later");
                return;
            }

            DlcNewsInfo newsInfo;

            if (!lastPack.News.TryGetValue(locale, out newsInfo))
            {
                newsInfo    = lastPack.News.TryGet("EN");
            }

            var url         = lastPack.GetNewsUrl(newsInfo);

            Debug.Log("Load news from " + url);

            if (url == null)
            {
                TryRejectLoad("Can't get news url");
                return;
            }

            var web         = WebRequestUtility.DownloadString(url, true, 2000);

            // Success continues in ConfigLoaded and failure goes to TryRejectLoad; both paths
            // settle loadPromise.
            web.Done    (ConfigLoaded);
            web.Catch   (TryRejectLoad);
        }

        private void TryRejectLoad(object error)
        {
            // When news from an earlier load exists, a failure resolves instead of rejecting, so
            // callers keep the previous items.
            if (news != null)
            {
                ResolveLoad();
                return;
            }
            Debug.LogError(error);

            news        = null;

            // A promise is created if Invalidate cleared it, so the rejection still has a target.
            if (loadPromise == null)
            {
                loadPromise = new Deferred();
            }

            loadPromise.Reject(error);
        }

        private void ResolveLoad()
        {
            if (loadPromise == null)
            {
                loadPromise = new Deferred();
            }

            loadPromise.Resolve();
        }

        public void Invalidate()
        {
            loadPromise = null;
        }

        private void ConfigLoaded(string data)
        {
            Debug.Log("raw news: " + data);

            XDocument doc;
            try
            {
                doc                             = XDocument.Parse(data);
            }
            catch (Exception e)
            {
                TryRejectLoad(e);
                return;
            }

            var languageSrv                     = Context.Game.Get<LanguageService>();
            // Builds the tag used by the language filters: "en" becomes "en_EN", and hyphens
            // become underscores, e.g. "pt-BR" becomes "pt_BR".
            var tmpLocale                       = languageSrv.Locale == "en" ? "en_EN" : languageSrv.Locale;    //service provider api has no en_EN
            tmpLocale                           = tmpLocale.Replace('-', '_');

            var localeTag                       = (Tag)tmpLocale;

            var rootElement                     = doc.Root;
            if (rootElement == null)
            {
                return;
            }

            // parce news
            var itemConverter                   = new NewsItemEntityXML();
            news                                = itemConverter.ToDynamicArray(rootElement.Element("news"));

            // pack does not have "news" block?
            if (news == null)
            {
                TryRejectLoad("Can't parse data");
                return;
            }

            var now                             = DateTime.UtcNow;

            // An item survives only if it is active, supported on this platform, and inside its
            // UTC start and end window. It must also be in its include languages when any are
            // given, and absent from its exclude languages.
            news                                = news.Filter(new DynamicArray<NewsItemEntity>(), entity =>
            {
                if (!entity.active)
                {
                    return false;
                }

                if (!NewsPlatformUtils.IsPlatformSupported(entity))
                {
                    return false;
                }

                if (entity.endDate < now)
                {
                    return false;
                }

                if (entity.startDate > now)
                {
                    return false;
                }

                if (!TagUtility.IsEmpty(entity.IncludeLanguages) && !entity.IncludeLanguages.Contains(localeTag))
                {
                    return false;
                }

                if (!TagUtility.IsEmpty(entity.ExcludeLanguages) &&  entity.ExcludeLanguages.Contains(localeTag))
                {
                    return false;
                }
                return true;
            });

            news.Sort(itemConverter);

            // Truncating size keeps only the first five items after sorting.
            if (news.Count > 5)
            {
                news.size = 5;
            }

            var itemsPathPatch = DlcNewsInfo.pathPatch + "/images";
            for (int i = 0; i < news.size; i++)
            {
                var item        = news.array[i];
                // Image names become paths under the pack's base URL, the news path and "/images".
                item.imageUri   = FileUtility.PathCombine(dlcService.LatestPacks.baseUrl, itemsPathPatch, item.imageUri);
            }

            // parce featurd items

            var bannersElement  = rootElement.Element("banners");
            if (bannersElement != null)
            {
                featured        = ParceItems("banner", bannersElement, localeTag, "/banners");
            }

            var snElement       = rootElement.Element("community");
            if (snElement != null)
            {
                snLinks         = ParceItems("communit", snElement, localeTag, "/community");
            }

            // update has new elements flag
            var viewed          = viewedNews.GetValue(new HashSet<int>());
            // HasAnyNewItems is recomputed on each load.
            HasAnyNewItems      = false;
            // Stops at the first forced or unviewed item; with no news the flag stays false.
            for (int i = 0; !HasAnyNewItems && i < news.size; i++)
            {
                var item        = news.array[i];
                HasAnyNewItems  = item.IsForced() || !viewed.Contains(item.id);
            }
            // Resolves even when every item was filtered out, leaving news as an empty array.
            ResolveLoad();
        }

        private DynamicArray<FeaturedItemEntity> ParceItems(string blockName, XElement element, Tag localeTag, string pathPatch)
        {
            var featuredItemConverter   = new FeaturedItemXML(blockName);

            // blockName is passed as the converter's element name, e.g. "banner". A null result
            // from the converter is replaced by an empty array.
            var items                   = featuredItemConverter.ToDynamicArray(element) ?? new DynamicArray<FeaturedItemEntity>();

            items                   = items.Filter(new DynamicArray<FeaturedItemEntity>(), item =>
            {
                // Tagged items must carry the locale tag; untagged items apply to every locale.
                if (!TagUtility.IsEmpty(item.Tags) && !item.HasTag(localeTag))
                {
                    return false;
                }

                if (!NewsPlatformUtils.IsPlatformSupported(item))
                {
                    return false;
                }
                return true;
            });

            items.Sort(featuredItemConverter);

            var itemsPathPatch      = DlcNewsInfo.pathPatch + pathPatch;

            for (int i = 0; i < items.size; i++)
            {
                var item            = items.array[i];
                // Image names are prefixed the same way as news images, but with the block's own
                // path segment, such as "/banners".
                item.imageUri       = FileUtility.PathCombine(dlcService.LatestPacks.baseUrl, itemsPathPatch, item.imageUri);
            }

            return items;
        }
    }
}
