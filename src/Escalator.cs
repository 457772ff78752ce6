/*
 * Sends the player to endPosition when a collider tagged Player enters this trigger. It calls
 * FastTrackTo with 1.5 on the PlayerMover that Start looked up from the Player-tagged object.
 */
using UnityEngine;
using Calnoro.VME.Player;

public class Escalator : MonoBehaviour
{
    public Transform endPosition;
    
    private GameObject _player;

    private PlayerMover _playerMover;
    
    // Start is called before the first frame update
    void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player");
        _playerMover = _player.GetComponent<PlayerMover>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            _playerMover.FastTrackTo(endPosition.position, 1.5f);
        }
    }
   
}
