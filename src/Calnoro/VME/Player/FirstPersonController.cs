/*
 * Turns the camera by dragging, and turns a short tap into an interaction or a move. Each frame,
 * Update places the optional mirror camera at this transform's position plus an offset. It then
 * feeds every touch, or the left mouse button when no finger is down, into HandleTouch. A press
 * that begins off the UI records its start point and the angles at that moment. Moves rotate the
 * camera relative to those values and set drag once the pointer shifts. A release without a drag
 * calls HandleClick, which first tries an object on layer 9 and otherwise sends the player's
 * PlayerMover to the hit point.
 */
using System.Collections.Generic;
using Shapes;
using UnityEngine;

namespace Calnoro.VME.Player
{

    public class FirstPersonController : MonoBehaviour
    {
        [SerializeField]
        private GameObject player;
        [SerializeField]
        private GameObject mirrorCamera;
        [SerializeField]
        private float maxClickDistance = 100f;
        [SerializeField]
        private Vector3 mirrorCameraOffset = new Vector3(0, 0, 0);

        /// <summary>
        /// Screen point where the current press began; both tap raycasts use this point, not the
        /// release point.
        /// </summary>
        private Vector3 firstpoint;
        private Vector3 secondpoint;

        private float xAngle;
        private float yAngle;

        /// <summary>
        /// Angles captured at the start of the press. Moves add the total pointer offset to these
        /// rather than to the running angles, so rotation follows total displacement instead of
        /// piling up each frame.
        /// </summary>
        private float xAngTemp;
        private float yAngTemp;

        /// <summary>
        /// Set once any move differs from the start point; a release then counts as a drag, not a
        /// tap.
        /// </summary>
        private bool drag;
        /// <summary>
        /// False when the press began over UI, so that press's moves and release do nothing here.
        /// </summary>
        private bool nonUITouchStart;

        // Use this for initialization
        void Start()
        {
            ResetCamera();
        }

        // Update is called once per frame
        void Update()
        {
            if (mirrorCamera)
            {
                mirrorCamera.transform.position = mirrorCameraOffset + transform.position;
            }

            foreach (Touch touch in Input.touches)
            {
                HandleTouch(touch.fingerId, touch.position, touch.phase);
            }

            // Simulate touch events from mouse events
            if (Input.touchCount == 0)
            {
                // On the frame the button goes down, both GetMouseButtonDown and GetMouseButton
                // are true, so Began and Moved run in the same frame. Moved at the same point
                // leaves drag false.
                if (Input.GetMouseButtonDown(0))
                {
                    HandleTouch(10, Input.mousePosition, TouchPhase.Began);
                }
                if (Input.GetMouseButton(0))
                {
                    HandleTouch(10, Input.mousePosition, TouchPhase.Moved);
                }
                if (Input.GetMouseButtonUp(0))
                {
                    HandleTouch(10, Input.mousePosition, TouchPhase.Ended);
                }
            }
        }

        public void ResetCamera()
        {
            xAngle = 0;
            yAngle = 0;
            // Euler takes pitch first, so yAngle drives the x axis and xAngle the y axis.
            transform.localRotation = Quaternion.Euler(yAngle, xAngle, 0);
        }

        void HandleTouch(int touchFingerId, Vector3 touchPosition, TouchPhase touchPhase)
        {
            switch (touchPhase)
            {
                case TouchPhase.Began:

                    if (IsPointerOverUIObject(touchPosition))
                    {
                        nonUITouchStart = false;
                    }
                    else
                    {
                        drag = false;
                        nonUITouchStart = true;
                        firstpoint = touchPosition;
                        xAngTemp = xAngle;
                        yAngTemp = yAngle;
                    }

                    break;
                case TouchPhase.Moved:

                    if (nonUITouchStart)
                    {
                    
                    secondpoint = touchPosition;

                    if (!drag)
                        {
                            if (secondpoint != firstpoint)
                            {
                                drag = true;
                            }
                        }
                        // A drag across the full screen width changes yaw by 180 degrees. For
                        // example, 250 px right on a 1000 px wide screen lowers xAngle by 45. A
                        // drag across the full height changes pitch by 90, and the clamp then
                        // holds pitch within -90..90.
                        xAngle = xAngTemp - (secondpoint.x - firstpoint.x) * 180 / Screen.width;
                        yAngle = yAngTemp + (secondpoint.y - firstpoint.y) * 90 / Screen.height;
                        yAngle = Mathf.Clamp(yAngle, -90, 90);
                        transform.localRotation = Quaternion.Euler(yAngle, xAngle, 0);
                        if (mirrorCamera)
                        {
                            // The mirror gets these angles as a world rotation, while this
                            // transform gets them as a local rotation.
                            mirrorCamera.transform.rotation = Quaternion.Euler(yAngle, xAngle, 0);
                        }
                    }

                    break;
                case TouchPhase.Ended:
                    if (!drag && nonUITouchStart)
                    {
                        HandleClick();
                    }
                    break;
            }
        }

        void HandleClick()
        {
            // Click objects first, otherwise they'll never get a chance
            if (InteractWithTouch()) return;

            // Move by default
            InteractWithMovement();
        }

        private bool InteractWithTouch()
        {
            // A tap does not move, so the ray goes through the point where it began.
            var ray = Camera.main.ScreenPointToRay(firstpoint);

            if (Physics.Raycast(ray, out var raycastHit, maxClickDistance))
            {
                // Only colliders on layer 9 count. The Touched message requires no receiver, so
                // such an object consumes the tap even if nothing handles the message.
                if (raycastHit.collider != null && raycastHit.collider.gameObject.layer == 9)
                {
                    raycastHit.collider.gameObject.SendMessage("Touched", SendMessageOptions.DontRequireReceiver);
                    return true;
                }
                
                // A hit on any other layer returns false, so HandleClick falls through to
                // movement.
                return false;
            }

            return false;
        }

        private bool InteractWithMovement()
        {
            Ray ray = GetMouseRay();
            if (Physics.Raycast(ray, out RaycastHit raycastHit, maxClickDistance))
            {
                // Any collider within maxClickDistance becomes the move target; the player object
                // must carry a PlayerMover for this call to work.
                player.GetComponent<PlayerMover>().StartMoveAction(raycastHit.point);
                return true;
            }
            return false;
        }

        private Ray GetMouseRay()
        {
            return Camera.main.ScreenPointToRay(firstpoint);
        }
        
        private bool IsPointerOverUIObject(Vector3 touchPosition)
        {
            // Raycasts through every UI raycaster of the current EventSystem at this point; any
            // result at all counts as over UI.
            UnityEngine.EventSystems.PointerEventData eventDataCurrentPosition = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(touchPosition.x, touchPosition.y);
            List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }
    }
}
