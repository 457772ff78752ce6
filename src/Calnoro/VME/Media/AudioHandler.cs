using System.Collections;
using UnityEngine;

namespace Calnoro.VME.Media
{
    /// <summary>
    /// This component is assigned to each audio gameobject containing audio loaded from out wordpress admin panel
    ///how this works is 
    /// 1. Each audio object url file and folder is added to the field on the inspector
    /// 2. The player walks through and click on each on object
    /// 3. On click the object will invoke a OnFocus event and pass the object to the audio
    /// manager which is a singleton in this application. sonce in the audioManager its loaded and played
    /// depending on the player interaction with the play, pause stop.
    ///
    /// The Audio player is a prefab that lives in every room.
    /// It comes with a a monobehaviour which holds a reference to many buttons and text
    /// The buttons for can be set for, play, pause, stop  and the progress slider
    /// </summary>
    public class AudioHandler : TouchableObject
    {
        //object for loading
        public GameObject loadingIndicatorPrefab;

        private AudioPlayerManager _apm;
        private GameObject indicatorRoot;

        public float lastPosition;

        //audio played path
        private string urlPostfixAudios = "http://assets.example/storage/en/event/podcasts/";
        public string urlFolder = "";
        public string urlFile = "";

        private bool isShowingAnimation;

        [SerializeField] private Material uniqueMaterial;

        /// <summary>
        /// The manager lookup is delayed by one second; until then, or with no manager in the
        /// scene, OnFocus and OnFocusLost do nothing.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            StartCoroutine(LateStart(1f));
        }

        IEnumerator LateStart(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            _apm = FindObjectOfType<AudioPlayerManager>();
        }

        public void TriggerLoadingAnimation()
        {
            StartCoroutine(SpawnLoadingAnimation());
        }

        private IEnumerator SpawnLoadingAnimation()
        {
            // A run while the indicator shows ends here, so only the first run hides it.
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

            // The indicator shows for a fixed 3 seconds, whatever the load progress.
            yield return new WaitForSeconds(3f);

            HideLoadingAnimation();
            yield return null;
        }

        private void InitLoadingAnimation()
        {
            isShowingAnimation = true;
            var template = new GameObject();
            indicatorRoot = Instantiate(template, transform.position, transform.rotation,
                gameObject.transform);
            Destroy(template);

            // Dot spacing scales with the object's x scale so the three dots keep their relative
            // spacing.
            Vector3 gap = indicatorRoot.transform.right * (.13f * gameObject.transform.localScale.x);
            Vector3 start = indicatorRoot.transform.position;

            GameObject dot1 = Instantiate(loadingIndicatorPrefab, start - gap, Quaternion.identity, indicatorRoot.transform);
            GameObject dot2 = Instantiate(loadingIndicatorPrefab, start, Quaternion.identity, indicatorRoot.transform);
            GameObject dot3 = Instantiate(loadingIndicatorPrefab, start + gap, Quaternion.identity, indicatorRoot.transform);

            LeanTween.scale(dot1, new Vector3(.12f, .12f, .12f), 1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
            // Delays of 0.2 s and 0.4 s stagger the pulses into a wave.
            LeanTween.scale(dot2, new Vector3(.12f, .12f, .12f), 1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong().setDelay(.2f);
            LeanTween.scale(dot3, new Vector3(.12f, .12f, .12f), 1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong().setDelay(.4f);
        }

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
            if (!_apm)
            {
                return;
            }
            _apm.OnFocus(this);
        }

        internal override void OnFocusLost()
        {
            if (!_apm)
            {
                return;
            }
            // Saves the playback fraction so refocusing can resume from the same point.
            lastPosition = _apm.Position;

            _apm.OnFocusLost();
        }

        private void OnPaused()
        {
            if (_apm.Position != 0)
            {
                lastPosition = _apm.Position;
            }
        }

        private void OnStopped()
        {
            // Position is a 0 to 1 fraction, so 1 or more means playback finished and the resume
            // point resets.
            if (_apm.Position >= 1)
            {
                lastPosition = 0;
            }
        }

        /// <summary>
        /// Returns null when no file is set; the manager treats that as no valid source.
        /// </summary>
        public string GetPath()
        {
            if (string.IsNullOrEmpty(urlFile))
            {
                return null;
            }

            var path = urlPostfixAudios + urlFolder + urlFile;
            return path;
        }
    }
}
