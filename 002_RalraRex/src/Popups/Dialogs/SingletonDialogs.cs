namespace RalraRex.Popups.Dialogs
{
    public static class SingletonDialogs
    {
        private static bool congratsShown;

        /// <summary>
        /// Called after each trial backup; the brand's popup shows for the first one only. It is
        /// modeless, since the call comes from the service's event.
        /// </summary>
        public static void showCongratsPopup()
        {
            if (congratsShown || !Brands.Brand.adConfig.showFirstBackupCompletePopup)
            {
                return;
            }
            congratsShown = true;
            new CongratsPopup().Show();
        }
    }
}
