using UnityEngine;

namespace Calnoro.VME.Media
{
    /// <summary>
    /// Streams a poster texture at low, medium or high resolution depending on how far the player
    /// is.
    /// </summary>
    public class PosterHandler : TouchableObject
    {
        //####### URl DEFS ####//
        private string urlPostfix = "http://assets.example/storage/en/";
        private string urlLowRes = "low-res/";
        private string urlMedRes = "med-res/";
        private string urlHiRes = "hi-res/";
        private string urlPosterFolder = "posters/";

        public string urlFolder = "";
        //#################################//

        public float resRangeMultipler = 1.0f;
        public bool showHiRes = true;
        [SerializeField] private float loadLowResRange = 100f;
        [SerializeField] private float loadMedResRange = 8f;
        [SerializeField] private float loadHiResRange = 2f;
        public Material defaultMaterial;
        public string urlFile;
        private Texture m_MainTexture;
        private Renderer m_Renderer;
        private GameObject player;

        /// <summary>
        /// The *_REQ states wait for a download; Update ignores them so no second request goes out.
        /// </summary>
        private enum PictureState
        {
            NOT_LOADED,
            LOW_RES_REQ,
            LOW_RES_LOADED,
            MED_RES_REQ,
            MED_RES_LOADED,
            HI_RES_REQ,
            HI_RES_LOADED
        }

        private PictureState state;


        protected override void Start()
        {
            base.Start();
            state = PictureState.NOT_LOADED;
            player = GameObject.FindGameObjectWithTag("Player");
            
            // adjust 
            loadLowResRange *= resRangeMultipler;
            loadMedResRange *= resRangeMultipler;
            loadHiResRange *= resRangeMultipler;
        }

        private void Update()
        {
            switch (state)
            {
                case PictureState.NOT_LOADED:

                    if (Vector3.Distance(player.transform.position, this.transform.position) <= loadLowResRange)
                    {
                        state = PictureState.LOW_RES_REQ;

                        SetPosterImage(urlPostfix + urlLowRes + urlPosterFolder + urlFolder + urlFile);
                    }
                    break;

                case PictureState.LOW_RES_LOADED:

                    //check the distance to load medium res
                    if (Vector3.Distance(player.transform.position, this.transform.position) <= loadMedResRange)
                    {
                        LoadMedResImage();
                    }
                    //remove the poster if the player is not within range
                    else if (Vector3.Distance(player.transform.position, this.transform.position) > loadLowResRange)
                    {
                        state = PictureState.NOT_LOADED;

                        ClearPosterImage();
                    }

                    break;

                case PictureState.MED_RES_LOADED:

                    // With showHiRes off, the poster stays at medium until the player moves out of
                    // medium range.
                    if (showHiRes)
                    {
                        //check the distance to load hi res
                        if (Vector3.Distance(player.transform.position, this.transform.position) <= loadHiResRange)
                        {
                            state = PictureState.HI_RES_REQ;

                            SetPosterImage(urlPostfix + urlHiRes + urlPosterFolder + urlFolder + urlFile);
                            break;
                        }
                    }

                    //fall back to low res when out of medium range
                    if (Vector3.Distance(player.transform.position, this.transform.position) > loadMedResRange)
                    {
                        state = PictureState.LOW_RES_REQ;

                        SetPosterImage(urlPostfix + urlLowRes + urlPosterFolder + urlFolder + urlFile);
                    }

                    break;

                case PictureState.HI_RES_LOADED:
                    //fall back to medium res when out of hi res range
                    if (Vector3.Distance(player.transform.position, this.transform.position) > loadHiResRange)
                    {
                        state = PictureState.MED_RES_REQ;

                        SetPosterImage(urlPostfix + urlMedRes + urlPosterFolder + urlFolder + urlFile);
                    }

                    break;

                default:
                    break;
            }
        }

