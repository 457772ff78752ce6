/*
 * Copies the country name from the scene's CountryDataManager into this object's TextMesh,
 * upper-casing it when uppercase is set. It subscribes in Awake, which runs before the manager
 * raises the event in Start.
 */
using UnityEngine;

namespace MivoRia.Country
{
    public class CountryNameListener : MonoBehaviour
    {
        public bool uppercase;
        
        private CountryDataManager _cdm;
        private TextMesh _tm;
        
        void Awake()
        {
            // A CountryDataManager must exist in the loaded scenes, or the subscription below
            // throws.
            _cdm = FindObjectOfType<CountryDataManager>();
            _cdm.CountryNameChanged += OnCountryNameChanged;
            _tm = GetComponent<TextMesh>();
        }

        private void OnCountryNameChanged(string countryName)
        {
            if (uppercase)
            {
                // ToUpper follows the current culture's casing rules.
                countryName = countryName.ToUpper();
            }
            _tm.text = countryName;
        }

        void OnDestroy()
        {
            // Unsubscribes only while the manager still exists.
            if (_cdm)
            {
                _cdm.CountryNameChanged -= OnCountryNameChanged;
            }
        }
    }
    
}
