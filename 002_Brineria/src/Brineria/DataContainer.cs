/*
 * Small value helpers for Unity code. AnimatorProperty computes an Animator parameter's hash once,
 * so the struct can be passed where Animator calls take an int hash. EntityStatus parses strings
 * such as "aa_3" into a milestone and a numeric state. It renders them as long text, as short
 * text, or as a color chosen by the state. LazyShader keeps a shader name, resolves it with
 * Shader.Find the first time Shader is read, and caches the result in the struct.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Brineria
{
    /// <summary>
    /// A structure for quick access to Animator single property.
    /// </summary>
    public struct AnimatorProperty
    {
        /// <summary>
        /// Computed once by Animator.StringToHash when the value is built from a name.
        /// </summary>
        public readonly int ID;
        public readonly string name;

        /// <summary>
        /// Private, so values are made only through the implicit string conversion. For example,
        /// AnimatorProperty speed = "Speed"; stores both the name and its hash.
        /// </summary>
        private AnimatorProperty(string propertyName)
        {
            this.name = propertyName;
            this.ID = Animator.StringToHash(propertyName);
        }

        /// <summary>
        /// Lets the struct go straight into Animator methods that take an int parameter hash.
        /// </summary>
        public static implicit operator int(AnimatorProperty value)
        {
            return value.ID;
        }

        public static implicit operator AnimatorProperty(string propertyName)
        {
            return new AnimatorProperty(propertyName);
        }
    }

    /// <summary>
    /// Entity status.
    /// im: Initial Milestone
    /// sm: Setup me
    /// gb: Guidance Build
    /// aa: Alpha
    /// bb: Beta
    /// sl: Soft launch
    /// rc: RC
    /// gl: Global launch
    /// </summary>
    public class EntityStatus
    {
        /// <summary>
        /// Optimized strings comparison.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, MilestoneStatus> states = new System.Collections.Generic.Dictionary<string, MilestoneStatus>()
        {
            { "im", MilestoneStatus.IM },
            { "sm", MilestoneStatus.SM },
            { "gb", MilestoneStatus.GB },
            { "aa", MilestoneStatus.AA },
            { "bb", MilestoneStatus.BB },
            { "sl", MilestoneStatus.SL },
            { "rc", MilestoneStatus.RC },
            { "gl", MilestoneStatus.GL }
        };
        /// <summary>
        /// Milestone
        /// </summary>
        public MilestoneStatus milestone;
        /// <summary>
        /// Milestone state.
        /// </summary>
        public int state;

        /// <summary>
        /// Parse string.
        /// </summary>
        public static EntityStatus Parse(string value)
        {
            // Null or empty input gives the default status: milestone SM, state 0.
            if (BRARIMEX.TextUtils.IsNullOrEmpty(value))
            {
                return new EntityStatus() { milestone = MilestoneStatus.SM, state = 0 };
            }
            // The text is split on underscores. The first part names the milestone, the second is
            // the state number, and any further parts are ignored. For example, "AA_3" gives
            // milestone AA and state 3, while "xx" gives SM and 0.
            var split = value.Split(new char[] { '_' });
            EntityStatus result = new EntityStatus();
            if (split.Length > 0) // milestone
            {
                // Lower-casing makes the code lookup case-insensitive. A code missing from the
                // table falls back to SM.
                result.milestone = (states.TryGetValue(split[0].ToLowerInvariant(), out var milestone) ?
                    milestone : MilestoneStatus.SM);
            }
            else // default
            {
                result.milestone = MilestoneStatus.SM;
            }
            if (split.Length > 1) // milestone state
            {
                // A non-numeric second part, as in "rc_x", leaves the state at 0.
                result.state = (int.TryParse(split[1], out var milestoneStatus) ? milestoneStatus : 0);
            }
            else // default
            {
                result.state = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets colorizeed status.
        /// </summary>
        public Color Color
        {
            get
            {
                // The color depends only on the state number, not on the milestone. States 1 to 4
                // give red, yellow, green and dark green, and any other value, 0 included, gives
                // gray.
                switch (this.state)
                {
                    case 1: return Color.red;
                    case 2: return Color.yellow;
                    case 3: return Color.green;
                    case 4: return new Color(0f, 100f / 255f, 0f);// DarkGreen
                }
                return Color.gray;
            }
        }

        /// <summary>
        /// Converts to long status string.
        /// </summary>
        public override string ToString()
        {
            var builder = BRARIMEX.Collections.StringBuilderPool.Lazy.Get();
            string status = string.Empty;
            // A milestone with no case below, IM among them, leaves the text empty, so ToString
            // returns an empty string.
            switch (milestone)
            {
                case MilestoneStatus.SM:
                    status = "Setup me";
                    break;
                case MilestoneStatus.GB:
                    status = "Guidance Build #2";
                    break;
                case MilestoneStatus.AA:
                    status = "Alpha/Code Complete";
                    break;
                case MilestoneStatus.BB:
                    status = "Beta/Content Complete";
                    break;
                case MilestoneStatus.SL:
                    status = "Soft launch";
                    break;
                case MilestoneStatus.RC:
                    status = "Release Candidate";
                    break;
                case MilestoneStatus.GL:
                    status = "Global Launch Candidate";
                    break;
            }
            builder.Append(status);
            return BRARIMEX.Collections.StringBuilderPool.Lazy.GetTextBeforeReturn(builder);
        }

        /// <summary>
        /// Converts to status string.
        /// </summary>
        public string ToShortString()
        {
            var builder = BRARIMEX.Collections.StringBuilderPool.Lazy.Get();
            string status = string.Empty;
            switch (milestone)
            {
                case MilestoneStatus.SM:
                    status = "SM";
                    break;
                case MilestoneStatus.GB:
                    status = "GB";
                    break;
                case MilestoneStatus.AA:
                    status = "AA";
                    break;
                case MilestoneStatus.BB:
                    status = "BB";
                    break;
                case MilestoneStatus.SL:
                    status = "SL";
                    break;
                case MilestoneStatus.RC:
                    status = "RC";
                    break;
                case MilestoneStatus.GL:
                    status = "GL";
                    break;
            }
            builder.Append(status);
            var text = BRARIMEX.Collections.StringBuilderPool.Lazy.GetTextBeforeReturn(builder);
            // An empty short name, as for IM, is returned without the ": " prefix. Otherwise the
            // code is wrapped in rich-text color from the state: BB with state 2 gives ": "
            // followed by BB in yellow.
            if (!string.IsNullOrEmpty(text))
            {
                text = ": " + BRARIMEX.Utility.RichText.Color(text, Color);
            }
            return text;
        }

        /// <summary>
        /// Same as Parse: (EntityStatus)"gl_4" gives milestone GL with state 4.
        /// </summary>
        public static explicit operator EntityStatus(string value)
        {
            return Parse(value);
        }
    }

    public struct LazyShader
    {
        private Shader shader;
        /// <summary>
        /// Separates "not looked up yet" from a lookup that returned null, so a missing shader is
        /// searched for only once per struct value.
        /// </summary>
        private bool initialized;
        public readonly string name;

        private LazyShader(string name)
        {
            this.shader = null;
            this.name = name;
            this.initialized = false;
        }

        public Shader Shader
        {
            get
            {
                if (initialized)
                {
                    return shader;
                }
                // Runs at most once per struct value. LazyShader is a value type, so the cached
                // result lives in the copy whose Shader was read.
                shader = Shader.Find(this.name);
                initialized = true;
                return shader;
            }
        }

        public static implicit operator Shader(LazyShader value)
        {
            return value.Shader;
        }

        /// <summary>
        /// Builds an unresolved value from the name; no lookup happens until Shader is read.
        /// </summary>
        public static implicit operator LazyShader(string name)
        {
            return new LazyShader(name);
        }
    }
}
