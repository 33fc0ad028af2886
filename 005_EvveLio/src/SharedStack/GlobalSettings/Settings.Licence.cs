using System;
using RalraRex.DatabaseV2;
using RalraRex.Utilities;

namespace SharedStack.GlobalSettings
{
    public partial class Settings
    {
        /// <summary>
        /// The trial's file limit as device/licence last reported it, 0 when unknown. Kept in the
        /// settings table under the name TrialFileLimit.
        /// </summary>
        internal static long trialFileLimit
        {
            get
            {
                long limit = 0;
                try
                {
                    object value = StandardQueries.executeScalar("SELECT value FROM settings WHERE name='TrialFileLimit'", DB.settings);
                    if (value != null && value != DBNull.Value)
                        long.TryParse(value.ToString(), out limit);
                }
                catch (Exception ex)
                {
                    Logger.logException(ex, Logger.LogFile.log);
                }
                return limit;
            }
            set
            {
                try
                {
                    StandardQueries.executeNonQuery("INSERT OR REPLACE INTO settings(name, value) VALUES('TrialFileLimit', @p0)", DB.settings, value.ToString());
                }
                catch (Exception ex)
                {
                    Logger.logException(ex, Logger.LogFile.log);
                }
            }
        }
    }
}
