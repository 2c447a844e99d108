/*
 * Fits the main camera and two UI canvases to the screen's aspect ratio once at start. It also
 * declares LineClass, a serializable holder of three levels.
 */
using UnityEngine;
using UnityEngine.UI; 

public class CameraScript : MonoBehaviour
{
    public RectTransform canvas;
    public RectTransform BGCanvas;

    public float gameWidth = 11.9f;
    public float heightSize = 1000;

    // Use this for initialization
    void Start()
    {
        float width, height;

        width = gameWidth / Camera.main.aspect;

       
        // Example with aspect 0.5: width = 11.9 / 0.5 = 23.8, orthographicSize becomes 11.9, the
        // margin is 0.0625, and the canvas height becomes 1027 + 0.0625 * 1000 = 1089.5 while
        // BGCanvas stays at 1027.
        float canvasYMargin = Mathf.Abs(Camera.main.aspect * 100f / 100f - 0.5625f);

        if (Camera.main.aspect * 100f / 100f < 0.5625f)
        {
            Camera.main.orthographicSize = width / 2;

            canvas.sizeDelta = new Vector2(canvas.sizeDelta.x, 1027 + canvasYMargin * heightSize);
            BGCanvas.sizeDelta = new Vector2(canvas.sizeDelta.x, 1027);
        }
        else
        {
            // Aspects of 0.5625 or more leave orthographicSize unchanged and set both widths from
            // the canvas's current height times the aspect.
            canvas.sizeDelta = new Vector2(canvas.sizeDelta.y*Camera.main.aspect, 1027);
            BGCanvas.sizeDelta = new Vector2(canvas.sizeDelta.y * Camera.main.aspect, 1027);
        }
    }
}

[System.Serializable]
public class LineClass
{
    public int rateLevel;
    public int reloadLevel;
    public int earningLevel;

    /// <summary>
    /// Every level starts at 1.
    /// </summary>
    public LineClass()
    {
        rateLevel = 1;
        reloadLevel = 1;
        earningLevel = 1;
    }
}
