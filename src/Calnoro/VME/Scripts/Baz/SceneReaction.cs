using Calnoro.VME.Player;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Calnoro.VME.Scripts.Baz
{
    /// <summary>
    /// A portal's reaction: stores where the player is to start and changes to the room, as the
    /// scene change menu does.
    /// </summary>
    [CreateAssetMenu(fileName = "SceneReaction", menuName = "Calnoro/VME/SceneReaction")]
    public class SceneReaction : DelayedReaction
    {
        public AssetReference scene;
        public string startingPointInSceneName;

        protected override void ImmediateReaction()
        {
            SceneController.Instance.playerSaveData.Save(PlayerMover.startingPositionKey, startingPointInSceneName);
            SceneController.Instance.FadeAndLoadScene(scene);
        }
    }
}
