using MivoRia.Country;
using UnityEngine;

namespace MivoRia.DataPod.Factor
{
    /// <summary>
    /// Caches the scene's CountryDataManager on Start.
    /// </summary>
    public class FactorDataPodsManager : MonoBehaviour
    {
        CountryDataManager _cdm;

        // Start is called before the first frame update
        void Start()
        {
            _cdm = FindObjectOfType<CountryDataManager>();
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
