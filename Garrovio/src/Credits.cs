/*
 * Scrolls a credits object upward while the component is enabled, and resets it when disabled or
 * finished. OnEnable turns on movement and the parent's ScrollRect. Each Update moves the object
 * up and refreshes the distance and the start and end positions shown in the inspector.
 * disableCredits stops the movement, sets the world y back to 0, turns the ScrollRect off and
 * notifies the SettingManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
    private bool moveCredits;
    private float speed = 700;
    private ScrollRect myScroll;
    [SerializeField] private GameObject creditsParent;
    [SerializeField] private float distance;
    [SerializeField] private Vector3 startPos;
    [SerializeField] private Vector3 endPos;
 
    void Awake()
    {
        myScroll = creditsParent.GetComponent<ScrollRect>();
    }
    public void OnEnable()
    {
        moveCredits = true;
        myScroll.enabled = true;
    }
 
    public void OnDisable()
    {
        disableCredits();
    } 
 
    void disableCredits()
    {
        moveCredits = false;
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);   
        myScroll.enabled = false;
        Common.Utils.Factory.Get<SettingManager>().disableCredits();
    }
 
    void Update()
    {
        if (moveCredits)
        {
            Vector3 move = transform.position;
            if (getCurrentDistance(11420) > 150)
            {
                distance = getCurrentDistance(11420);
                startPos = transform.position;
                endPos = getEndPos(11420);
                // Uses the fixed step rather than the frame time, so each frame moves the same
                // amount: 700 × 0.02 = 14 units with a 0.02 step. The speed in units per second
                // therefore follows the frame rate.
                transform.Translate(Vector3.up*speed*Time.fixedDeltaTime);
            }
            else
            {
                disableCredits();
            }
        }
    }
 
    /// <summary>
    /// Returns the distance left from the position to the end of the roll, at world y = z (the roll
    /// starts at y 0, where disableCredits puts it back).
    /// </summary>
    float getCurrentDistance(float z)
    {
        return Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(transform.position.x , z));
    }
 
    Vector3 getEndPos( float z)
    {
        return new Vector3(transform.position.x, transform.position.y + z, 0);
    }
}
