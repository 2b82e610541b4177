/*
 * Sets Application.targetFrameRate to wantFPS while enabled and restores the previous rate when
 * disabled; the WantFPS setter applies a new value at once.
 */
using UnityEngine;
public class SimulateFPS : MonoBehaviour
{
    protected int saveFPS;
    [SerializeField]
    protected int wantFPS = 30;

    public int WantFPS
    {
        get { return wantFPS;}
        set { wantFPS = value; OnValidate(); }
    }

    protected void OnEnable()
    {
        saveFPS = Application.targetFrameRate;
        OnValidate();
    }

    protected void OnDisable()
    {
        Application.targetFrameRate = saveFPS;
    }

    protected void OnValidate()
    {
        Application.targetFrameRate = wantFPS;
    }
}
