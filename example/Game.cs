using System;
using System.IO;
using Calnoro.VME.Scripts.Baz;
using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>
/// What Unity's build holds: the asset server over the media, the scenes in build order and the
/// assets that the Addressables catalog serves.
/// </summary>
public static class Game
{
    /// <summary>The one SaveData asset: SceneController's and PlayerMover's reference alike.</summary>
    public static SaveData PlayerSaveData;

    public static void Setup()
    {
        Stubs.AssetServer.Start(Path.Combine(AppContext.BaseDirectory, "assets"));
        PlayerSaveData = Build.Asset<SaveData>("PlayerSaveData");
        Addressables.Catalog["PlayerSaveData"] = PlayerSaveData;
        SystemScenes.Register();
        FoyerScene.Register();
        CountryRoomScene.Register();
    }
}
