/*
 * Bobs this transform's local height while the player's PlayerMover reports MOVING. The offset
 * from midpoint is the sine of a phase timer times bobbingAmount, scaled by agent speed clamped to
 * 0..1. When the player is not moving, the timer resets and the height returns to midpoint.
 */
using UnityEngine;

namespace Calnoro.VME.Player
{

    public class Headbobber : MonoBehaviour
    {
        public float bobbingSpeed = 0.09f;
        public float bobbingAmount = 0.1f;
        public float midpoint = 1.0f;

        [SerializeField]
        private GameObject player;

        private float timer = 0.0f;

        // Use this for initialization
        void Start()
        {
            if (!player)
            {
                Debug.LogError("Player not assigned");
            }
        }

        // Update is called once per frame
        void Update()
        {
            float waveslice = 0.0f;

            if (player.GetComponent<PlayerMover>().status == PlayerMover.StatusState.MOVING)
            {
                // The sine is taken before the timer advances, so the first moving frame gives
                // sin(0) = 0 and stays at midpoint.
                waveslice = Mathf.Sin(timer);
                timer = timer + bobbingSpeed;

                if (timer > Mathf.PI * 2)
                {
                    // Wrapping by 2π keeps the phase small without changing the sine.
                    timer = timer - (Mathf.PI * 2);
                }
            }
            else
            {
                timer = 0.0f;
            }

            Vector3 localPos = transform.localPosition;

            if (waveslice != 0)
            {
                float totalAxes = waveslice * bobbingAmount;
                // Speeds of 1 or more give full amplitude. A speed of 0.5 halves it, so with the
                // default amount of 0.1 the peak offset is 0.05.
                totalAxes = Mathf.Clamp(Mathf.Abs(player.GetComponent<PlayerMover>().agent.velocity.magnitude), 0.0f, 1.0f) * totalAxes;
                localPos.y = midpoint + totalAxes;
            }
            else
            {
                localPos.y = midpoint;
            }

            transform.localPosition = localPos;
        }
    }
}
