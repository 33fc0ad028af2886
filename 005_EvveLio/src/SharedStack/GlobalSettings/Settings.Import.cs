using System;
using EvveLio.Request;
using EvveLio.Request.RequestObjects;
using EvveLio.Utilities;
using RalraRex.InterApp.Remoting.RemotedObjects;
using RalraRex.Utilities;

namespace SharedStack.GlobalSettings
{
    public partial class Settings
    {
        /// <summary>
        /// All_SETTINGS is All under the name the windows use.
        /// </summary>
        public enum ImportFlags { All, All_SETTINGS = All }

        /// <summary>
        /// Fetches this device's licence (with the trial's file limit) and usage, the root folders,
        /// and the device's push channel from the storage server with the cached credentials,
        /// stores them and reloads cachedSettings. Raises UpgradedFromTrial when the plan stopped
        /// being a trial and SpaceIncreased when the space limit grew, then SettingsChaged. A
        /// failure is logged and leaves the stored values as they were.
        /// </summary>
        public static void Import(ImportFlags flags)
        {
            try
            {
                DeviceLicenceResponse licence;
                DeviceUsageResponse usage;
                RootResourcesResponse roots;
                SettingTest settings;
                using (RalraRex.ALTANIXClient client = new RalraRex.ALTANIXClient(DataSet.none))
                {
                    licence = client.execute(new DeviceLicenceRequest());
                    usage = client.execute(new DeviceUsageRequest());
                    roots = client.execute(new RootResourcesRequest());
                    settings = client.execute(new GetSettings { device_id = client.deviceId });
                }

                CachedSettings before = cachedSettings;
                SetValue(SettingKey.LicenceID, licence.licence_id);
                SetValue(SettingKey.LicenceExpiry, ((long)ObjectUtils.Timestamp(licence.expiry_date)).ToString());
                SetValue(SettingKey.SubscriptionPlan, licence.licence_type);
                SetValue(SettingKey.UnlimitedPlan, licence.unlimited.ToString());
                SetValue(SettingKey.ResourceLimit, licence.space_allocated.ToString());
                SetValue(SettingKey.PoweredBy, licence.powered_by);
                SetValue(SettingKey.BackupSpaceUsed, usage.backup_bytes_stored.ToString());
                SetValue(SettingKey.BackupFileCount, usage.backup_files_stored.ToString());
                SetValue(SettingKey.BackupRootResourceId, roots.device_root);
                SetValue(SettingKey.SyncRootResourceId, roots.sync_root);
                SetValue(SettingKey.DeviceChannel, settings.device_channel);
                trialFileLimit = licence.trial_file_limit;
                CachedSettings after = cachedSettings;

                if (before.SubscriptionType.ToLower().Contains("trial") && after.SubscriptionType.Length > 0 && !isTrial)
                {
                    EventHandler upgraded = UpgradedFromTrial;
                    if (upgraded != null)
                        upgraded(null, EventArgs.Empty);
                }
                if (before.ResourceLimit > 0 && after.ResourceLimit > before.ResourceLimit)
                {
                    EventHandler<SpaceIncreasedEventArgs> increased = SpaceIncreased;
                    if (increased != null)
                        increased(null, new SpaceIncreasedEventArgs());
                }
                TriggerSettingsChangedEvent();
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.log);
            }
        }
    }
}
