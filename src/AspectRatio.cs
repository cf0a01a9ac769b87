/*
 * Each frame, sets the canvas reference width to the larger of 1.8 times the screen width and
 * 1980, multiplied by the clamped zoom. For example, a 1280-pixel screen gives 2304 and a
 * 1000-pixel screen gives 1980.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectRatio : MonoBehaviour
{
    public float zoom = 1;
    private int lastWidth;
    private int lastHeight;

    private float refreshTimer;

    private CanvasScaler canvasScaler;

    public float zoomChangeAmount;
    public Vector2 zoomClamp;

    void Awake()
    {
    }

    void Start()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        // Caps the frame rate at 60.
        Application.targetFrameRate = 60;
    }

    void Update()
    {
        Vector2 referenceResolution = canvasScaler.referenceResolution;

        if (Screen.width * 1.8f >= 1980)
            referenceResolution.x = Screen.width * 1.8f;
        else
            referenceResolution.x = 1980;

        zoom = Mathf.Clamp(zoom, zoomClamp.x, zoomClamp.y);
        canvasScaler.referenceResolution = referenceResolution * zoom;

        // The code below runs at most once every 0.2 seconds.
        if (Time.time >= refreshTimer) refreshTimer = Time.time + 0.2f;
        else return;

        // Forces a canvas rebuild when the screen size differs from the stored size.
        if(lastWidth != Screen.width)
        {
            Canvas.ForceUpdateCanvases();
        }
        else if (lastHeight != Screen.height)
        {
            Canvas.ForceUpdateCanvases();
        }
    }
}
