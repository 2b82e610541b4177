using System;
using System.Collections;
using System.Collections.Generic;
using Brineria;
using Brineria.Game;
using Brineria.MVCS;
using UnityEngine;

/// <summary>
/// The day cycle of the scene: Now is the hour of day (0 to 24) and advances by timeSpeed game
/// hours per real second. Night shaders registered with AddNightWater follow it, the city lights
/// switch on when night is full and off when it starts to lift, and each new minute of the day is
/// announced as SunTimeEvent.EVERY_MINUTE.
/// </summary>
public class SunComponent : MonoBehaviour
{
	public static SunComponent Instance { get; private set; }

	public Light lightSrc;
	public float timeSpeed = 1f / 60f;
	public bool lockOnMidnight;

	protected float now;
	protected float defaultTimeSpeed;
	protected int lightingLevel = -1;
	protected int minute = -1;
	protected readonly List<NightShaderTween> nightWater = new List<NightShaderTween>();

	public float Now
	{
		get { return now; }
		set
		{
			now = Mathf.Repeat(value, 24f);
			UpdateNight();
			UpdateClock();
		}
	}

	public TimeSpan NowTime
	{
		get { return TimeSpan.FromHours(now); }
	}

	protected virtual void Awake()
	{
		Instance = this;
		defaultTimeSpeed = timeSpeed;
	}

	protected virtual void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}

	protected virtual void Update()
	{
		if (lockOnMidnight)
		{
			if (now != 0f) Now = 0f;
			return;
		}
		if (timeSpeed != 0f)
			Now = now + Time.deltaTime * timeSpeed;
	}

	public void RestoreTimeSpeed()
	{
		timeSpeed = defaultTimeSpeed;
	}

	public void AddNightWater(NightShaderTween tween)
	{
		if (tween == null || nightWater.Contains(tween)) return;
		nightWater.Add(tween);
		tween.UpdateTime(NightFactor(now));
	}

	/// <summary>
	/// 1 at night, 0 by day, blending over the hour before night starts and the hour after it ends.
	/// </summary>
	public static float NightFactor(float hour)
	{
		if (hour >= PlayerCity.NightTimeFrom || hour < PlayerCity.NightTimeTo) return 1f;
		if (hour >= PlayerCity.NightTimeFrom - 1f) return hour - (PlayerCity.NightTimeFrom - 1f);
		if (hour < PlayerCity.NightTimeTo + 1f) return 1f - (hour - PlayerCity.NightTimeTo);
		return 0f;
	}

	protected void UpdateNight()
	{
		float factor = NightFactor(now);
		for (int i = nightWater.Count - 1; i >= 0; i--)
		{
			if (nightWater[i] == null) nightWater.RemoveAt(i);
			else nightWater[i].UpdateTime(factor);
		}
		int level = factor < 1f ? 0 : 1;
		if (level != lightingLevel)
		{
			lightingLevel = level;
			LightingService.Mono.UpdateLight(factor);
		}
	}

	protected void UpdateClock()
	{
		int value = (int)(now * 60f);
		if (value == minute) return;
		minute = value;
		Context.Game.Emit(SunTimeEvent.EVERY_MINUTE, new SunTimeEvent { time = TimeSpan.FromMinutes(value) });
	}

	/// <summary>
	/// Moves the sun forward to the given hour over duration seconds (through midnight when the
	/// hour is earlier than now).
	/// </summary>
	public static IEnumerator TweenTime(float duration, float hour)
	{
		var sun = Instance;
		if (sun == null) yield break;
		float from = sun.now;
		float distance = Mathf.Repeat(hour - from, 24f);
		float elapsed = 0f;
		while (elapsed < duration && sun != null)
		{
			elapsed += Time.deltaTime;
			sun.Now = from + distance * Mathf.Clamp01(elapsed / duration);
			yield return null;
		}
		if (sun != null) sun.Now = hour;
	}
}
