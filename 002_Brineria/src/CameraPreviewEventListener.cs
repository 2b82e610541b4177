/*
 * Advances CameraPreview to the next camera when finished() is called.
 */
using UnityEngine;

public class CameraPreviewEventListener : MonoBehaviour
{

	public void finished()
	{
		CameraPreview.PlayNext();
	}

}
