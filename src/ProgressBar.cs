/*
 * Stretches a RectTransform's width from zero to its starting width over five seconds, then snaps
 * back and repeats.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    private RectTransform progressBarFill;
    private float total = 5f;
    private float progress = 0f;
    private Vector2 barSize;

    // Start is called before the first frame update
    void Start()
    {
        progressBarFill = GetComponent<RectTransform>();
        barSize = progressBarFill.sizeDelta;
    }

    // Update is called once per frame
    void Update()
    {
        if (progress < total)
            progress = progress + Time.deltaTime;
        else
            progress = 0f;

        float fraction = progress / total;
        progressBarFill.sizeDelta = new Vector2(fraction * barSize.x, barSize.y);
    }
}