        public static void EditorLoadAll()
        {
            var posterHandlers = FindObjectsOfType<PosterHandler>();

            foreach (var posterHandler in posterHandlers)
            {
                posterHandler.LoadMedResImage();
            }
        }

        public static void EditorClearAll()
        {
            var posterHandlers = FindObjectsOfType<PosterHandler>();

            foreach (var posterHandler in posterHandlers)
            {
                posterHandler.ClearPosterImage();
            }
        }

        /// <summary>
        /// Forces medium resolution whatever the distance; the editor tools rely on this.
        /// </summary>
        public void LoadMedResImage()
        {
            state = PictureState.MED_RES_REQ;
            SetPosterImage(urlPostfix + urlMedRes + urlPosterFolder + urlFolder + urlFile);
        }

        public void SetPosterImage(string l_url)
        {
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new System.Uri(l_url), DownloadPoster);
            request.Send();
        }

        public void ClearPosterImage()
        {
            m_Renderer = GetComponent<Renderer>();

            //Destroying the texture immediately when clearing the poster avoids double spawning of the new found poster texture which is the old image for a few frames
            // The renderer's own material copy goes with it, as the default material replaces it.
            if (Application.isEditor)
            {
                DestroyImmediate(m_Renderer.material.mainTexture);
                DestroyImmediate(m_Renderer.material);
            }
            else
            {
                Destroy(m_Renderer.material.mainTexture);
                Destroy(m_Renderer.material);
            }

            m_Renderer.material = defaultMaterial;
        }

        void DownloadPoster(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
        {
            switch (req.State)
            {
                // The request finished without any problem.
                case BestHTTP.HTTPRequestStates.Finished:
                    if (resp.IsSuccess)
                    {
                        // Its a success so display it
                        var texture = resp.DataAsTexture2D;

                        m_Renderer = GetComponent<Renderer>();

                        //Destroying the texture immediately when clearing the poster avoids double spawning of the new found poster texture which is the old image for a few frames
                        if (Application.isEditor)
                        {
                            DestroyImmediate(m_Renderer.material.mainTexture);
                        }
                        else
                        {
                            Destroy(m_Renderer.material.mainTexture);
                        }

                        m_Renderer.material.SetTexture("_MainTex", texture);

                        // The state only advances if it still matches the request.
                        if (state == PictureState.LOW_RES_REQ)
                        {
                            state = PictureState.LOW_RES_LOADED;
                        }

                        if (state == PictureState.MED_RES_REQ)
                        {
                            state = PictureState.MED_RES_LOADED;
                        }

                        if (state == PictureState.HI_RES_REQ)
                        {
                            state = PictureState.HI_RES_LOADED;
                        }
                    }
                    // Something went wrong
                    else
                    {
                        UnityEngine.Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                            resp.StatusCode, resp.Message, resp.DataAsText));
                    }

                    break;

                // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                case BestHTTP.HTTPRequestStates.Error:
                    UnityEngine.Debug.LogWarning("Request Finished with Error! " +
                                                 (req.Exception != null
                                                     ? (req.Exception.Message + "\n" + req.Exception.StackTrace)
                                                     : "No Exception"));
                    break;

                // The request aborted, initiated by the user.
                case BestHTTP.HTTPRequestStates.Aborted:
                    UnityEngine.Debug.LogWarning("Request Aborted!");
                    break;

                // Ceonnecting to the server is timed out.
                case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                    UnityEngine.Debug.LogError("Connection Timed Out!");
                    break;

                // The request didn't finished in the given time.
                case BestHTTP.HTTPRequestStates.TimedOut:
                    UnityEngine.Debug.LogError("Processing the request Timed Out!");
                    break;
            }

            // A failed request settles at its level as well (each *_REQ is followed by its
            // *_LOADED), so Update goes on and asks again when the player's distance calls for it.
            if (state == PictureState.LOW_RES_REQ || state == PictureState.MED_RES_REQ || state == PictureState.HI_RES_REQ)
            {
                state++;
            }
        }
    }
}
