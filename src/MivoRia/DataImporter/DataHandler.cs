using MivoRia.Country;
using MivoRia.Data;
using MivoRia.DataPod.Factor;
using UnityEngine;

namespace MivoRia.DataImporter
{
    [ExecuteAlways]
    public partial class DataHandler : MonoBehaviour
    {
    }
}
