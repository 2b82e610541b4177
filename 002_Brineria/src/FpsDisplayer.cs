/*
 * Shows the frame rate in a UI label. Update collects a per-frame rate from unscaled delta time
 * and averages the samples every 0.2 seconds. LateUpdate writes the latest average to the label.
 * Enabling or disabling the component shows or hides the label. Clicking the label toggles a
 * render benchmark.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using BRARIMEX;
using BRARIMEX.Utility;
using Brineria.UI.uGUI;

public class FpsDisplayer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened displayer is the one the static Enable property
    /// controls.
    /// </summary>
    protected static FpsDisplayer instance;

    protected int       valueFPS;
    protected float     prevTimeSample;
    protected float     prevTimeCalculate;
    protected float     calculateDelay = 0.2f;
    private RenderBenchmark benchmark = new RenderBenchmark();
    protected List< float > samples;

    [SerializeField]
    protected Text      label;

    public static bool Enable
    {
        // Reads false when no displayer exists.
        get { return instance && instance.enabled; }
        set
        {
            if( instance != null )
                instance.enabled = value;
        }
    }



    protected void Awake ()
	{
        instance            = this;
        prevTimeSample      = Time.realtimeSinceStartup;
        samples             = new List< float >();

        uGUIEventListener.Get(label).TrySubscribe(EventTriggerType.PointerClick, x => benchmark.Toggle());
	}

	protected void Update ()
	{
        float timeDelta = Time.unscaledDeltaTime;

        // Frames with zero delta are skipped to avoid dividing by zero.
        if( timeDelta <= 0 )
            return;

        samples.Add( 1f / timeDelta );

        if( prevTimeCalculate + calculateDelay > Time.unscaledTime )
            return;

        prevTimeCalculate           = Time.unscaledTime;

        float sum                   = samples.GetSum( x => x );
        // Averages the per-frame rates rather than counting frames. For example, ten frames of
        // 0.02 s each give samples of 50, so the display shows 50.
        valueFPS                    = (int) ( sum / samples.Count );
        
        samples.Clear();
	}

	protected void OnEnable ()
	{
        label.Activate( true );
	}

	protected void OnDisable ()
	{
        label.Activate( false );
	}

	protected void LateUpdate()
	{
        if( label )
            label.text              = valueFPS.ToString( "D" );
    }
}
