namespace BeltaFen.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to Resources.resx. Its images and icons are blank placeholders.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("BeltaFen.Properties.Resources", typeof(Resources).Assembly);

        internal static Icon beltafen { get { return (Icon)resourceManager.GetObject("beltafen"); } }
        internal static Bitmap appLogo { get { return (Bitmap)resourceManager.GetObject("appLogo"); } }
        internal static Bitmap beltafenLogoName { get { return (Bitmap)resourceManager.GetObject("beltafenLogoName"); } }
        internal static Bitmap congratsSideImage { get { return (Bitmap)resourceManager.GetObject("congratsSideImage"); } }
        internal static Bitmap jcFilesIcon { get { return (Bitmap)resourceManager.GetObject("jcFilesIcon"); } }
    }
}
