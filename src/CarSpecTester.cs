/*
 * Holds inspector-set tuning values for testing car specs: separate acceleration, drift and gear
 * performance for the player and the AI, plus gear count, deceleration limits and factors shaping
 * acceleration by performance and gear. It has no behaviour of its own.
 */
using UnityEngine;

public class CarSpecTester : MonoBehaviour
{
    public int player_accelPerformance = 25;
    public int player_driftPerformance = 25;
    public int player_gearPerformance = 25;

    public int AI_accelPerformance = 25;
    public int AI_driftPerformance = 25;
    public int AI_gearPerformance = 25;

    public int maxGear = 6;
    public float minSpeedDuringDeceleration = 80f;
    public float prepareDriftDeceleration = -5f;
    public float driftDeceleration = -4f;

    public float unitAccelInitialValue = 35f;
    public float defaultAccelLeanFactor = 1.6f;
    public float decreaseDegreeOfLeanFactorByAccelPerformance = 0.8f;
    public float decreaseDegreeOfLeanFactorByGear = 0.8f;
    public float increaseDegreeOfInitialAccelByGear = 0.9f;
    
    public float prepareDriftDecelerationMinRatio = 0.6f;
    public float prepareDriftDecelerationMaxRatio = 0.8f;
}
