/*
 * Slides a pair of doors open while a collider enters this trigger and back when one leaves, using
 * one-second sine-eased LeanTween moves. Any collider counts. Start records the closed local
 * positions of the left/right pair on x, or the top/bottom pair on y when no left door is
 * assigned. OpenDoors and CloseDoors choose the pair by the same test, so the shared fields hold x
 * or y values to match. Opening moves the first door up by slideDistance and the second down by
 * it; closing returns both to the recorded values.
 */
using UnityEngine;

public class DoorTrigger : MonoBehaviour
{
    [SerializeField] private GameObject leftDoor;
    [SerializeField] private GameObject rightDoor;
    [SerializeField] private GameObject topDoor;
    [SerializeField] private GameObject bottomDoor;

    /// <summary>
    /// Local distance each door travels. For example, a left door closed at x=0.5 opens to 2.5, and
    /// its right partner closed at -0.5 opens to -2.5.
    /// </summary>
    private float slideDistance = 2f;

    /// <summary>
    /// The closed positions: x of the left/right doors, or y of top/bottom when no left door is
    /// set.
    /// </summary>
    private float _leftOrTopClosed;
    private float _rightOrBottomClosed;
    
    // Start is called before the first frame update
    void Start()
    {
        if (leftDoor)
        {
            _leftOrTopClosed = leftDoor.transform.localPosition.x;
            _rightOrBottomClosed = rightDoor.transform.localPosition.x;

            return;
        }

        if (topDoor)
        {
            _leftOrTopClosed = topDoor.transform.localPosition.y;
            _rightOrBottomClosed = bottomDoor.transform.localPosition.y;

        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    private void OnTriggerEnter(Collider other)
    {
        OpenDoors();
    }
    private void OnTriggerExit(Collider other)
    {
        CloseDoors();
    }

    private void OpenDoors()
    {
        if (leftDoor)
        {
            LeanTween.moveLocalX(leftDoor, _leftOrTopClosed + slideDistance, 1f).setEaseInOutSine();
            LeanTween.moveLocalX(rightDoor, _rightOrBottomClosed - slideDistance, 1f).setEaseInOutSine();

            return;
        }

        if (topDoor)
        {
            LeanTween.moveLocalY(topDoor, _leftOrTopClosed + slideDistance, 1f).setEaseInOutSine();
            LeanTween.moveLocalY(bottomDoor, _rightOrBottomClosed - slideDistance, 1f).setEaseInOutSine();

        }
    }

    private void CloseDoors()
    {
       if (leftDoor)
       {
            LeanTween.moveLocalX(leftDoor, _leftOrTopClosed, 1f).setEaseInOutSine();
            LeanTween.moveLocalX(rightDoor, _rightOrBottomClosed, 1f).setEaseInOutSine();

            return;
       }
       
       if (topDoor)
       {
            LeanTween.moveLocalY(topDoor, _leftOrTopClosed, 1f).setEaseInOutSine();
            LeanTween.moveLocalY(bottomDoor, _rightOrBottomClosed, 1f).setEaseInOutSine();
       }
    }
    
    
}
