/*
 * Produces a value that ramps from 0 to 1, or from 1 to 0, over a set duration. As a plain class,
 * its Update must be called by the owner each frame; GetValue reads the current value.
 */
using UnityEngine;

public class Fader
{
    public float originValue;
    public bool isFading = false;

    bool isIncrease;

    float accVaule;
    float duration;
    float accTime;

    void Start()
    {

    }

    public void Init(float originVal)
    {
        originValue = originVal;
    }

    public void Begin(bool increase, float dur = 1.0f)
    {
        isFading = true;

        isIncrease = increase;

        if (increase) accVaule = 0;
        else accVaule = 1.0f;

        accTime = 0f;
        duration = dur;
    }

    /// <summary>
    /// Restarts the same ramp from its beginning, but only while one is in progress.
    /// </summary>
    public void Reset()
    {
        if (!isFading) return;

        Begin(isIncrease, duration);
    }

    public float GetValue()
    {
        return accVaule;
    }

    public void Update()
    {
        if (!isFading) return;

        // With dur 2, an increasing ramp reads 0.25 after 0.5 s; once past the end it clamps to 1
        // or 0 and stops fading.
        accTime += Time.deltaTime;

        if (isIncrease)
        {
            accVaule = accTime / duration;
            if (1f <= accVaule)
            {
                isFading = false;
                accVaule = Mathf.Clamp01(accVaule);
            }
        }
        else
        {
            accVaule = 1.0f - accTime / duration;
            if (accVaule <= 0f)
            {
                isFading = false;
                accVaule = Mathf.Clamp01(accVaule);
            }
        }
    }
}
