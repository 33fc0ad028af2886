namespace SoldaTro.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to Resources.resx. Its images and icons are blank placeholders.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("SoldaTro.Properties.Resources", typeof(Resources).Assembly);

        internal static Icon SoldaTro { get { return (Icon)resourceManager.GetObject("SoldaTro"); } }
        internal static Bitmap appLogo { get { return (Bitmap)resourceManager.GetObject("appLogo"); } }
        internal static Bitmap soldaTroCongratsImage { get { return (Bitmap)resourceManager.GetObject("soldaTroCongratsImage"); } }
        internal static Bitmap logoWithName { get { return (Bitmap)resourceManager.GetObject("logoWithName"); } }
    }
}
