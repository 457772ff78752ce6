/*
 * Gives and takes video focus when an object tagged "Player" enters or leaves this trigger, and
 * calls the focus hooks directly, so lastTouched is never changed.
 */
using Calnoro.VME.Player;
using UnityEngine;

namespace Calnoro.VME.Media
{
    public class VideoTriggerHandler : VideoHandler
    {
        public void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                OnFocus();
            }
        }

        public void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                OnFocusLost();
            }
        }
    }
}
