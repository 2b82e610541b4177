/*
 * Shows itself only while the camera target carries an NPCBase. When used, it spawns an
 * NpcScreenshot focused on that NPC.
 */
using Brineria.Game.AI;
using Brineria.UI.uGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NpcScreenshotWidget : MonoBehaviour
{
    private NPCBase npc;
    private CameraControl cameraControl;
    private void Awake()
    {
        // The static subscription keeps working while this object is inactive, so it can
        // reactivate itself; the null call hides it until a target arrives.
        CameraControl.OnTargetChanged += TargetChanged;
        TargetChanged(null);
    }

    private void OnDestroy()
    {
        CameraControl.OnTargetChanged -= TargetChanged;
    }

    private void TargetChanged(Transform target)
    {
        Debug.Log("target changed = " + target);
        npc = target ? target.GetComponent(typeof(NPCBase)) as NPCBase : null;
        gameObject.SetActive(npc != null);
    }

    public void SwitchToCamera()
    {
        var es = new GameObject("NpcScreenshot").AddComponent<NpcScreenshot>();
        
        es.Focus(npc);
    }
}
