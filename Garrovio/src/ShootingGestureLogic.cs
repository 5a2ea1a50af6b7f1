/*
 * Turns a vertical mouse or touch drag into a shot value. StartGestureTracking arms it, a press
 * records the start height, and a release or one second of holding submits the drag through the UI
 * slider and ShootingLogic.OnUserInput. Once submitted it stays idle until armed again.
 */
using UnityEngine;
using Common.Utils;
using Common.Signal;
using Garrovio;

public class ShootingGestureLogic : MonoBehaviour
{

    /// <summary>
    /// Heights as fractions of screen height.
    /// </summary>
    float startPos;
    float currentPos;
    float shotTimer;
    /// <summary>
    /// Set from press until a timeout submit; startInput is true while armed.
    /// </summary>
    bool getInput;
    bool startInput;
    UIPanelShooting shootingUI;

    void Start()
    {
        shootingUI = Factory.Get<UIPanelShooting>();
        StopGestureTracking();

    }
    private void Update()
    {            
     
        if (startInput)
        {
            if (getInput)
            {
                shotTimer += 1 * Time.deltaTime;
                // Holding longer than one second submits the drag position reached so far.
                if (shotTimer > 1)
                {
                    getInput = false;
                    shotTimer = 0;
                    startInput = false;
                    shootingUI.SetAccuracySlider(currentPos);
                    Factory.Get<ShootingLogic>().OnUserInput();
                }
            }

            if (Input.GetMouseButtonDown(0) && !getInput)
            {
                getInput = true;
                startPos = Input.mousePosition.y / Screen.height;
            }
            else if (Input.GetMouseButton(0) && getInput)
            {
                // Half the screen height maps to 1.0: pressing at 0.2 and dragging to 0.6 gives
                // (0.6 - 0.2) / 0.5 = 0.8; a downward drag goes negative.
                currentPos = ((Input.mousePosition.y / Screen.height) - startPos) / 0.5f;
            }
            else if (Input.GetMouseButtonUp(0) && getInput)
            {
                currentPos = ((Input.mousePosition.y / Screen.height) - startPos) / 0.5f;
                shootingUI.SetAccuracySlider(currentPos);

                startInput = false;
                Factory.Get<ShootingLogic>().OnUserInput();
            }
        }

    }

    public void StartGestureTracking()
    {
        startInput = true;
        getInput = false;
        shotTimer = 0;
    }
    public void StopGestureTracking()
    {
        startInput = false;
        getInput = false;
        shotTimer = 0;
    }

    /// <summary>
    /// True while armed or while a press is tracked; after a release getInput stays set until the
    /// next Start or Stop call.
    /// </summary>
    public bool HasInpute
    {
        get { return getInput || startInput; }
    }

    public bool DoneInput
    {
        get { return startInput; }
    }
}
