/*
 * Handles a zoomable object. A floating icon child, added in Start, is moved toward the main
 * camera, turned to face the player, scaled with distance and faded by distance each Update.
 * LateUpdate then uses that frame's distance to enable the touch collider only within 3 units.
 * ActivateZoom hands the object and its scaled offset to the player's PlayerMover.ZoomTo.
 */
using UnityEngine;
using Calnoro.VME.Player;


namespace Calnoro.VME
{
    public class Zoom : MonoBehaviour
    {
        // Variables related to the cose picture of items
        public float floatingIconScale = 1; // scale of the the picture on zoom
        public float floatingIconDistance = 0.3f; // Distance from the object
        public GameObject previousZoom, nextZoom; // Previous nexst viewing point

        public Sprite floatingIconSprite; // contains the pictore for close view
        private Vector3 floatingIconInitialScale;

        public Vector3 zoomOffset = new Vector3(0, 1, 0);

        private GameObject floatingIcon;

        /// <summary>
        /// Distance to the player, despite the name; written in Update and read in LateUpdate the
        /// same frame.
        /// </summary>
        public float distFromCamera;

        private float touchRange = 3;

        private GameObject player;

        private Collider touchCollider;

        private void Awake()
        { 
            touchCollider = GetComponent<Collider>();
        }

        private void Start()
        {
            player = GameObject.FindGameObjectWithTag("Player");
            InitialiseFloatingIcon();
        }

        private void Update()
        {
            UpdateFloatingIcon();
        }

        /// <summary>
        /// Runs after Update so the collider decision uses this frame's distance: at 3 units or
        /// closer the object can be touched, beyond that it cannot.
        /// </summary>
        private void LateUpdate()
        {
            if (distFromCamera <= touchRange)
            {
                touchCollider.enabled = true;
            }
            else
            {
                touchCollider.enabled = false;
            }
        }

        public void ActivateZoom()
        {
            // The offset is scaled by the object's x scale, so an object scaled 2 with an offset
            // of (0,1,0) zooms from 2 units in front.
            GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerMover>()
                .ZoomTo(gameObject.transform,
                    zoomOffset *
                    gameObject.transform
                        .localScale.x); // hotfix on offset z value
        }

        private void InitialiseFloatingIcon()
        {
            floatingIcon = new GameObject();

            floatingIcon.transform.position = transform.position + transform.forward * floatingIconDistance;
            floatingIcon.transform.rotation = transform.rotation;
            floatingIcon.name = "FloatingIcon";
            floatingIcon.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            floatingIcon.AddComponent<SpriteRenderer>();

            SpriteRenderer sr = floatingIcon.GetComponent<SpriteRenderer>();

            if (floatingIconSprite)
            {
                sr.sprite = floatingIconSprite;
            }

            // Parenting via transform.parent keeps the world scale, so the local scale changes
            // under a scaled parent; the base scale is read after this for that reason.
            floatingIcon.transform.parent = gameObject.transform;
            floatingIconInitialScale = floatingIcon.transform.localScale;
        }

        private void UpdateFloatingIcon()
        {
            distFromCamera = Vector3.Distance(transform.position, player.transform.position);

            // Scale grows linearly with distance to stay a steady size on screen: at distance 2
            // with scale 1, 0.1 × 2 × 1 × 0.9 gives 0.18.
            floatingIcon.transform.localScale =
                floatingIconInitialScale * distFromCamera * floatingIconScale *
                0.9f; // this scaling is to ensure it is always readable (and a fraction smaller than screen

            floatingIcon.transform.LookAt(player.transform);

            float moveTowardsCameraAmount = floatingIconDistance;

            // Positioned toward the main camera but turned toward the player object.
            Vector3 direction = Camera.main.transform.position - transform.position; // the icon now moves towards the camera and not the player
            floatingIcon.transform.position =
                transform.position + direction.normalized * moveTowardsCameraAmount; // movement based on distance

            float dMax = 3.5f;
            float dMin = 2.5f;
            float dMaxFade = 2f;
            float dMinFade = 1f;

            // Full opacity at 2.5 units or closer, fading to none at 3.5: at distance 3 the value
            // is 0.5.
            float iconOpacity = 1 - Mathf.Clamp01((distFromCamera - dMin) / (dMax - dMin));
            // Second fade near the object: 0 at 1 unit or less, 1 at 2 or more; at distance 1.5 it
            // is 0.5.
            float onTouchFade = Mathf.Clamp01((distFromCamera - dMinFade) / (dMaxFade - dMinFade));
            Color color = floatingIcon.GetComponent<SpriteRenderer>().color;

            // Beyond 2 units the far fade applies, so between 2 and 2.5 the icon is fully shown;
            // closer than 2 it fades out as the player nears.
            if (distFromCamera > dMaxFade)
            {
                color.a = iconOpacity;
            }
            else
            {
                color.a = onTouchFade;
            }

            floatingIcon.GetComponent<SpriteRenderer>().color = color;
        }

        void OnDrawGizmosSelected() //debbuging to see approximate location where the camera will go to
        {
            // Uses the same axes as ZoomTo but leaves out ZoomHeightAdjust, so the player's actual
            // stop sits that much further along the object's up axis.
            Vector3 zoomPosition = zoomOffset * gameObject.transform.localScale.x;
            Vector3 cameraPosition = transform.position + transform.right * zoomPosition.x +
                                     transform.forward * zoomPosition.y + transform.up * zoomPosition.z;
            Gizmos.color = new Color(0, 0, 1, 0.5f);
            Gizmos.DrawLine(transform.position, cameraPosition);
            Gizmos.color = new Color(1, 0, 0, 1);
            Gizmos.DrawSphere(cameraPosition, 0.025f); // pivot position

            Gizmos.color = new Color(1, 1, 0, 1);
            Gizmos.DrawWireSphere(transform.position, floatingIconDistance); // floating icon distance
        }
    }
}
