namespace Calnoro.VME.Media
{
    /// <summary>
    /// A country room pod that hands its PDF's URL to the platform when touched.
    /// </summary>
    public class PdfPod : DownloadFileHandler
    {
    }
}
