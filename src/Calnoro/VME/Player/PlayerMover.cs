/*
 * Moves the player through a small state machine run from Update. MoveTo and OnInteractableClick
 * walk the NavMeshAgent while STOPPED or MOVING, slowing near the goal, snapping onto it and then
 * running any pending interactable. ZoomTo and FastTrackTo disable the agent, record a return
 * point in startMarker, and glide toward endMarker as ZOOMING or FLYING. Unzoom glides back as
 * ZOOMING_BACK and re-enables the agent on arrival. A starting position read from addressable save
 * data can teleport the player once loading completes.
 */
using System;
using System.Collections;
using Calnoro.VME.Media;
using Calnoro.VME.Scripts.Baz;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Calnoro.VME.Player
{
    public class PlayerMover : MonoBehaviour
    {
        public float ZoomHeightAdjust = -0.6f;

        [SerializeField] float zoomSpeed = 2f;
        [SerializeField] float defaultFlySpeed = 5f;
        [SerializeField] float flySpeed = 5f;

        public float turnSmoothing = 15f;
        public float speedDampTime = 0.1f;
        public float slowingSpeed = 0.175f;
        public float turnSpeedThreshold = 0.5f;
        public float inputHoldDelay = 0.5f;
        private bool handleInput = true;

        public StatusState status;

        /// <summary>
        /// Empty scene objects used only as world positions: the point to return to after a zoom
        /// and the target of a zoom or flight.
        /// </summary>
        private GameObject startMarker;
        private GameObject endMarker;

        [SerializeField] FirstPersonController firstPersonController;

        public AssetReference assetRefPlayerSaveData;
        private SaveData playerSaveData;
        
        public enum StatusState
        {
            STOPPED,
            MOVING,
            ZOOMING,
            ZOOMED,
            ZOOMING_BACK,
            
            FLYING
        }

        void Start()
        {
            destinationPosition = transform.position;
            startMarker = new GameObject();
            endMarker = new GameObject();
            status = StatusState.STOPPED;
            if (GetComponent<Animator>() != null)
                GetComponent<Animator>().enabled = false;
            
            // Loading is asynchronous, so the saved starting position is applied in the callback,
            // some frames after Start.
            Addressables.LoadAssetAsync<SaveData>(assetRefPlayerSaveData).Completed += OnPlayerSaveDataLoad;
            
            // The agent only moves the position; rotation is set elsewhere, for example to face an
            // interactable on arrival.
            agent.updateRotation = false;
            
            // Cached so each input hold reuses the same wait object.
            inputHoldWait = new WaitForSeconds(inputHoldDelay);
        }

        private void OnPlayerSaveDataLoad(AsyncOperationHandle<SaveData> obj)
        {
            playerSaveData = obj.Result;

            var startingPositionName = "";

            playerSaveData.Load(startingPositionKey, ref startingPositionName);

            SetStartingPosition(startingPositionName);
            
            // The destination is reset to the new spot so a later Stopping, which snaps to
            // destinationPosition, does not pull the player back.
            destinationPosition = transform.position;
        }

        private void SetStartingPosition(string startingPositionName)
        {
            if (string.IsNullOrEmpty(startingPositionName))
            {
                return;
            }

            // An unknown name falls back to "DEFAULT" once; if that is missing too, the player
            // stays where the scene placed them.
            var startingPoint = StartingPosition.FindStartingPosition(startingPositionName);

            if (startingPoint != null)
            {
                Debug.Log("Starting position " + startingPositionName + " found");
                
                // The agent is off during the teleport so it does not hold the transform to its
                // old nav mesh position, and it takes up the new spot when turned back on.
                agent.enabled = false;

                //update the player's position. NOTE: do not update anything that will make it more complicated than this please.
                transform.position = startingPoint.position;
                transform.rotation = startingPoint.rotation;

                firstPersonController.ResetCamera();

                agent.enabled = true;
            }
            else
            {
                if (startingPositionName != "DEFAULT")
                {
                    SetStartingPosition("DEFAULT");
                }
            }
        }

        void Update()
        {
            ProcessStatus();
        }

        // The save data stays loaded while this player lives and is let go with it.
        void OnDestroy()
        {
            if (playerSaveData != null)
                Addressables.Release(playerSaveData);
        }

        public void StartMoveAction(Vector3 destination)
        {
            // A plain walk drops an interactable clicked earlier, so it does not run on arrival.
            currentInteractable = null;
            MoveTo(destination);
        }

        // Use this to move the agent
        public void MoveTo(Vector3 destination)
        {
            // Requests during a zoom or flight are ignored; the agent is disabled then.
            if ((status == StatusState.STOPPED || status == StatusState.MOVING))
            {
                destinationPosition = destination;
                agent.SetDestination(destinationPosition);
                agent.isStopped = false;
                status = StatusState.MOVING;
            }
        }

        // Use this to "zoom" the player in on and look at something
        public void ZoomTo(Transform newTarget, Vector3 offset)
        {
            // Offset x runs along the target's right, y along its forward and z along its up plus
            // ZoomHeightAdjust: an offset of (0,1,0) with the default -0.6 stops 1 unit in front
            // of the target and 0.6 below it.
            Vector3 zoomPosition = newTarget.position + newTarget.right * offset.x + newTarget.forward * offset.y + newTarget.up * (offset.z + ZoomHeightAdjust);
            
            // The return point is only recorded when leaving the nav mesh, so zooming again from a
            // zoomed state keeps the original spot to go back to.
            if ((status == StatusState.STOPPED || status == StatusState.MOVING))
                startMarker.transform.position = transform.position;
            
            endMarker.transform.position = zoomPosition;

            agent.enabled = false;
            status = StatusState.ZOOMING;
            
            OnZoom?.Invoke();
        }

        // Use this to move back to the nav mesh
        public void Unzoom()
        {
            status = StatusState.ZOOMING_BACK;

            // Tells the last touched object it lost focus before the return starts; for an
            // AudioHandler this stores the playback position.
            TouchableObject.lastTouched.OnFocusLost();
            
            OnUnzoom?.Invoke();
        }

        // Call this to dispatch on-going actions on the state (normally called on update)
        void ProcessStatus()
        {
            switch (status)
            {
                case StatusState.MOVING:
                    {
                        if (agent.pathPending) return;

                        float speed = agent.desiredVelocity.magnitude;

                        // With a stoppingDistance of 1, the player stops within 0.1 and slows
                        // within 1.
                        if (agent.remainingDistance <= agent.stoppingDistance * stopDistanceProportion)
                        {
                            Stopping(out speed);
                        }
                        else if (agent.remainingDistance <= agent.stoppingDistance)
                        {
                            Slowing(out speed, agent.remainingDistance);
                        }
                        else if (speed > turnSpeedThreshold)
                        {
                            Moving();
                        }

                        break;
                    }
                case StatusState.ZOOMING:
                    {
                        if (Vector3.Distance(transform.position, endMarker.transform.position) < 0.05f)
                        {
                            transform.position = endMarker.transform.position;
                            status = StatusState.ZOOMED;
                        }
                        else
                        {
                            // Lerp by a fraction of the remaining gap gives an easing approach: at
                            // zoomSpeed 2 and 0.02 s frames, 4% of the gap is covered each frame.
                            // The 0.05 snap ends it, and ZOOMED then holds until Unzoom.
                            transform.position = Vector3.Lerp(transform.position, endMarker.transform.position, Time.deltaTime * zoomSpeed);
                        }
                        break;
                    }
                case StatusState.ZOOMING_BACK:
                    {
                        if (Vector3.Distance(transform.position, startMarker.transform.position) < 0.05f)
                        {
                            transform.position = startMarker.transform.position;
                            agent.enabled = true;
                            status = StatusState.STOPPED;
                        }
                        else
                        {
                            // Returns at twice the zoom-in rate, then hands control back to the
                            // agent.
                            transform.position = Vector3.Lerp(transform.position, startMarker.transform.position, Time.deltaTime * zoomSpeed * 2);
                        }
                        break;
                    }
                case StatusState.FLYING:
                    {
                        if (Vector3.Distance(transform.position, endMarker.transform.position) < 0.05f)
                        {
                            transform.position = endMarker.transform.position;
                            agent.enabled = true;
                            status = StatusState.STOPPED;
                        }
                        else
                        {
                            // Constant speed rather than easing: a flySpeed of 5 covers 5 units
                            // per second.
                            transform.position = Vector3.MoveTowards(transform.position, endMarker.transform.position, Time.deltaTime * flySpeed);
                        }
                        break;
                    }
            }
        }

        private void Stopping(out float speed)
        {
            status = StatusState.STOPPED;
            agent.isStopped = true;

            // Snaps exactly onto the destination, removing the small gap left by the agent's
            // stopping distance.
            transform.position = destinationPosition;
            speed = 0f;

            if (currentInteractable)
            {
                transform.rotation = currentInteractable.interactionLocation.rotation;

                currentInteractable.Interact();

                currentInteractable = null;
                
                // Blocks OnInteractableClick for inputHoldDelay seconds so a new click cannot
                // start another interaction at once; StartMoveAction is not blocked.
                StartCoroutine(WaitForInteraction());
            }
        }


        private void Slowing(out float speed, float distanceToDestination)
        {   
            agent.isStopped = true;
            // Goes from 0 at the edge of stoppingDistance to 1 at the goal: 0.5 left of 1 gives
            // 0.5, and a speed of 0.0875 at the default slowingSpeed.
            float proportionalDistance = 1 - distanceToDestination / agent.stoppingDistance;

            // The agent is halted and the transform creeps forward by slowingSpeed per second
            // until the stop threshold is reached.
            transform.position = Vector3.MoveTowards(transform.position, destinationPosition, slowingSpeed * Time.deltaTime);
            speed = Mathf.Lerp(slowingSpeed, 0, proportionalDistance);
        }


        void Moving()
        {
            
        }

        void Zooming()
        {
        }
        
        /// <summary>
        /// Save data key under which the starting position name is stored.
        /// </summary>
        [NonSerialized] public const string startingPositionKey = "starting position";
        [NonSerialized] private Interactable currentInteractable;

        public void OnInteractableClick(Interactable interactable)
        {
            if (!handleInput)
            {
                return;
            }

            currentInteractable = interactable;
            // The walk goes to the interactable's interactionLocation, and Interact runs from
            // Stopping once the player arrives.
            MoveTo(currentInteractable.interactionLocation.position);
        }

        private IEnumerator WaitForInteraction()
        {
            handleInput = false;
            yield return inputHoldWait;
            handleInput = true;
        }

        public NavMeshAgent agent;
        private Vector3 destinationPosition;
        /// <summary>
        /// Fraction of stoppingDistance that counts as arrival; also used as the gizmo sphere
        /// radius.
        /// </summary>
        private const float stopDistanceProportion = 0.1f;
        private const float navMeshSampleDistance = 4f;
        private WaitForSeconds inputHoldWait;

        // Draw appropriate pivot points on screen for visualisation in scene view
        void OnDrawGizmos()
        {
            Gizmos.color = new Color(0, 0, 1, 1);
            Gizmos.DrawWireSphere(agent.destination, stopDistanceProportion);

            // The markers exist only after Start, so they are drawn only once play has begun.
            if (startMarker && endMarker)
            {
                Gizmos.color = new Color(0, 1, 1, 1);
                Gizmos.DrawWireSphere(startMarker.transform.position, stopDistanceProportion);

                Gizmos.color = new Color(1, 0, 0, 1);
                Gizmos.DrawWireSphere(endMarker.transform.position, stopDistanceProportion);
            }
        }

        public void FastTrackTo(Vector3 destination)
        {
            // Resets the speed to defaultFlySpeed, because the overload's speed otherwise persists
            // to later flights.
            FastTrackTo(destination, defaultFlySpeed);
        }
        
        public void FastTrackTo(Vector3 destination, float overrideFlySpeed)
        {
            flySpeed = overrideFlySpeed;
            // Like ZoomTo, keeps the earlier return point when already off the nav mesh.
            if ((status == StatusState.STOPPED || status == StatusState.MOVING))
                startMarker.transform.position = transform.position;
            
            endMarker.transform.position = destination;

            agent.enabled = false;
            status = StatusState.FLYING;
        }

        /// <summary>
        /// Raised after ZoomTo has set the ZOOMING state and markers.
        /// </summary>
        public event Action OnZoom;

        /// <summary>
        /// Raised after the focused object has been told it lost focus.
        /// </summary>
        public event Action OnUnzoom;
    }
}
