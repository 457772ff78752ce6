/*
 * Menu button that switches scenes. ChangeScene sets the player's current country when one is
 * assigned, saves startingLocation under PlayerMover's starting-position key, starts the
 * fade-and-load of the addressable scene, and hides both canvases. Awake labels the button with
 * its game object's name, in edit mode as well.
 */
using MivoRia.Country;
using Calnoro.VME.Player;
using Calnoro.VME.Scripts.Baz;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;

[ExecuteAlways]
public class SceneChangeMenuButton : MonoBehaviour
{
    [SerializeField] private AssetReference scene;
    [SerializeField] private GameObject locationsCanvas;
    [SerializeField] private GameObject countriesCanvas;
    [SerializeField] private Country country;
    [SerializeField] private TMP_Text text;

    [SerializeField] private string startingLocation = "";

    public void ChangeScene()
    {
        if (country)
        {
            Singleton<PlayerData>.Instance.currentCountry = country;
        }

        SceneController.Instance.playerSaveData.Save(PlayerMover.startingPositionKey, startingLocation);
        SceneController.Instance.FadeAndLoadScene(scene);
        locationsCanvas.SetActive(false);
        countriesCanvas.SetActive(false);
    }

    private void Awake()
    {
        SetButtonLabel();
    }

    private void SetButtonLabel()
    {
        text.text = gameObject.name;
    }
}
