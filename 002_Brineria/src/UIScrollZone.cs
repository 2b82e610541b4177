using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named part of the screen: while something is dragged, a pointer outside it scrolls the
/// camera toward that side. Zones register by name while enabled; an unknown name gets the
/// default zone, which keeps the camera's own scroll margins.
/// </summary>
public class UIScrollZone : MonoBehaviour
{
	static readonly Dictionary<string, UIScrollZone> zones = new Dictionary<string, UIScrollZone>();
	static UIScrollZone defaultZone;

	public string zoneName;
	public Rect view = new Rect(CameraControl.ScrollSettings.ViewX, CameraControl.ScrollSettings.ViewY, 1f - 2f * CameraControl.ScrollSettings.ViewX, 1f - 2f * CameraControl.ScrollSettings.ViewY);

	void OnEnable()
	{
		if (!string.IsNullOrEmpty(zoneName))
			zones[zoneName] = this;
	}

	void OnDisable()
	{
		UIScrollZone zone;
		if (!string.IsNullOrEmpty(zoneName) && zones.TryGetValue(zoneName, out zone) && zone == this)
			zones.Remove(zoneName);
	}

	public static UIScrollZone GetZoneOrDefault(string name)
	{
		UIScrollZone zone;
		if (name != null && zones.TryGetValue(name, out zone) && zone)
			return zone;

		if (!defaultZone)
		{
			var holder = new GameObject("UIScrollZone");
			DontDestroyOnLoad(holder);
			defaultZone = holder.AddComponent<UIScrollZone>();
		}
		return defaultZone;
	}

	/// <summary>
	/// True when the camera was asked to scroll this frame.
	/// </summary>
	public bool AutoScroll(bool active)
	{
		var control = CameraControl.Mono;
		if (!active || control == null)
			return false;

		Vector3 mouse = Input.mousePosition;
		mouse.y = Screen.height - mouse.y;

		Vector2 delta = Vector2.zero;
		if (mouse.x < Screen.width * view.xMin) delta.x = -1;
		else if (mouse.x > Screen.width * view.xMax) delta.x = 1;

		if (mouse.y < Screen.height * view.yMin) delta.y = 1;
		else if (mouse.y > Screen.height * view.yMax) delta.y = -1;

		if (delta == Vector2.zero)
			return false;

		control.DeltaMoveUI(delta * Time.deltaTime * control.scrollSettings.scrollSpeed, false);
		return true;
	}
}
