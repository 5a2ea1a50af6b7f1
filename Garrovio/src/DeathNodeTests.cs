/*
 * Moves an Image fill back and forth between empty and full.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathNodeTests : MonoBehaviour
{
    [SerializeField]
    private Image fill;

    private bool fillUp = false;
    /// <summary>
    /// Starts at full with fillUp false, so the first sweep drains.
    /// </summary>
    private float fillValue = 1;
    void Start()
    {

    }
    /// <summary>
    /// Each step changes the fill by a third of the step time, so one sweep takes about three
    /// seconds. When a bound is reached, that step only flips direction.
    /// </summary>
    private void FixedUpdate()
    {
        if (fillUp)
        {
            if (fillValue >= 1)
            {
                fillUp = false;
                return;
            }

            fillValue = fillValue + Time.deltaTime/3;
            fill.fillAmount = fillValue;
        }
        else
        {
            if (fillValue <= 0)
            {
                fillUp = true;
                return;
            }

            fillValue = fillValue - Time.deltaTime/3;
            fill.fillAmount = fillValue;
        }
    }
}
