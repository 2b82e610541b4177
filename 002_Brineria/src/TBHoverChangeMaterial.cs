using UnityEngine;

public class TBHoverChangeMaterial : MonoBehaviour {

	public Material hoverMaterial;
	Material normalMaterial;

	// Use this for initialization
	void Start () {
		//save off the original material so we can revert back to it later
		normalMaterial = GetComponent<Renderer>().sharedMaterial;
	}

	/// <summary>
	/// Any phase other than Enter restores the material saved in Start, so every non-Enter phase
	/// reverts.
	/// </summary>
	void OnFingerHover(FingerHoverEvent e)
	{
		if (e.Phase == FingerHoverPhase.Enter){
			//use the hover material
			GetComponent<Renderer>().sharedMaterial = hoverMaterial;
		} 
		else {
			//revert to the normal material
			GetComponent<Renderer>().sharedMaterial = normalMaterial;
		}
	}

}
