using EvveLio.DataTransfer;

namespace EvveLio.Async
{
    /// <summary>
    /// Called by the Uploader after each chunk it sends.
    /// </summary>
    public delegate void UploadProgresChangedHandler(object sender, UploadProgressEventArgs e);
}
