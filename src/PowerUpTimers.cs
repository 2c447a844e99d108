/*
 * Shows a countdown both as hh:mm:ss text and as a fill that shrinks from 1 to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PowerUpTimers : MonoBehaviour {
    public TextMeshProUGUI text;
    public Image fill;
    
    public void SetTime(System.TimeSpan time, float sec = 120) 
    {
        // Dropping everything after the first dot removes fractional seconds: 00:01:05.4230000
        // becomes 00:01:05, and with sec 120 the fill is 65/120 ≈ 0.54.
        text.text = time.ToString().Split('.')[0];
        fill.fillAmount = (float)(time.TotalSeconds / sec);
    }

}
