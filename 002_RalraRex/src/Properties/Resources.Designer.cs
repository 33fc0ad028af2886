namespace RalraRex.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to Resources.resx. Its images and icons are blank placeholders.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("RalraRex.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap homeButton { get { return (Bitmap)resourceManager.GetObject("homeButton"); } }
        internal static Bitmap dragDropButton { get { return (Bitmap)resourceManager.GetObject("dragDropButton"); } }
        internal static Bitmap myFilesButton { get { return (Bitmap)resourceManager.GetObject("myFilesButton"); } }
        internal static Bitmap restoreButton { get { return (Bitmap)resourceManager.GetObject("restoreButton"); } }
        internal static Bitmap syncFolderButton { get { return (Bitmap)resourceManager.GetObject("syncFolderButton"); } }
        internal static Bitmap settingsButton { get { return (Bitmap)resourceManager.GetObject("settingsButton"); } }
        internal static Bitmap helpButton { get { return (Bitmap)resourceManager.GetObject("helpButton"); } }
        internal static Bitmap navLocator { get { return (Bitmap)resourceManager.GetObject("navLocator"); } }
        internal static Bitmap trialBottomBanner { get { return (Bitmap)resourceManager.GetObject("trialBottomBanner"); } }
        internal static Bitmap whiteRightArrow { get { return (Bitmap)resourceManager.GetObject("whiteRightArrow"); } }
        internal static Bitmap upgradeRightArrow { get { return (Bitmap)resourceManager.GetObject("upgradeRightArrow"); } }
        internal static Bitmap blackTick { get { return (Bitmap)resourceManager.GetObject("blackTick"); } }
        internal static Bitmap bigGreenTick { get { return (Bitmap)resourceManager.GetObject("bigGreenTick"); } }
        internal static Bitmap nextBackupIcon { get { return (Bitmap)resourceManager.GetObject("nextBackupIcon"); } }
        internal static Bitmap calendarIcon { get { return (Bitmap)resourceManager.GetObject("calendarIcon"); } }
        internal static Bitmap filesIcon { get { return (Bitmap)resourceManager.GetObject("filesIcon"); } }
        internal static Bitmap spaceUsedIcon { get { return (Bitmap)resourceManager.GetObject("spaceUsedIcon"); } }
        internal static Bitmap chartIcon { get { return (Bitmap)resourceManager.GetObject("chartIcon"); } }
        internal static Bitmap gaugeIcon { get { return (Bitmap)resourceManager.GetObject("gaugeIcon"); } }
        internal static Bitmap greenUpArrow { get { return (Bitmap)resourceManager.GetObject("greenUpArrow"); } }
        internal static Bitmap loader32x32 { get { return (Bitmap)resourceManager.GetObject("loader32x32"); } }
        internal static Bitmap gigfreetray { get { return (Bitmap)resourceManager.GetObject("gigfreetray"); } }
        internal static Bitmap smallDollar { get { return (Bitmap)resourceManager.GetObject("smallDollar"); } }
        internal static Bitmap smallEuro { get { return (Bitmap)resourceManager.GetObject("smallEuro"); } }
        internal static Bitmap smallPound { get { return (Bitmap)resourceManager.GetObject("smallPound"); } }
        internal static Bitmap trialProgressBlock { get { return (Bitmap)resourceManager.GetObject("trialProgressBlock"); } }
        internal static Bitmap trialProgressBlockFill { get { return (Bitmap)resourceManager.GetObject("trialProgressBlockFill"); } }
    }
}
