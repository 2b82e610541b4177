/*
 * Samples the frame rate refreshRate times a second in a coroutine started on each enable, and
 * stores it in _fps as a whole-number string.
 */
using System;
using System.Collections;
using UnityEngine;

public class StatsUI : MonoBehaviour
{
    [Range(0.0f, 30.0f)]
    public float refreshRate = 5;

    public bool displayUI = true;
    public bool displayFPS = true;

    private readonly GUIStyle mEmptyStyle = new GUIStyle();

    private string _fps;
    private bool _isCompleteGUI;
    private GUIStyle _labelStyle;

    public void OnEnable()
    {
        StartCoroutine(UIWorker());
    }

    private void SetupGUI(ref bool isComplete)
    {
        if(!BRARIMEX.Property.Set(ref isComplete, true)) return;
        _labelStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = 16, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleLeft
        };
    }

    private IEnumerator UIWorker()
    {
        while(true)
        {
            while(refreshRate <= 0) yield return null;

            // Taken from the last frame alone: a deltaTime of 0.02 gives "50".
            _fps = string.Format("{0:0}", 1.0f / Time.deltaTime);

            yield return new WaitForSeconds(1.0f / refreshRate);
        }
    }
}
