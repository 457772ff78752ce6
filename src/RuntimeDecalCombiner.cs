/*
 * Merges EasyDecal projections into one mesh per texture atlas at runtime. The public Combine
 * keeps decals whose Source is Decal and that have a projector, then groups them by atlas. Each
 * non-empty group becomes a new game object holding the atlas material and a baked mesh. Every
 * decal merged this way has its own game object deactivated. The returned list holds the new
 * objects and is empty when no decal qualifies.
 */
using System.Collections.Generic;
using ch.sycoforge.Decal;
using ch.sycoforge.Decal.Projectors.Geometry;
using UnityEngine;

public class RuntimeDecalCombiner
{

    public static List<GameObject> Combine(IList<EasyDecal> decals)
    {
        Dictionary<DecalTextureAtlas, List<EasyDecal>> mappings = new Dictionary<DecalTextureAtlas, List<EasyDecal>>();

        for (int i = 0; i < decals.Count; i++)
        {
            EasyDecal decal = decals[i];

            // Decals that fail this test are left active and untouched.
            if (decal.Source == SourceMode.Decal && decal.Projector != null)
            {
                if (!mappings.ContainsKey(decal.Atlas))
                {                    
                    mappings.Add(decal.Atlas, new List<EasyDecal>());                    
                }

                mappings[decal.Atlas].Add(decal);
            }
        }

        return Combine(mappings);
    }

    private static List<GameObject> Combine(Dictionary<DecalTextureAtlas, List<EasyDecal>> mappings)
    {
        List<GameObject> combinedObjects = new List<GameObject>();

        if (mappings.Count > 0)
        {
            foreach (DecalTextureAtlas atlas in mappings.Keys)
            {
                IList<EasyDecal> decals = mappings[atlas];

                GameObject combinedGameObject = Combine(decals, atlas);

                if (combinedGameObject != null)
                {
                    combinedObjects.Add(combinedGameObject);
                }
            }
        }

        return combinedObjects;
    }

    private static GameObject Combine(IList<EasyDecal> decals, DecalTextureAtlas atlas)
    {
        if (decals.Count > 0)
        {
            // A new GameObject sits at the origin with an identity transform. Its
            // worldToLocalMatrix is therefore identity, and merged vertices end up in world
            // coordinates.
            DynamicMesh dynamicMesh = new DynamicMesh(DecalBase.DecalRoot);

            GameObject combinedGameObject = new GameObject(string.Format("Combined Decals Root [{0}]", atlas.name));
            MeshFilter meshFilter = combinedGameObject.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = combinedGameObject.AddComponent<MeshRenderer>();

            foreach (EasyDecal easyDecal in decals)
            {
                if (easyDecal.Source == SourceMode.Decal && easyDecal.Projector != null)
                {
                    dynamicMesh.Add(easyDecal.Projector.Mesh, easyDecal.LocalToWorldMatrix, combinedGameObject.transform.worldToLocalMatrix);
                    easyDecal.gameObject.SetActive(false);
                }
            }

            meshRenderer.material = atlas.Material;
            meshFilter.sharedMesh = dynamicMesh.ConvertToMesh(null, false);            

            return combinedGameObject;
        }

        return null;
    }
}
