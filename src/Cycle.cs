/*
 * Drives a day cycle from a static clock shared by every instance. The fraction currentTime /
 * dayDuration sets the sun's intensity, its blue-to-red color and its X rotation.
 */
using UnityEngine;

public class Cycle : MonoBehaviour
{
    public float dayDuration;
    public Light sun;
    [SerializeField]
    private static float currentTime = 0f;
    public Transform sunTransform;

    void Update()
    {
        
        currentTime += Time.deltaTime;

        
        // Lerp clamps this fraction at 1, so after one dayDuration the sun stays at full
        // intensity, red, and at 360 degrees.
        float dayFraction = currentTime / dayDuration;

        sun.intensity = Mathf.Lerp(0.1f, 1f, dayFraction);

        
        sun.color = Color.Lerp(Color.blue, Color.red, dayFraction);

        
        float sunRotation = Mathf.Lerp(0f, 360f, dayFraction);

        sunTransform.rotation = Quaternion.Euler(sunRotation, 0f, 0f);
    }



   
}
