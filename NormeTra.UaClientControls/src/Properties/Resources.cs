using System.Drawing;

namespace NormeTra.UaClient.Controls.Properties
{
    /// <summary>
    /// The images the controls show.
    /// </summary>
    /// <remarks>
    /// The art of the status images is not part of the sources: each image is a blank
    /// (transparent) placeholder of the size of a status icon, made once when first asked for.
    /// </remarks>
    internal static class Resources
    {
        #region Public Properties
        /// <summary>
        /// The image shown while the session is connected.
        /// </summary>
        internal static Bitmap Good
        {
            get { return s_good ?? (s_good = CreatePlaceholder()); }
        }

        /// <summary>
        /// The image shown while the session connects, waits to retry or misses its watchdog.
        /// </summary>
        internal static Bitmap Uncertain
        {
            get { return s_uncertain ?? (s_uncertain = CreatePlaceholder()); }
        }

        /// <summary>
        /// The image shown when the session is disconnected, suspended or the server shuts down.
        /// </summary>
        internal static Bitmap Bad
        {
            get { return s_bad ?? (s_bad = CreatePlaceholder()); }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Creates a blank 16x16 image.
        /// </summary>
        private static Bitmap CreatePlaceholder()
        {
            Bitmap image = new Bitmap(16, 16);

            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.Transparent);
            }

            return image;
        }
        #endregion

        #region Private Fields
        private static Bitmap s_good;
        private static Bitmap s_uncertain;
        private static Bitmap s_bad;
        #endregion
    }
}
