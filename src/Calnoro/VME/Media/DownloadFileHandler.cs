/*
 * Opens the inspector-set url with the platform's URL handler when touched; an IOException from
 * that call is logged rather than thrown.
 */
using UnityEngine;
using System.Diagnostics;
using System.IO;

namespace Calnoro.VME.Media
{
    public class DownloadFileHandler : MonoBehaviour
    {
        public string url;

        public void Touched() {
            DownloadFile();
        }

        public void DownloadFile()
        {
            try
            {
                Application.OpenURL(url);
            }
            catch (IOException exception)
            {
                UnityEngine.Debug.Log("Error, could not get file :\n" + exception);
            }
        }
    }
}
