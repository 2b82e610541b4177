/*
 * Component with empty Start and Update methods and no behaviour.
 */
using UnityEngine;

public class CutSceneRoute : MonoBehaviour 
{
	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}
}
