/*
 * Describes one DLC pack entry from an index and decides whether it applies to a given platform,
 * game version, user group and deploy environment. Deserialize fills the fields from a pack record
 * and queues any version-limit parse error in serializationErrors. Validate later reports those
 * queued errors together with its own name, filename and platform checks. GetCacheUri derives the
 * cache key lazily from the filename and keeps it until Filename is set again or Reset runs.
 * Serialize writes the environment list back as three enabled flags, and the two comparers order
 * packs by order or by unixTime.
 */
using System;
using System.Collections.Generic;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game.DLC
{
    public class DlcPackInfo : IResetable, IDeserializable, ISerializeable
    {
        /// <summary>
        /// Assigned through the Filename property so that the cached cacheUri is dropped whenever
        /// the filename changes.
        /// </summary>
        protected string filename;
        protected CacheUri cacheUri;
        /// <summary>
        /// Text of "pack_version" as it was read; Serialize writes it back unchanged, while
        /// versionLimit holds the parsed form.
        /// </summary>
        protected string rawVersionLimit;
        /// <summary>
        /// Created on the first WriteError call; null means no deserialization errors were
        /// recorded.
        /// </summary>
        protected IList<Fact> serializationErrors;

        /// <summary>
        /// Deserialize fills this with Local, Development and Live only, and SatisfyEnv maps the
        /// other environments onto these three; an empty list makes the pack match no environment
        /// at all.
        /// </summary>
        public readonly IList<DeployEnvironment> envs = new DynamicArray<DeployEnvironment>();

        public string name;
        public string packType;
        public string platform;
        public uint unixTime;
        public ulong size;
        public int order;
        public DlcVersionLimit versionLimit;
        [Obsolete("not supported yet!", true)]
        public DlcDownloadType download;
        public bool reboot;
        public AssetUri icon;
        public int level = -1;
        /// <summary>
        /// -1 means any group and appears as '*' in the pack record; see SatisfyUserGroup.
        /// </summary>
        public int userGroup;

        /// <summary>
        /// Both "*" and "any" (in any letter case) mean every platform; null or empty does not
        /// count as a wildcard.
        /// </summary>
        public static bool IsAnyPlatform(string platform)
        {
            if (string.IsNullOrEmpty(platform))
            {
                return false;
            }

            if (platform == "*")
            {
                return true;
            }

            if (platform.Equals("any", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public string Filename
        {
            get => filename;

            set
            {
                filename = value;
                cacheUri = default;
            }
        }

        public bool IsPackType(string value) => string.Equals(value, packType, StringComparison.OrdinalIgnoreCase);

        public bool SatisfyPlatform(string value)
        {
            // Matches when either side is a wildcard, otherwise compares the names ignoring case;
            // e.g. pack "Android" matches "android" and "*", but not "iOS".
            if (IsAnyPlatform(platform))
            {
                return true;
            }
            if (IsAnyPlatform(value))
            {
                return true;
            }
            return platform.Equals(value, StringComparison.OrdinalIgnoreCase);
        }

        public bool SatisfyVersion(SemVersion value) => versionLimit.Satisfy(value);

        /// <summary>
        /// содержится ли указанная группа пользователей в списке групп пака
        /// </summary>
        public bool SatisfyUserGroup(int value)
        {
            // A pack of group -1 accepts every caller group.
            if (userGroup == -1)
            {
                return true;
            }

            // e.g. userGroup 3 accepts only caller value 3, while a negative caller value such as
            // -1 matches only a pack of group 0.
            if (value >= 0)
            {
                return value == userGroup;
            }

            return userGroup == 0;
        }

        /// <summary>
        /// содержится ли указанное окружение в списке окружений пака
        /// </summary>
        public bool SatisfyEnv(DeployEnvironment env)
        {
            // Integration and QA are allowed by the Development entry and Stage by the Live entry;
            // any other environment value is rejected.
            switch (env)
            {
                case DeployEnvironment.Local:
                    return envs.Contains(DeployEnvironment.Local);

                case DeployEnvironment.Development:
                case DeployEnvironment.Integration:
                case DeployEnvironment.QA:
                    return envs.Contains(DeployEnvironment.Development);

                case DeployEnvironment.Stage:
                case DeployEnvironment.Live:
                    return envs.Contains(DeployEnvironment.Live);

                default:
                    return false;
            }
        }

        public CacheUri GetCacheUri()
        {
            // Returns the cached key while its uri is non-empty, otherwise parses filename; when
            // the parsed key carries no valid hash, a hash is built from unixTime instead.
            if (!cacheUri.uri.IsEmpty)
            {
                return cacheUri;
            }

            cacheUri = CacheUri.Parse(filename);
            if (!cacheUri.hash.IsValid)
            {
                cacheUri.hash = new UnityHash128(unixTime);
            }

            return cacheUri;
        }

        /// <summary>
        /// возвращает true если данные корректные
        /// </summary>
        public bool Validate()
        {
            // The error list comes from DynamicArray.Get and is disposed when the using block
            // ends, so nothing from it may be kept past this method.
            using (var errors = DynamicArray<Fact>.Get())
            {
                Validate(errors);
                return errors.size < 1;
            }
        }

        /// <summary>
        /// возвращает true если данные корректные
        /// </summary>
        public bool Validate(out object error)
        {
            using (var errors = DynamicArray<Fact>.Get())
            {
                Validate(errors);
                if (errors.size < 1)
                {
                    error = null;
                    return true;
                }

                using (var builder = MemoryWriter.Get())
                {
                    // Joins each error's Info with a line break between entries, with none after
                    // the last one.
                    for (var i = 0; i < errors.size; i++)
                    {
                        if (i > 0)
                        {
                            builder.WriteLine();
                        }

                        builder.Write(errors.array[i].Info);
                    }

                    error = builder.ToString();
                    return false;
                }
            }
        }

        /// <summary>
        /// Appends to results without clearing it; queued deserialization errors come first, then
        /// one error for each of name, filename and platform that is null, empty or contains a
        /// space.
        /// </summary>
        public void Validate(ICollection<Fact> results)
        {
            if (serializationErrors != null)
            {
                for (int i = 0, cnt = serializationErrors.Count; i < cnt; i++)
                {
                    results.Add(serializationErrors[i]);
                }
            }

            if (IsInvalidName(name))
            {
                results.Add(Project.Game.DLC.DlcErrors.ERR_PACK_NAME_INVALID);
            }

            if (IsInvalidName(filename))
            {
                results.Add(Project.Game.DLC.DlcErrors.ERR_PACK_FILENAME_INVALID);
            }

            if (IsInvalidName(platform))
            {
                results.Add(Project.Game.DLC.DlcErrors.ERR_PACK_PLATFORM_INVALID);
            }
        }

        public void ClearErrors()
        {
            // Drops the queued deserialization errors only; field values stay as they are.
            serializationErrors?.Clear();
        }

        /// <summary>
        /// Required before reusing an instance for another Deserialize, which appends to envs and
        /// to the error list rather than replacing them.
        /// </summary>
        public void Reset()
        {
            name = null;
            packType = null;
            filename = null;
            unixTime = 0;
            size = 0;
            reboot = false;
            icon = default;
            level = -1;
            userGroup = 0;
            envs.Clear();
            cacheUri = default;
            rawVersionLimit = null;
            platform = null;
            order = 0;
            versionLimit = default;
            ClearErrors();
        }

        public void Serialize(IPackWriteOnly info, ISerializationContext context)
        {
            // The flags are derived through SatisfyEnv, so these three values are all that is kept
            // of envs; reading them back gives the same SatisfyEnv answers for every environment.
            info["enabled"] = context.ToInt32(SatisfyEnv(DeployEnvironment.Live));
            info["enabled_dev"] = context.ToInt32(SatisfyEnv(DeployEnvironment.Development));
            info["enabled_local"] = context.ToInt32(SatisfyEnv(DeployEnvironment.Local));
            info["name"] = name;
            info["order"] = order;
            info["filename"] = filename;
            info["pack_type"] = packType;
            // -1 is written as '*', which UserGroupToInt32 turns back into -1.
            info["group"] = UserGroupToPackValue(userGroup);
            // The "version" key carries unixTime, not the semantic version, which lives in
            // "pack_version".
            info["version"] = unixTime;
            info["size"] = size;
            info["pack_platform"] = platform;
            // The raw text is written rather than versionLimit, so a limit that failed to parse is
            // kept exactly as it was read.
            info["pack_version"] = rawVersionLimit;
            info["reboot"] = context.ToInt32(reboot);
            info["icon"] = icon.AsText(true, true, true);
            info["level"] = level;
        }

        public void Deserialize(IPackReadOnly info, ISerializationContext context)
        {
            var enabled = PackUtils.Bool(info, "enabled");
            if (enabled)
            {
                envs.Add(DeployEnvironment.Live);
            }

            // When "enabled_dev" is absent, a Live-enabled pack is also enabled for development;
            // e.g. {"enabled":1} yields Live, Development and Local, while
            // {"enabled":1,"enabled_dev":0} yields Live and Local.
            if (PackUtils.Bool(info, "enabled_dev") ||
                enabled && !info.ContainsKey("enabled_dev"))
            {
                envs.Add(DeployEnvironment.Development);
            }

            if (PackUtils.Bool(info, "enabled_local") ||
                enabled && !info.ContainsKey("enabled_local"))
            {
                envs.Add(DeployEnvironment.Local);
            }

            PackUtils.Ref(info, "name", ref name);
            PackUtils.Ref(info, "pack_type", ref packType);
            PackUtils.Ref(info, "filename", ref filename);
            PackUtils.Ref(info, "pack_platform", ref platform);
            PackUtils.Ref(info, "version", ref unixTime);
            PackUtils.Ref(info, "size", ref size);
            PackUtils.Ref(info, "reboot", ref reboot);
            PackUtils.Ref(info, "level", ref level);
            PackUtils.Ref(info, "order", ref order);

            if (PackUtils.Get(info, "group", out PackValue p0))
            {
                userGroup = UserGroupToInt32(p0);
            }

            if (PackUtils.Get(info, "icon", out PackValue p1))
            {
                icon = AssetUri.Parse(p1.AsText());
            }

            // A missing "pack_version" skips TryParse and leaves versionLimit untouched; text that
            // fails to parse is queued for Validate rather than thrown.
            if (PackUtils.Text(info, "pack_version", out rawVersionLimit) &&
                !DlcVersionLimit.TryParse(rawVersionLimit, out versionLimit))
            {
                WriteError(Project.Game.DLC.DlcErrors.ERR_PACK_VERSION_LIMIT_PARSE_ERROR);
            }
        }

        /// <summary>
        /// Maps '*' to -1 (any group) and an integer to itself; anything else becomes group 0.
        /// </summary>
        protected static int UserGroupToInt32(PackValue value)
        {
            if (value.AsChar(out var v0) && v0 == '*')
            {
                return -1;
            }

            if (value.AsInt32(out var v1))
            {
                return v1;
            }

            return 0;
        }

        protected static PackValue UserGroupToPackValue(int value)
        {
            if (value == -1)
            {
                return '*';
            }

            return value;
        }

        protected void WriteError(Fact error)
        {
            if (serializationErrors == null)
            {
                serializationErrors = new DynamicArray<Fact>();
            }

            serializationErrors.Add(error);
        }

        /// <summary>
        /// A name is rejected when it is null, empty or contains a space character; other
        /// whitespace such as tabs passes.
        /// </summary>
        protected static bool IsInvalidName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }

            if (name.Contains(" "))
            {
                return true;
            }

            return false;
        }
    }

    public class DlcPackInfoByOrder : IComparer<DlcPackInfo>
    {
        public static readonly DlcPackInfoByOrder Default = new DlcPackInfoByOrder();

        /// <summary>
        /// Sorts ascending by order, with null entries placed after all packs.
        /// </summary>
        public int Compare(DlcPackInfo x, DlcPackInfo y)
        {
            if (x == null || y == null)
            {
                return x == null ? 1 : -1;
            }

            return x.order.CompareTo(y.order);
        }
    }

    public class DlcPackInfoByUnixTime : IComparer<DlcPackInfo>
    {
        public static readonly DlcPackInfoByUnixTime Default = new DlcPackInfoByUnixTime();

        /// <summary>
        /// Sorts ascending by unixTime, oldest first, with null entries placed before all packs,
        /// the opposite of DlcPackInfoByOrder.
        /// </summary>
        public int Compare(DlcPackInfo x, DlcPackInfo y)
        {
            if (x == null || y == null)
            {
                return x == null ? -1 : 1;
            }

            if (x.unixTime > y.unixTime)
            {
                return 1;
            }

            if (x.unixTime < y.unixTime)
            {
                return -1;
            }

            return 0;
        }
    }
}
