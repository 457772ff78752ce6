/*
 * Shows one factor for the current country: a score arc and a bar for each of the factor's
 * attributes that has a score. Start hides the panel and takes the country from PlayerData, or
 * else from the scene's CountryDataManager. FactorDataPod sets factor and calls OnFocus, which
 * rebuilds the contents and then shows the panel; OnFocusLost hides it. Scores are strings parsed
 * by StringToFloat and drawn against a maximum of 100.
 */
using System;
using System.Globalization;
using MivoRia.Country;
using MivoRia.DataPod.Factor;
using MivoRia.Graph;
using Calnoro.VME.Player;
using TMPro;
using UnityEngine;

namespace MivoRia.DataPod.Factor
{
    public class FactorDataCanvas : MonoBehaviour
    {
        [SerializeField] private TMP_Text factorTitle;
        [SerializeField] private GraphArc score;
        [SerializeField] private GameObject attributePrefab;
        [SerializeField] private GameObject attributeContainer;
        public global::MivoRia.Country.Country currentCountry;
        public MivoRia.DataPod.Factor.Factor factor;

        private void Start()
        {
            gameObject.SetActive(false);
            // A Unity object tests false when null or destroyed, so an unset country falls back to
            // the manager's.
            if (PlayerData.Instance.currentCountry)
            {
                currentCountry = PlayerData.Instance.currentCountry;
            }
            else
            {
                currentCountry = FindObjectOfType<CountryDataManager>().currentCountry;
            }
        }

        private void InitValues()
        {
            // Old rows go first so that focusing again doesn't stack bars.
            ClearAttributes();
            factorTitle.text = factor.name;
            // Get factor score and attribute config
            var factorInstance = currentCountry.factors[factor.id];
            // An empty factor score empties the arc and shows no bars.
            if (string.IsNullOrEmpty(factorInstance.score))
            {
                score.UpdateValue(0f, 100f);
                return;
            }
            score.UpdateValue(StringToFloat(factorInstance.score), 100f);
            foreach (var attribute in factor.attributes)
            {
                // An attribute id missing from the country makes this lookup throw, leaving the
                // remaining rows unbuilt.
                var attributeInstance = currentCountry.attributes[attribute.id];
                // An attribute without a score is skipped; the attributes after it still show.
                if (string.IsNullOrEmpty(attributeInstance.score))
                {
                    continue;
                }
                var attrib = SpawnAttribute().GetComponent<FactorAttribute>();
                attrib.UpdateLabel(attribute.name);
                attrib.UpdateValue(StringToFloat(attributeInstance.score), 100f);
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so "12.5" reads the same on any locale; unparseable
        /// or out-of-range text is logged and gives -1, which the arc and bars clamp to empty.
        /// </summary>
        private static float StringToFloat(string str)
        {
            var value = -1f;
            try
            {
                value = Convert.ToSingle(str, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Debug.Log($"Unable to convert '{str}' to a Single.");
            }
            catch (OverflowException)
            {
                Debug.Log($"'{str}' is outside the range of a Single.");
            }

            return value;
        }


        private void Update()
        {
        }

        public void ClearAttributes()
        {
            // Destroy is deferred to the end of the frame; counting down by index still visits
            // every child.
            for (int i = attributeContainer.transform.childCount - 1; i >= 0; i--)
                Destroy(attributeContainer.transform.GetChild(i).gameObject);
        }

        public GameObject SpawnAttribute()
        {
            return Instantiate(attributePrefab, attributeContainer.transform);
        }

        public void OnFocus()
        {
            // Contents are built before activation, so the panel opens already filled.
            InitValues();
            gameObject.SetActive(true);
        }

        public void OnFocusLost()
        {
            gameObject.SetActive(false);
        }
    }
}
