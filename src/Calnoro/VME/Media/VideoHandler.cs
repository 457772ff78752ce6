/*
 * Shows a video on one or more screen objects and hands it to the shared VideoPlayerManager when
 * this object gains focus. Start fetches a poster image over HTTP and paints it on every screen.
 * One second later it looks up the manager, and until then focus changes do nothing. On focus loss
 * it saves the playback position, freezes the current frame on the screens and releases the
 * player. GetPath builds the stream address, either from externalUrl or from the folder, the file
 * and the quality flags. A three-dot loading indicator appears while the player buffers.
 */
using BestHTTP;
using System;
using System.Collections;
using UnityEngine;
using Calnoro.VME.Player;

namespace Calnoro.VME.Media
{
    public class VideoHandler : TouchableObject
    {
        /// <summary>
        /// Base address for the stream that GetPath builds.
        /// </summary>
        protected string urlPostfix = "http://assets.media-host.example/videos/";
        /// <summary>
        /// Base address for the poster image that Start requests.
        /// </summary>
        protected string urlPostfixImages = "http://assets.media-host.example/storage/en/videos/";
        public string urlFolder = "";
        public string urlFile = "";
        public string externalUrl = "";
        /// <summary>
        /// Each flag adds one entry to the quality list in GetPath. Only the first one is on by
        /// default.
        /// </summary>
        public bool quality640x360 = true;
        public bool quality1920x1080, quality1280x720, quality1024x576, quality842x480;

        private VideoPlayerManager vpm;
        private Renderer m_Renderer;
        [SerializeField] private Material uniqueMaterial;

        public Material screenMaterial, screenUnlitMaterial;
        public GameObject loadingIndicatorPrefab;

        private Texture posterTexture;
        private Texture uniqueScreenTexture;

        public GameObject[] screens;

        /// <summary>
        /// Only LOW_RES_REQ and LOW_RES_LOADED are set in this class. A successful poster download
        /// moves the state from the first to the second.
        /// </summary>
        private enum PictureState { NOT_LOADED, LOW_RES_REQ, LOW_RES_LOADED, MED_RES_REQ, MED_RES_LOADED, HI_RES_REQ, HI_RES_LOADED }
        PictureState state;

        protected override void Start()
        {
            base.Start();
            InitScreens();
            state = PictureState.NOT_LOADED;
            state = PictureState.LOW_RES_REQ;

            if (!string.IsNullOrEmpty(urlFile))
            {
                // For example, urlFolder "a/" and urlFile "clip" give urlPostfixImages +
                // "a/clip_800k.jpg".
                SetPosterImage(urlPostfixImages + urlFolder + urlFile + "_800k.jpg");
            }
            else if (string.IsNullOrEmpty(externalUrl))
            {
                // The warning shows only when there is neither a file nor an external URL. With an
                // external URL there is no poster.
                Debug.LogWarning("urlFile parameter empty for video on gameobject " + gameObject.name);
            }

            StartCoroutine(LateStart(1f));
        }

        private void InitScreens()
        {
            // With no screens assigned, this object is its own single screen.
            if (screens == null || screens.Length == 0)
            {
                screens = new GameObject[1] { gameObject };
            }

            foreach (var s in screens)
            {
                // Every screen must carry a Renderer, or the next line throws.
                var rend = s.GetComponent<Renderer>();
                rend.material.color = Color.white;
            }
        }

        IEnumerator LateStart(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            // vpm stays null until this runs, so OnFocus, OnFocusLost, OnPaused and OnStopped
            // return early during the first second.
            vpm = FindObjectOfType<VideoPlayerManager>();
        }

        public void TriggerLoadingAnimation()
        {
            StartCoroutine(SpawnLoadingAnimation());
        }

        /// <summary>
        /// The first call builds the indicator and later calls reshow it. Either way it hides three
        /// seconds later; a call while it shows does nothing.
        /// </summary>
        IEnumerator SpawnLoadingAnimation()
        {
            if (isShowingAnimation)
            {
                yield break;
            }

            if (!indicatorRoot)
            {
                InitLoadingAnimation();
            }
            else
            {
                ShowLoadingAnimation();
            }

            yield return new WaitForSeconds(3f);

            HideLoadingAnimation();
            yield return null;
        }

        /// <summary>
        /// Built once by InitLoadingAnimation and then only shown or hidden.
        /// </summary>
        private GameObject indicatorRoot;

