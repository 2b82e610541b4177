using UnityEngine;

public class TBHoverChangeScale : MonoBehaviour {

	public float hoverScaleFactor= 1.5f;
	Vector3 originalScale = Vector3.one;

	// Use this for initialization
	void Start () {
		//save off the original scale so we can revert back to it later
		originalScale = transform.localScale;
	}

	/// <summary>
	/// Scaling uses the size saved in Start, not the current one, so repeated Enter events never
	/// compound.
	/// </summary>
	void OnFingerHover(FingerHoverEvent e)
	{
		if (e.Phase == FingerHoverPhase.Enter){
			//make the object bigger
			transform.localScale = hoverScaleFactor * originalScale;
		} 
		else {
			//revert to the original scale
			transform.localScale = originalScale;
		}
	}

}
