// Stand-in for Amplify Color (Amplify Creations), plain: the blend runs out its time, nothing is graded.
using System;
using UnityEngine;

/// <summary>
/// BlendTo moves towards the target texture over the given seconds of frames, then calls back.
/// </summary>
public class AmplifyColorBase : MonoBehaviour
{
	public AmplifyColor.Quality QualityLevel;
	public Texture LutTexture;

	private Texture blendTarget;
	private float blendTime;
	private float blendElapsed;
	private Action onFinishBlend;

	public bool IsBlending { get; private set; }

	public void BlendTo(Texture blendTargetLUT, float blendTimeInSec, Action onFinishBlend)
	{
		blendTarget = blendTargetLUT;
		blendTime = blendTimeInSec;
		blendElapsed = 0f;
		this.onFinishBlend = onFinishBlend;
		IsBlending = true;
	}

	protected virtual void Update()
	{
		if (!IsBlending)
			return;
		blendElapsed += Time.deltaTime;
		if (blendElapsed < blendTime)
			return;

		IsBlending = false;
		LutTexture = blendTarget;
		blendTarget = null;
		Action callback = onFinishBlend;
		onFinishBlend = null;
		if (callback != null)
			callback();
	}
}
