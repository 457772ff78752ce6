/*
 * Dresses a country room from one Country record. Start uses the PlayerData singleton's country
 * when it has one, otherwise the inspector value, and raises CountryNameChanged. It then starts
 * async loads of six photo textures and recolours tagged meshes. It also writes folder and file
 * names, or full URLs, built from the country code into the video, poster and PDF components.
 * Texture handles collected as loads complete are released in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Calnoro.Graph;
using Calnoro.VME.Media;
using Calnoro.VME.Player;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using TMPro;

namespace MivoRia.Country
{
    public class CountryDataManager : MonoBehaviour
    {
        /// <summary>
        /// Inspector fallback, replaced in Start by PlayerData's country whenever that is set.
        /// </summary>
        public Country currentCountry;

        [Header("Population Graph")]
        public GraphPlotter graph1;
        [Header("GDP Graph")]
        public GraphPlotter graph2;
        [Header("CO2 Emissions Graph")]
        public GraphPlotter graph3;
        [Header("Intro Panel")]
        public TMP_Text countryName;
        public TMP_Text intro;
        public TextMesh capital;
        public TextMesh region;

        [Header("Videos")]
        public VideoHandler video1a;
        public VideoHandler video1b;
        public VideoHandler video2a;
        public VideoHandler video2b;
        public VideoHandler video3a;
        public VideoHandler video3b;

        [Header("US News")]
        public PosterHandler usNewsPoster1;

        [Header("Posters")]
        public PosterHandler poster1;
        public PosterHandler poster2;
        public PosterHandler poster3;
        public PosterHandler poster4;
        public PosterHandler poster5;
        public PosterHandler poster6;
        public PosterHandler poster7;
        public PosterHandler poster8;
        public PosterHandler poster9;

        [Header("OpCo PDFs")]
        public PdfPod opCoPdf1;
        public PosterHandler opCoPdf1CoverLeft;
        public PosterHandler opCoPdf1CoverRight;
        public PdfPod opCoPdf2;
        public PosterHandler opCoPdf2CoverLeft;
        public PosterHandler opCoPdf2CoverRight;
        public PdfPod opCoPdf3;
        public PosterHandler opCoPdf3CoverLeft;
        public PosterHandler opCoPdf3CoverRight;

        [Header("Recipe Poster")]
        public PosterHandler recipePoster1;

        [Header("Recipe PDF")]
        public PdfPod recipePdf;
        public PosterHandler recipePdfCoverLeft;
        public PosterHandler recipePdfCoverRight;

        /// <summary>
        /// Raised once in Start with the Country's name member, not the countryName field shown on
        /// the intro panel.
        /// </summary>
        public event Action<string> CountryNameChanged;

        // The photo handles, held while their textures show and released with the room.
        private readonly List<AsyncOperationHandle<Texture2D>> photoHandles = new List<AsyncOperationHandle<Texture2D>>();

        void Start()
        {
            if (Singleton<PlayerData>.Instance.currentCountry)
            {
                currentCountry = Singleton<PlayerData>.Instance.currentCountry;
            }
            
            // Raised before any room setup; the null-conditional skips it when nothing has
            // subscribed.
            CountryNameChanged?.Invoke(currentCountry.name);
            
            InitializeWallGraphs();
            
            // The photo textures are applied later, in their Completed callbacks, so images can
            // appear after the rest of Start has run.
            LoadCountryPhotos();
            ApplyCountryColors();
            InitializeVideos();
            InitializePdfPods();
            InitializeCountryInfoWall();
            ApplyUsNewsPosters();
            ApplyRecipePosters();
            ApplyWallPosters();
        }

        private void InitializeVideos()
        {
            // Both videos in each pair get the same file. For code "de", 1a and 1b both get
            // "de-video-1"; no extension is added here.
            string urlFolder = "mivoria/";
            
            video1a.urlFolder = urlFolder;
            video1b.urlFolder = urlFolder;
            video2a.urlFolder = urlFolder;
            video2b.urlFolder = urlFolder;
            video3a.urlFolder = urlFolder;
            video3b.urlFolder = urlFolder;
            
            video1a.urlFile = currentCountry.code + "-video-1";
            video1b.urlFile = currentCountry.code + "-video-1";
            video2a.urlFile = currentCountry.code + "-video-2";
            video2b.urlFile = currentCountry.code + "-video-2";
            video3a.urlFile = currentCountry.code + "-video-3";
            video3b.urlFile = currentCountry.code + "-video-3";
        }
        
        private void InitializeWallGraphs()
        {
        }

        private void InitializeCountryInfoWall()
        {
            countryName.text = currentCountry.countryName;
            intro.text = currentCountry.intro;
            
            capital.text = currentCountry.capital;
            region.text = currentCountry.region;
        }

        private void InitializePdfPods()
        {
            // Each PdfPod takes one full URL, unlike the posters' folder and file pair. The OpCo
            // PDFs are numbered 1 to 3 after the code, and the recipe PDF uses the code plus
            // -RECIPE.
            opCoPdf1.url = $"http://assets.example/mivoria/country-rooms/opcos/{currentCountry.code}-OpCo-1.pdf";
            opCoPdf2.url = $"http://assets.example/mivoria/country-rooms/opcos/{currentCountry.code}-OpCo-2.pdf";
            opCoPdf3.url = $"http://assets.example/mivoria/country-rooms/opcos/{currentCountry.code}-OpCo-3.pdf";
            recipePdf.url = $"http://assets.example/mivoria/country-rooms/recipes/{currentCountry.code}-RECIPE.pdf";

            string urlFolder = "mivoria/country-rooms/book/";
            
            opCoPdf1CoverLeft.urlFolder = urlFolder;
            opCoPdf1CoverRight.urlFolder = urlFolder;
            
            opCoPdf1CoverLeft.urlFile = $"{currentCountry.code}-OpCo-1_left.jpg";
            opCoPdf1CoverRight.urlFile = $"{currentCountry.code}-OpCo-1_right.jpg";
            
            opCoPdf2CoverLeft.urlFolder = urlFolder;
            opCoPdf2CoverRight.urlFolder = urlFolder;
            
            opCoPdf2CoverLeft.urlFile = $"{currentCountry.code}-OpCo-2_left.jpg";
            opCoPdf2CoverRight.urlFile = $"{currentCountry.code}-OpCo-2_right.jpg";
            
            opCoPdf3CoverLeft.urlFolder = urlFolder;
            opCoPdf3CoverRight.urlFolder = urlFolder;
            
            opCoPdf3CoverLeft.urlFile = $"{currentCountry.code}-OpCo-3_left.jpg";
            opCoPdf3CoverRight.urlFile = $"{currentCountry.code}-OpCo-3_right.jpg";
            
            recipePdfCoverLeft.urlFolder = urlFolder;
            recipePdfCoverRight.urlFolder = urlFolder;
            
            // The recipe cover images use fixed names shared by every country, unlike the
            // code-based OpCo covers.
            recipePdfCoverLeft.urlFile = $"FTS-Recipe-book-cover-left.jpg";
            recipePdfCoverRight.urlFile = $"FTS-Recipe-book-cover-right.jpg";
        }

        private void ApplyUsNewsPosters()
        {
            string urlFolder = "mivoria/country-rooms/usn/";
            
            usNewsPoster1.urlFolder = urlFolder;

            // For code "fr" this resolves to folder "mivoria/country-rooms/usn/" and file
            // "fr-USNEWS.jpg".
            usNewsPoster1.urlFile = $"{currentCountry.code}-USNEWS.jpg";
        }
        
        private void ApplyWallPosters()
        {
            string urlFolder = "mivoria/country-rooms/walls/";
            
            poster1.urlFolder = urlFolder;
            poster2.urlFolder = urlFolder;
            poster3.urlFolder = urlFolder;
            poster4.urlFolder = urlFolder;
            poster5.urlFolder = urlFolder;
            poster6.urlFolder = urlFolder;
            poster7.urlFolder = urlFolder;
            poster8.urlFolder = urlFolder;
            poster9.urlFolder = urlFolder;

            // Posters 1 to 9 map to files numbered 1 to 9 in the walls folder.
            poster1.urlFile = $"{currentCountry.code}-wall-poster-1.jpg";
            poster2.urlFile = $"{currentCountry.code}-wall-poster-2.jpg";
            poster3.urlFile = $"{currentCountry.code}-wall-poster-3.jpg";
            poster4.urlFile = $"{currentCountry.code}-wall-poster-4.jpg";
            poster5.urlFile = $"{currentCountry.code}-wall-poster-5.jpg";
            poster6.urlFile = $"{currentCountry.code}-wall-poster-6.jpg";
            poster7.urlFile = $"{currentCountry.code}-wall-poster-7.jpg";
            poster8.urlFile = $"{currentCountry.code}-wall-poster-8.jpg";
            poster9.urlFile = $"{currentCountry.code}-wall-poster-9.jpg";
        }

        private void ApplyRecipePosters()
        {
            string urlFolder = "mivoria/country-rooms/recipes/";
            
            recipePoster1.urlFolder = urlFolder;

            recipePoster1.urlFile = $"{currentCountry.code}-recipe.jpg";
        }
        
        private void ApplyCountryColors()
        {
            // Each colour goes to every object carrying the matching tag. FindGameObjectsWithTag
            // throws if a tag is not defined in the project.
            ChangeCountryColor("CountryColor1", currentCountry.countryColor1);
            ChangeCountryColor("CountryColor2", currentCountry.countryColor2);
            ChangeCountryColor("CountryColor3", currentCountry.countryColor3);
        }

        private void LoadCountryPhotos()
        {
            // All six loads start at once and may complete in any order; each callback touches
            // only its own tag.
            currentCountry.texture1AssetRef.LoadAssetAsync().Completed +=
                (AsyncOperationHandle<Texture2D> obj) =>
                {
                    // A failed load leaves that image untouched; each handle is kept until
                    // OnDestroy, as the material goes on using the texture.
                    photoHandles.Add(obj);
                    if (obj.Status == AsyncOperationStatus.Succeeded)
                    {
                        ChangeImageTexture("CountryImage1", obj.Result);
                    }
                    return;
                };
            currentCountry.texture2AssetRef.LoadAssetAsync().Completed +=
                (AsyncOperationHandle<Texture2D> obj) =>
                {
                    photoHandles.Add(obj);
                    if (obj.Status == AsyncOperationStatus.Succeeded)
                    {
                        ChangeImageTexture("CountryImage2", obj.Result);
                    }
                    return;
                };
            currentCountry.texture3AssetRef.LoadAssetAsync().Completed +=
                (AsyncOperationHandle<Texture2D> obj) =>
                {
                    photoHandles.Add(obj);
                    if (obj.Status == AsyncOperationStatus.Succeeded)
                    {
                        ChangeImageTexture("CountryImage3", obj.Result);
                    }
                    return;
                };
            currentCountry.texture4AssetRef.LoadAssetAsync().Completed +=
                (AsyncOperationHandle<Texture2D> obj) =>
                {
                    photoHandles.Add(obj);
                    if (obj.Status == AsyncOperationStatus.Succeeded)
                    {
                        ChangeImageTexture("CountryImage4", obj.Result);
                    }
                    return;
                };
            currentCountry.texture5AssetRef.LoadAssetAsync().Completed +=
                (AsyncOperationHandle<Texture2D> obj) =>
                {
                    photoHandles.Add(obj);
                    if (obj.Status == AsyncOperationStatus.Succeeded)
                    {
                        ChangeImageTexture("CountryImage5", obj.Result);
                    }
                    return;
                };
            currentCountry.texture6AssetRef.LoadAssetAsync().Completed +=
                (AsyncOperationHandle<Texture2D> obj) =>
                {
                    photoHandles.Add(obj);
                    if (obj.Status == AsyncOperationStatus.Succeeded)
                    {
                        ChangeImageTexture("CountryImage6", obj.Result);
                    }
                    return;
                };
        }

        void OnDestroy()
        {
            // The list holds one handle for each load whose callback has run, failed loads
            // included, so each is released once here.
            foreach (var handle in photoHandles)
            {
                Addressables.Release(handle);
            }
        }

        public void ChangeCountryColor(string tag, Color color)
        {
            GameObject[] objects;

            objects = GameObject.FindGameObjectsWithTag(tag);

            foreach (GameObject obj in objects)
            {
                var meshRenderers = obj.GetComponentsInChildren<MeshRenderer>();
                
                foreach (MeshRenderer meshRenderer in meshRenderers)
                {
                    // Renderer.materials returns per-renderer instances, so the colour changes
                    // only these objects, not the shared material asset. Materials without a
                    // _Color property are skipped.
                    var materials = meshRenderer.materials;

                    foreach (var material in materials)
                    {
                        if (material.HasProperty("_Color"))
                        {
                            material.color = color;
                        }
                    }
                }
            }
        }
        
        public void ChangeImageTexture(string tag, Texture2D texture)
        {
            // A null texture leaves the tagged objects' current textures in place.
            if (texture == null)
            {
                return;
            }

            GameObject[] objects;

            objects = GameObject.FindGameObjectsWithTag(tag);

            foreach (GameObject obj in objects)
            {
                // Every tagged object must have a Renderer. Reading .material creates a
                // per-renderer instance, and the texture is then set on _MainTex.
                obj.GetComponent<Renderer>().material.SetTexture("_MainTex", texture);
            }
        }
    }
    
}
