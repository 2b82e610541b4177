using System;
using UnityEngine;
using WinTouches;

/// <summary>
/// Alternative multi-touch input provider for use with FTGestureManager
/// This provider uses the WinTouch library.
/// This provider also works for multitouch that you may not get from Unity (e.g. >2 touches on the Microsoft Surface) running on Windows with a multi-touch device.
/// 
/// Note that because the libary registers for WM_TOUCH events, you can't use Unity's native mouse or touch input on the Windows platform in conjunction with WinTouch enabled.
/// </summary>
public class FGWinTouchProvider : FGMouseInputProvider
{
	public bool useWinTouch = false;
	public int maxTouchCount = 5;
	
	public override int MaxSimultaneousFingers 
	{ 
		get
		{
			return maxTouchCount;
		}
	}
	
	protected virtual void Awake()
	{
		// Overwrites the inspector value on every Awake, so the code below is never reached as
		// written.
		useWinTouch = false;

		if(!useWinTouch)
		return;
	
		if( WinTouchInput.IsInitialized)
        { 
			// we've already been initialized, probably by another component.
            return;
        }
		try
        {	
		 	int retCode = WinTouchInput.Init();
			// Negative return codes mean failure; Unity's own touch input and mouse emulation are
			// then switched on.
			useWinTouch = retCode >= 0;
			
			if ( retCode < 0 )
            {
				Debug.LogError("FGWinTouchProvider:: WinTouchInput Initialization Error: " + retCode);
				Input.multiTouchEnabled = true;
				Input.simulateMouseWithTouches = true;
			}
			else
			{
				Debug.Log("WinTouchInput initialization success: " + retCode);
			}
		}
		catch(Exception e)
		{
			Debug.LogError("FGWinTouchProvider:: WinTouchInput Initialization Exception: " + e);
			// Disabling the component stops further polling through this provider.
			this.enabled = false;
		}
    }
	
	public override void GetInputState(int fingerIndex, out bool down, out Vector2 position)
	{
		GetTouchState( fingerIndex, out down, out position );
	}
	
	public void GetTouchState(int fingerIndex, out bool down, out Vector2 position)
	{
		// Outputs default to not-down at the origin, so every early return reports an idle finger.
		down = false;
		position = Vector2.zero;
	
        int touchCount = WinTouchInput.TouchCount;
        if(touchCount <= fingerIndex)
        {
            return;
        }
        
        var p = WinTouchInput.GetTouch(fingerIndex);
        // A negative id marks an unused touch slot.
        if(p.id < 0)
        {
            return;
        }

		down = true;
		position.x = p.x;
		position.y = p.y;
	}
	
}
