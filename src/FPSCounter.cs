/*
 * Counts rendered frames and shows a frame rate in a UI Text. Each Update adds one frame; when the
 * one-second Timer check returns true, the rounded rate is written and the count restarts.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour 
{
    private Timer timer;
    private const float updateTime = 1.0f;
    [SerializeField]
    private UnityEngine.UI.Text counter;
    private uint numberOfFrames;

    void Awake()
    {
        timer = new Timer(updateTime);
        timer.UpdateTimer(10000.0f);
    }

	
	// Update is called once per frame
	void Update () 
    {
        ++numberOfFrames;
        if (timer.UpdateAndCheckTimer(true))
        {
            // Divides by the fixed period rather than measured time, so 58 frames over 1.0 gives
            // "FPS: 58".
            int fps = Mathf.RoundToInt(numberOfFrames/ updateTime);
            string output = "FPS: " + fps.ToString();

            counter.text = output;

            numberOfFrames = 0;
        }
	}
}
