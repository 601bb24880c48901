/*
 * Copies play time, kill counts and altitude from ShipGameManager into text fields every frame and
 * colours the altitude reading by band.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CounterAndTimerUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _minutesText;
    [SerializeField] private TextMeshProUGUI _secondsText;

    [SerializeField] private TextMeshProUGUI _counterMaxText;
    [SerializeField] private TextMeshProUGUI _counterCurrentText;
    [SerializeField] private TextMeshProUGUI _altimeterText;
    void Update()
    {
        // Minutes and seconds are split from one seconds value: 125.3 gives (int)125 / 60 = 2
        // minutes and 125.3 % 60 = 5.3 seconds, shown as "2" and "5.3".
        _minutesText.text = ((int)ShipGameManager.instance.currentPlayTime / 60).ToString("F0");
        _secondsText.text = (ShipGameManager.instance.currentPlayTime % 60f).ToString("F1");
        _counterCurrentText.text = ShipGameManager.instance.currentKillCount.ToString();
        _counterMaxText.text = ShipGameManager.instance.maxKillCount.ToString();

        AltitudeColorChange();
    }

    void AltitudeColorChange()
    {
        // Altitude is the gunner's distanceBetween minus the surface value, so the surface reads
        // 0.
        float currentAlt = ShipGameManager.instance._gunnerAI.distanceBetween - ShipGameManager.instance._earthSurface;
        _altimeterText.text = currentAlt.ToString("F1");

        // The white test uses the raw distance, not the altitude. Green needs an altitude strictly
        // between 200 and _leftOrbit - 200, red is 200 or less, and a value matching none of these
        // keeps the previous colour.
        if (ShipGameManager.instance._gunnerAI.distanceBetween >= ShipGameManager.instance._leftOrbit - 200)
        {
            _altimeterText.color = Color.white;
        }
        else if (currentAlt > 200 && currentAlt < ShipGameManager.instance._leftOrbit - 200)
        {
            _altimeterText.color = Color.green;
        }
        else if (currentAlt <= 200)
        {
            _altimeterText.color = Color.red;

        }
    }

    IEnumerator FadeTo(Color targetColor, float duration)//method to fade the altimeter text towards a colour, but only once.
    {
        Color startColor = _altimeterText.color;

        // t climbs by Time.deltaTime / duration each frame, so the lerp covers about duration
        // seconds, and yield return null resumes the loop on the next frame.
        for (float t = 0; t < 1; t += Time.deltaTime / duration)
        {
            _altimeterText.color = Color.Lerp(startColor, targetColor, t);
            yield return null;
        }
    }
}
