/*
 * Declares the callback signature for progress notifications carrying ProgressEventArgs.
 */
namespace VeldaVia.IO
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
