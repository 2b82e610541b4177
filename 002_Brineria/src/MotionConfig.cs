/*
 * Named animation curves loaded from Resources/Settings/MotionConfig, looked up by exact name and
 * wrapped as easing functions.
 */
using System.Collections.Generic;
using Brineria.IO;
using Brineria.Motion;
using BRARIMEX.Extensions;
using UnityEngine;

[ConfigPath("Resources/Settings/MotionConfig")]
public class MotionConfig : ConfigFile<MotionConfig>
{
    public List<NameAnimationCurve> curves;

    protected MotionConfig()
    {
        // The protected constructor guarantees a non-null list, so GetCurve can search it before
        // any curves are assigned.
        if (curves == null)
        {
            curves = new List<NameAnimationCurve>();
        }
    }

    public NameAnimationCurve GetCurve(string curveName)
    {
        return curves.TryFind(x => string.Equals(x.name, curveName), null);
    }

    public IEasing GetCurveEase(string curveName)
    {
        var curve = GetCurve(curveName);
        // A missing name gives null rather than an easing. A found entry is converted to
        // AnimationCurve before it is wrapped.
        return curve != null ? new CurveEase((AnimationCurve)curve) : null;
    }
}