        private void InitLoadingAnimation()
        {
            if (!loadingIndicatorPrefab)
            {
                return;
            }

            // Set only after the prefab check. Without a prefab nothing is built, and
            // HideLoadingAnimation returns early because indicatorRoot is still null.
            isShowingAnimation = true;

            // The root sits at this object's pose and is parented to it, so the indicator follows
            // the screen. The empty template it is cloned from goes.
            var template = new GameObject();
            indicatorRoot = Instantiate(template, transform.position, transform.rotation, gameObject.transform);
            Destroy(template);

            // The offset runs along the root's right axis and scales with this object's local x
            // scale. A scale of 2 puts the side dots 0.26 units from the centre.
            var pos = indicatorRoot.transform.right * (0.13f * gameObject.transform.localScale.x);
            var root = indicatorRoot.transform.position;

            // Three copies with world rotation identity, all children of the root, so hiding the
            // root hides them all.
            var left = Instantiate(loadingIndicatorPrefab, root - pos, Quaternion.identity, indicatorRoot.transform);
            var mid = Instantiate(loadingIndicatorPrefab, root, Quaternion.identity, indicatorRoot.transform);
            var right = Instantiate(loadingIndicatorPrefab, root + pos, Quaternion.identity, indicatorRoot.transform);

            // Each dot scales toward 0.12 over one second and back, without end. The 0.2 and 0.4
            // second delays make the three dots pulse one after another.
            LeanTween.scale(left, new Vector3(0.12f, 0.12f, 0.12f), 1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
            LeanTween.scale(mid, new Vector3(0.12f, 0.12f, 0.12f), 1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong().setDelay(0.2f);
            LeanTween.scale(right, new Vector3(0.12f, 0.12f, 0.12f), 1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong().setDelay(0.4f);

        }

        /// <summary>
        /// Set from the player's Position. VideoPlayerManager.GetPosition resumes from it only when
        /// it lies strictly between 0 and 1.
        /// </summary>
        public float lastPosition;
        bool isShowingAnimation;

        private void ShowLoadingAnimation()
        {
            isShowingAnimation = true;
            indicatorRoot.SetActive(true);
        }

        private void HideLoadingAnimation()
        {
            if (indicatorRoot == null)
            {
                return;
            }
            isShowingAnimation = false;
            indicatorRoot.SetActive(false);
        }

        internal override void OnFocus()
        {
            if (!vpm)
            {
                return;
            }
            // The manager takes this handler first. The pause and stop listeners are added only
            // once a manager exists.
            vpm.OnFocus(this);
            vpm.ump.EventManager.PlayerPausedListener += OnPaused;
            vpm.ump.EventManager.PlayerStoppedListener += OnStopped;
        }

        internal override void OnFocusLost()
        {
            if (!vpm)
            {
                return;
            }
            // Read before vpm.OnFocusLost pauses the player, so resuming later starts from this
            // point.
            lastPosition = vpm.ump.Position;

            // The cast expects a Texture2D. When the screen has no texture, the frame copy is
            // skipped.
            var orig = (Texture2D)screens[0].GetComponent<Renderer>().material.GetTexture("_MainTex");

            if (orig)
            {
                // Same size, format and mip count as the source, which CopyTexture needs to copy
                // directly into it.
                var newFrame = new Texture2D(orig.width, orig.height, orig.graphicsFormat, orig.mipmapCount, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
                Graphics.CopyTexture(orig, newFrame);

                // Each screen gets the same frozen frame, so the image stays after the player
                // stops rendering here.
                foreach (var s in screens)
                {
                    s.GetComponent<Renderer>().material.SetTexture("_MainTex", newFrame);
                }
            }

            // The listeners are removed before the manager pauses and drops this handler.
            vpm.ump.EventManager.PlayerPausedListener -= OnPaused;
            vpm.ump.EventManager.PlayerStoppedListener -= OnStopped;
            vpm.OnFocusLost();
        }

        private void OnPaused()
        {
            if (!vpm)
            {
                return;
            }
            // A pause reported at position 0 is ignored, so it cannot overwrite a saved position.
            if (vpm.ump.Position != 0)
            {
                lastPosition = vpm.ump.Position;
            }
        }

        private void OnStopped()
        {
            if (!vpm)
            {
                return;
            }

            // A stop at position 1 or more counts as the end, so the next focus starts from the
            // beginning.
            if(vpm.ump.Position >= 1)
            {
                lastPosition = 0;
            }
        }

        public string GetPath()
        {
            // externalUrl takes priority over the built address.
            if (!string.IsNullOrEmpty(externalUrl))
            {
                return externalUrl;
            }

            // Returns null when there is no file and no external URL.
            if (string.IsNullOrEmpty(urlFile))
            {
                return null;
            }

            var availableQuality = "";

            if (quality640x360)
            {
                availableQuality += "8,";
            }
            if (quality842x480)
            {
                availableQuality += "14,";
            }
            if (quality1024x576)
            {
                availableQuality += "20,";
            }
            if (quality1280x720)
            {
                availableQuality += "28,";
            }
            if (quality1920x1080)
            {
                availableQuality += "50,";
            }

            // With only 640x360 and 1280x720 set, availableQuality is "8,28," and the result ends
            // in urlFile + "_,8,28,00k.mp4.urlset/master.m3u8". With no flag set, it ends in
            // "_,00k.mp4.urlset/master.m3u8".
            return urlPostfix + urlFolder + urlFile + "_," + availableQuality + "00k.mp4.urlset/master.m3u8";
        }

        public void SetPosterImage(string l_url)
        {
            if (string.IsNullOrEmpty(l_url))
            {
                return;
            }

            // The request is sent asynchronously. DownloadPoster runs when it completes.
            HTTPRequest request = new HTTPRequest(new Uri(l_url), DownloadPoster);

            request.Send();
        }

        private void DownloadPoster(HTTPRequest req, HTTPResponse resp)
        {
            // Error and any state not handled here leave the screens unchanged.
            switch (req.State)
            {
                // The request finished without any problem.
                case HTTPRequestStates.Finished:
                    if (resp.IsSuccess)
                    {
                        posterTexture = resp.DataAsTexture2D;

                        DisplayPoster();

                        if (state == PictureState.LOW_RES_REQ)
                            state = PictureState.LOW_RES_LOADED;
                    }
                    else // Something went wrong
                        Debug.LogWarning(string.Format("Could not display video thumbnail: " + req.CurrentUri + ". Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", resp.StatusCode, resp.Message, resp.DataAsText));
                    break;

                // The request finished with an unexpected error.
                case HTTPRequestStates.Error:
                    break;
            }
        }

        protected virtual void DisplayPoster()
        {
            foreach (var p in screens)
            {
                Renderer screenRenderer = p.GetComponent<Renderer>();
                // The texture already on the screen, such as a frozen frame or an earlier poster,
                // is destroyed before the poster replaces it.
                Destroy(screenRenderer.material.mainTexture);
                screenRenderer.material.SetTexture("_MainTex", posterTexture);
            }
        }
    }
}
