/*
 * Runs a day-night cycle from a single scene instance registered in Awake. Each frame currentTime
 * advances by deltaTime × timeMultiplier and is shown as HH:mm. The sun's pitch moves from 0° to
 * 180° between sunrise and sunset and from 180° to 360° through the night. Its intensity and
 * colour temperature then follow lightChangeCurve, evaluated on how directly the sun points
 * downward. Only the time of day matters; the date part of currentTime is never read.
 */
using System;
using TMPro;
using UnityEngine;

public class TimeController : MonoBehaviour
{
    public static TimeController Singleton
    {
        get; private set;
    }

    [SerializeField] private float sunYRotation;
    [SerializeField] private TextMeshProUGUI timeText;
    public float timeMultiplier;
    [SerializeField] private Light sunLight;
    public float startHour;

    [SerializeField] private float sunriseHour;
    [SerializeField] private float sunsetHour;

    [SerializeField] private Color dayAmbientLight;
    [SerializeField] private Color nightAmbientLight;

    [SerializeField] private AnimationCurve lightChangeCurve;

    [SerializeField] private float maxSunLightIntensity;
    [SerializeField] private float maxSunLightTemperature;

    [SerializeField] private Light moonLight;
    [SerializeField] private float maxMoonLightIntensity;

    public DateTime currentTime;
    private TimeSpan sunriseTime;
    private TimeSpan sunsetTime;

    private void Awake()
    {
        // Check if an instance already exists
        if (Singleton != null && Singleton != this)
        {
            // A duplicate removes only its own component and leaves the existing Singleton in
            // place.
            Destroy(this);
            return;
        }
        Singleton = this;
    }

    void Start()
    {
        // Today at midnight plus startHour: 7.5 gives 07:30.
        currentTime = DateTime.Now.Date + TimeSpan.FromHours(startHour);
        sunriseTime = TimeSpan.FromHours(sunriseHour);
        sunsetTime = TimeSpan.FromHours(sunsetHour);
    }

    void Update()
    {
        UpdateTimeOfDay();
        RotateSun();
        UpdateLightSettings();
    }

    private void UpdateTimeOfDay()
    {
        // At a multiplier of 100, one real second is 100 game seconds, so a game day lasts 864 s,
        // or 14.4 minutes.
        currentTime = currentTime.AddSeconds(Time.deltaTime * timeMultiplier);

        if (timeText != null)
        {
            timeText.text = currentTime.ToString("HH:mm");
        }
    }

    private void RotateSun()
    {
        float sunLightRotation;

        // Sunrise to sunset
        if (currentTime.TimeOfDay > sunriseTime && currentTime.TimeOfDay < sunsetTime)
        {
            TimeSpan sunriseToSunsetDuration = CalculateTimeDifference(sunriseTime, sunsetTime);
            TimeSpan timeSinceSunrise = CalculateTimeDifference(sunriseTime, currentTime.TimeOfDay);

            // With sunrise 6, sunset 18 and time 9, the fraction is 180 / 720 = 0.25, giving a 45°
            // pitch.
            double percentage = timeSinceSunrise.TotalMinutes / sunriseToSunsetDuration.TotalMinutes;

            sunLightRotation = Mathf.Lerp(0, 180, (float)percentage);
        }
        // Sunset to sunrise
        else
        {
            // With the same hours at 00:00, the night lasts 12 h and 6 h have passed since sunset,
            // so the fraction is 0.5 and the pitch 270°.
            TimeSpan sunsetToSunriseDuration = CalculateTimeDifference(sunsetTime, sunriseTime);
            TimeSpan timeSinceSunset = CalculateTimeDifference(sunsetTime, currentTime.TimeOfDay);

            double percentage = timeSinceSunset.TotalMinutes / sunsetToSunriseDuration.TotalMinutes;

            sunLightRotation = Mathf.Lerp(180, 360, (float)percentage);
        }

        sunLight.transform.rotation = Quaternion.Euler(sunLightRotation, sunYRotation, 0);
    }

    private void UpdateLightSettings()
    {
        // The dot product is 1 when the sun points straight down, 0 at the horizon and negative
        // below it.
        float dotProduct = Vector3.Dot(sunLight.transform.forward, Vector3.down);
        // Mathf.Lerp clamps its factor to 0 to 1, so curve values below 0 give no light and values
        // above 1 give the maximum.
        sunLight.intensity = Mathf.Lerp(0, maxSunLightIntensity, lightChangeCurve.Evaluate(dotProduct));
        // The colour runs from 1500 K at factor 0 to maxSunLightTemperature at full factor.
        sunLight.colorTemperature = Mathf.Lerp(1500, maxSunLightTemperature, lightChangeCurve.Evaluate(dotProduct));
    }

    /// <summary>
    /// Returns how long from fromTime forward to toTime on a 24 h clock: 18:00 to 06:00 gives −12
    /// h, and adding 24 h makes it 12 h.
    /// </summary>
    private TimeSpan CalculateTimeDifference(TimeSpan fromTime, TimeSpan toTime)
    {
        TimeSpan difference = toTime - fromTime;

        if (difference.TotalSeconds < 0)
        {
            difference += TimeSpan.FromHours(24);
        }

        return difference;
    }
}
