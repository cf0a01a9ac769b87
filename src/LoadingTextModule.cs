/*
 * Animates a "Loading" label in 0.4-second steps, cycling through zero to three trailing dots.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingTextModule : MonoBehaviour
{
    public Text text;
    /// <summary>
    /// Starts at 0, so the first Update writes the text at once.
    /// </summary>
    private float loadingTimer = 0f;
    private int dotCount = 0;

    private void Update()
    {
        if (Time.time >= loadingTimer)
        {
            loadingTimer = Time.time + .4f;
            text.text = "Loading";
            for (var i = 0; i < dotCount; i++)
            {
                text.text += ".";
            }

            dotCount++;
            // dotCount runs 0, 1, 2, 3 and wraps, giving "Loading", "Loading.", "Loading..",
            // "Loading...".
            if (dotCount > 3)
            {
                dotCount = 0;
            }
        }
    }
}
