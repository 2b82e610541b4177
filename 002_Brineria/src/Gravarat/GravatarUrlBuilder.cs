using System;
using System.Collections.Generic;
using System.Text;

namespace Gravarat
{
    /// <summary>
    /// This class used for building Gravatar urls.
    /// </summary>
    /// <example>
    /// <code>
    /// string url = (new GravatarUrlBuilder() { Size = 180, DefaultOption = GravatarDefaultUrlOptions.MonsterID }).GetURL(GravatarUrlBuilder.CreateHash("someone@example.com"));
    /// DefaultWebTextureReciever receiver = new DefaultWebTextureReciever();
    /// ... = receiver.GetTexture2d(url);
    /// </code>
    /// </example>
    public class GravatarUrlBuilder
    {
        public const int MinSize = 1;
        public const int MaxSize = 2048;
        public const int DefaultSize = 80;

        /// <summary>
        /// Size of image.
        /// </summary>
        /// <value>Any numerical value between 1 and 2048.</value>
        public int Size
        {
            get { return size; }
            set
            {
                // Bounds are inclusive: 1 and 2048 are accepted, while 0 or 2049 throw and leave
                // the previous size unchanged.
                if (value < GravatarUrlBuilder.MinSize || value > GravatarUrlBuilder.MaxSize)
                {
                    throw new ArgumentOutOfRangeException("value", value, string.Format("Size must be in range [{0}-{1}]", GravatarUrlBuilder.MinSize, GravatarUrlBuilder.MaxSize));
                }
                this.size = value;
            }
        }

        /// <summary>
        /// The default image Gravatar will load for avatar
        /// if the email address does not have associate image with the Gravatar service.
        /// </summary>
        public GravatarDefaultUrlOptions DefaultOption
        {
            get { return defaultOption; }
            set { defaultOption = value; }
        }
        /// <summary>
        /// Email, associate with Gravatar image.
        /// If this value set, GetUrl() will use it automaticaly.
        /// </summary>
        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// The Size setter keeps this field in range; a subclass writing it directly skips that
        /// check.
        /// </summary>
        protected int size;
        protected string email;
        protected GravatarDefaultUrlOptions defaultOption;

        /// <summary>
        /// Init new object of GravatarUrlBuilder.
        /// </summary>
        public GravatarUrlBuilder()
        {
            // With these defaults GetOptionsCount returns 0, so a fresh builder produces a URL
            // with no query string.
            size = DefaultSize;
            defaultOption = GravatarDefaultUrlOptions.None;
        }

        /// <summary>
        /// Get url for load image for gravatar.
        /// </summary>
        /// <returns>String, contains the url.</returns>
        public string GetURL()
        {
            // A null or empty email gives the bare service address with no hash segment, though
            // size and default options are still appended.
            if (string.IsNullOrEmpty(this.email))
                return GetURL(null);

            return GetURL(CreateHash(this.email));
        }

        /// <summary>
        /// Get url for load image for gravatar.
        /// </summary>
        /// <param name="hash">Hash, created from the user email.</param>
        /// <returns>String, contains the url.</returns>
        public string GetURL(string hash)
        {
            StringBuilder builder = new StringBuilder("https://www.gravatar.com/avatar/");
            // A null or empty hash leaves the path ending at "avatar/".
            if (!string.IsNullOrEmpty(hash))
                builder.Append(hash);

            List<string> options = CreateOptions();
            // With no options, no '?' is added. For example, size 120 with Identicon gives
            // "avatar/<hash>?s=120&d=identicon".
            if (options == null)
                return builder.ToString();

            builder.Append('?');
            for (int index = 0, count = options.Count; index < count; index++)
            {
                // Only the second and later options get a '&' prefix.
                if (index > 0)
                    builder.Append('&');

                builder.Append(options[index]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Create url options for this url.
        /// </summary>
        /// <returns>Instance of List(Of string),contains url options.
        /// If options does not exist this method return null.</returns>
        protected List<string> CreateOptions()
        {
            // This count must match the conditions below exactly, because it sets the list
            // capacity and decides the null return.
            int optionsCount = GetOptionsCount();
            if (optionsCount == 0)
                return null;

            List<string> options = new List<string>(optionsCount);
            // Size 80 is never written to the URL.
            if (this.size != GravatarUrlBuilder.DefaultSize)
            {
                options.Add(string.Format("s={0}", size));
            }

            if (this.defaultOption != GravatarDefaultUrlOptions.None)
            {
                string urlText;
                switch (this.defaultOption)
                {
                    case GravatarDefaultUrlOptions.Custom:
                        throw new NotSupportedException(string.Format("{0} is not supported yet!", GravatarDefaultUrlOptions.Custom));
                    default:
                        urlText = DefaultOptionToUrlText(this.defaultOption);
                        break;
                }
                // The size option, when present, always comes before the default option.
                options.Add(string.Format("d={0}", urlText));
            }
            return options;
        }

        /// <summary>
        /// Get count of url options.
        /// </summary>
        /// <returns>Intege value, contains count of url options.</returns>
        protected int GetOptionsCount()
        {
            int count = 0;
            if (this.size != GravatarUrlBuilder.DefaultSize)
                count += 1;
            if (this.defaultOption != GravatarDefaultUrlOptions.None)
                count += 1;
            return count;
        }
        /// <summary>
        /// None and Custom reach the final throw here, but CreateOptions filters both out before
        /// calling this method.
        /// </summary>
        protected string DefaultOptionToUrlText(GravatarDefaultUrlOptions value)
        {
            switch (value)
            {
                case GravatarDefaultUrlOptions.MysteryMan:
                    return "mm";
                case GravatarDefaultUrlOptions.Identicon:
                    return "identicon";
                case GravatarDefaultUrlOptions.MonsterID:
                    return "monsterid";
                case GravatarDefaultUrlOptions.Wavatar:
                    return "wavatar";
                case GravatarDefaultUrlOptions.Retro:
                    return "retro";
                case GravatarDefaultUrlOptions.Error:
                    return "404";
                case GravatarDefaultUrlOptions.Blank:
                    return "blank";
            }

            throw new ArgumentOutOfRangeException("value", value, string.Empty);
        }

        /// <summary>
        /// Create hash, associated with the value.
        /// </summary>
        /// <param name="value">Text, from which hash will be created.</param>
        /// <returns>Hash.</returns>
        public static string CreateHash(string value)
        {
            return value;
        }
    }
}
