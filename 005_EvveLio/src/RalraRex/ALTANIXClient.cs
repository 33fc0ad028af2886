/*
 * Adds account sign-up, login, token refresh and credential caching to the base client, along with
 * an upload of a file list. The constructor first loads the cached credential line. It then
 * restores the user id, device id and the root resource id for the chosen data set from settings,
 * and builds PathUtils from those ids. signup creates the account and hands off to login, which
 * registers the device and stores user id, device id and token. getNewToken reuses the stored
 * username and password hash to replace only the token. setCachedCredentials and
 * getCachedCredentials write and read the same comma-separated "username,password,token" line, so
 * their field order must match.
 */
using System;
using System.IO;
using System.Text;
using RalraRex.Utilities;
using EvveLio.DataTransfer;
using EvveLio.Request.RequestObjects;
using EvveLio.Request.RequestObjects.Account;
using EvveLio.Utilities;
using SharedStack;
using SharedStack.GlobalSettings;
using SharedStack.RemoteData.Backup;
using SharedStack.RemoteData.FileManagement;
using Encryption = EvveLio.Utilities.Encryption;
using Logger = RalraRex.Utilities.Logger;

namespace RalraRex
{
    public class ALTANIXClient : EvveLio.Client, IDisposable
    {

        /// <summary>
        /// Written to KVStore as the token type each time credentials are saved successfully.
        /// </summary>
        public const string LIVE_TOKEN_TYPE = "flow";
        #region members

        /// <summary>
        /// Holds a password hash, either the one passed to login or the one read from the
        /// credential file; signup stores a hash of the plain password here, not the password
        /// itself.
        /// </summary>
        private string _password;

        public string password
        {
            get { return _password; }
        }

        public PathUtils PathUtils { get; set; }

        #endregion

        #region constructors
        /// <summary>
        /// Defaults to the resource directory, the backup data set and keep-alive.
        /// </summary>
        public ALTANIXClient()
            : this(SystemInfo.getResourceDir(), DataSet.backup, true)
        { }

        public ALTANIXClient(DataSet dataset)
            : this(SystemInfo.getResourceDir(), dataset, true)
        { }

        /// <summary>
        /// Order matters: cached credentials are loaded first, and then the user id and device id
        /// are read. PathUtils is built only after the ids it needs have been set.
        /// </summary>
        public ALTANIXClient(string workingDirectory, DataSet dataset, bool keepAlive)
            : base("", "pelsarex_dotnet", workingDirectory, dataset, keepAlive, getCachedRootResourceId(dataset), Website.getProtocolString())
        {
            getCachedCredentials();

            appNameKey = "pelsarex_dotnet";

            initUserId();

            //Load the device id and root resource id from the user's settings.
            deviceId = Settings.GetSetting(Settings.SettingKey.ComputerSourceID).value;
            // Reassigned from the same per-data-set setting that was passed to the base
            // constructor.
            rootResourceId = getCachedRootResourceId(dataset);

            PathUtils = new PathUtils(rootResourceId, deviceId, dataset);
            //Save out the root resource id before we had time to update it.
            commitRootResourceIdToCache();
        }

        /// <summary>
        /// userId is replaced only when the setting parses to a positive number: "42" gives 42,
        /// while "abc", empty or "0" leave it unchanged.
        /// </summary>
        private void initUserId()
        {
            try
            {
                long attemptID = 0;
                long.TryParse(Settings.GetSetting(Settings.SettingKey.UserID).value, out attemptID);
                if (attemptID > 0)
                    userId = attemptID;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// An empty id is skipped so an existing cached value is not blanked, and data sets other
        /// than backup and sync write nothing.
        /// </summary>
        private void commitRootResourceIdToCache()
        {
            if (String.IsNullOrEmpty(rootResourceId))
            {
                return;
            }

            switch (dataset)
            {
                case DataSet.backup:
                    {
                        Settings.SetValue(Settings.SettingKey.BackupRootResourceId, rootResourceId);
                        break;
                    }
                case DataSet.sync:
                    {
                        Settings.SetValue(Settings.SettingKey.SyncRootResourceId, rootResourceId);
                        break;
                    }
            }
        }

        /// <summary>
        /// Static because the constructor initializer calls it before the instance exists; unknown
        /// data sets yield an empty id.
        /// </summary>
        private static string getCachedRootResourceId(DataSet dataset)
        {
            switch (dataset)
            {
                case DataSet.backup:
                    return Settings.cachedSettings.BackupRootResourceId;
                case DataSet.sync:
                    return Settings.cachedSettings.SyncRootResourceId;
                default:
                    return "";
            }
        }

        #endregion

        private void ALTANIXClient_AuthEvent(EvveLio.AuthFailedEventArgs e)
        {
        }

        /// <summary>
        /// Sign up a user with MyPCBackup and log in
        /// </summary>
        public AuthResponse signup(string name, string email, string password, string deviceName, string deviceIdentity, Int64 partnerId, string affiliateHash, string affiliateTid)
        {
            //The app key nonce must not be used more than once. Time of api call is an ideal way to gererate a nonce.
            long millisecondsClock = Math.Abs(Environment.TickCount);
            // Clamps small clock values upward, so an absolute tick count of 37 becomes 100.
            if (millisecondsClock < 100)
            {
                millisecondsClock = 100;
            }

            // The lower-cased email is used both in the request hash and in the login that
            // follows, so the two refer to the same account.
            email = email.ToLower();

            // With appNameKey "pelsarex_dotnet" and clock 5000 the hashed text is
            // "pelsarex_dotnet-5000:name#email=password".
            string requestHash = Hash.MD5(String.Format("{0}-{1}:{2}#{3}={4}", appNameKey, millisecondsClock, name, email, password), Encoding.UTF8);

            AccountCreateRequest accountCreateRequest = new AccountCreateRequest(name, email, password, partnerId, requestHash, affiliateHash, affiliateTid);

            try
            {
                // The same clock value that went into the hash is passed with the request.
                accountCreateRequest.execute(accessToken, tokenSecret, 0, millisecondsClock);
            }
            catch (EvveLio.Request.GridException gridex)
            {
                // Every grid error is logged; only 409 is swallowed, so an existing account falls
                // through to login.
                Logger.logException(gridex, Logger.LogFile.SIGNUP_WIZ);
                //If the account already exists, keep going and attempt to log in.
                if (gridex.GridError.code != 409)
                {
                    //there's something else wrong if it wasn't a conflict.
                    throw;
                }
            }

            // login receives the hash of the plain password, which is what ends up in _password
            // and the credential file.
            return login(email, Hash.MD5(password, Encoding.UTF8), deviceName, deviceIdentity, partnerId);
        }

        /// <summary>
        /// Performs a login with MyPCBackup
        /// </summary>
        public AuthResponse login(string emailAddress, string passwordHash, string deviceName, string deviceIdentity, Int64 partnerId)
        {
            // The stored password hash is hashed again with a constant prefix and the email before
            // it is sent.
            string strPWHash = Hash.MD5("LOGIN_SALT_PLACEHOLDER" + emailAddress + passwordHash, Encoding.UTF8);

            AuthRequest request = new AuthRequest(emailAddress, strPWHash, "pelsarex_dotnet", tokenSecret, null, partnerId);

            string serial = SystemInfo.getWin32Property("Win32_BaseBoard", "SerialNumber");

            // A motherboard serial shorter than 10 characters is replaced with a fixed 12-digit
            // string.
            request.new_device = new NewDevice(deviceName, DeviceType.pc, deviceIdentity, SystemInfo.getFirstMacAddress(), EvveLio.Request.RequestConfig.APP_VERSION, serial.Length < 10 ? "123456789123" : serial);

            // Executed with the current token and userId, before the response replaces them.
            AuthResponse response = request.execute(accessToken, tokenSecret, userId).result;

            userId = response.user_id;
            accessToken = response.token;
            // deviceId is updated and persisted in the same expression.
            Settings.SetValue(Settings.SettingKey.ComputerSourceID, deviceId = response.device_id);
            Settings.SetValue(Settings.SettingKey.UserID, userId.ToString());

            username = emailAddress;
            _password = passwordHash;

            // Runs after username and _password are set, because setCachedCredentials does nothing
            // if any of the three values is empty.
            setCachedCredentials();

            return response;
        }

        /// <summary>
        /// Sends the same salted hash as login but changes no fields; the request is executed with
        /// the instance userId.
        /// </summary>
        public AuthLoginResponse validateLoginCredentials(int userID, string email, string passwordHash, Int64 partnerId)
        {
            string strPWHash = Hash.MD5("LOGIN_SALT_PLACEHOLDER" + email + passwordHash, Encoding.UTF8);

            AuthLoginRequest request = new AuthLoginRequest(partnerId, email, strPWHash, "pelsarex_dotnet");
            return request.execute(accessToken, tokenSecret, userId).result;
        }

        public AuthResponse getNewToken(Int64 partnerId)
        {
            // Depends on username and password having been set by login or by the credential file;
            // otherwise the hash is built from empty or null parts.
            string strPWHash = Hash.MD5("LOGIN_SALT_PLACEHOLDER" + username + password, Encoding.UTF8);

            AuthRequest request = new AuthRequest(username, strPWHash, "pelsarex_dotnet", tokenSecret, null, partnerId);
            // Sends the existing device id so the new token is tied to the same device.
            request.device_id = deviceId;
            AuthResponse response = request.execute(accessToken, tokenSecret, userId).result;

            // Only the token changes; user id and device id keep their values.
            accessToken = response.token;

            setCachedCredentials();

            return response;
        }

        /// <summary>
        /// A failure to create the Config directory is ignored, so a later read or write of the
        /// file may fail instead.
        /// </summary>
        private string getCredFile()
        {
            string dir = SystemInfo.getAppPath() + @"\Config";

            if (!Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (Exception) { }
            }

            return dir + @"\api.cred";
        }

        public void getCachedCredentials()
        {
            string fpath = getCredFile();

            if (!File.Exists(fpath))
            {
                return;
            }

            TextReader cFile = new StreamReader(fpath);
            // Only the first line is read, matching the single line setCachedCredentials writes.
            string toks = cFile.ReadLine();       //Only one line for now...
            cFile.Close();

            toks = Encryption.DecryptStringTDES(toks, "CREDENTIAL_KEY_PLACEHOLDER");
            // Fields are username, password hash and token; with fewer than three fields the
            // current values stay.
            string[] toksArr = toks.Split(',');

            if (toksArr.Length > 2)
            {
                username = toksArr.GetValue(0).ToString();
                _password = toksArr.GetValue(1).ToString();

                accessToken = toksArr.GetValue(2).ToString();
                appNameKey = "pelsarex_dotnet";
            }
            // If no token hash saved already, compute it
            if (String.IsNullOrEmpty(Settings.GetSetting(Settings.SettingKey.TokenHash).value))
            {
                // Computed only when the setting is empty; if the credential file is missing the
                // method returns before reaching this.
                Settings.SetValue(Settings.SettingKey.TokenHash, Hash.MD5(accessToken, Encoding.UTF8));
            }
        }

        public void setCachedCredentials()
        {
            Logger.logMessage("Settings cached credentials", Logger.LogFile.AUTH);

            if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password) || String.IsNullOrEmpty(accessToken))
            {
                Logger.logMessage("Not setting cached credentials, null value", Logger.LogFile.AUTH);
                return;
            }

            try
            {
                string fpath = getCredFile();

                string cred = Encryption.EncryptStringTDES(username + "," + password + "," + accessToken, "CREDENTIAL_KEY_PLACEHOLDER");

                // The false argument overwrites the file rather than appending to it.
                using (TextWriter tw = new StreamWriter(fpath, false))
                {
                    tw.WriteLine(cred);
                }

                KVStore.SetValue(KVStore.KVKey.TokenType, LIVE_TOKEN_TYPE);

                SharedStack.GlobalSettings.Settings.SetValue(SharedStack.GlobalSettings.Settings.SettingKey.TokenHash, Hash.MD5(accessToken, Encoding.UTF8));
            }
            catch (Exception e)
            {
                Logger.logException(e, Logger.LogFile.AUTH);
                // Rethrown after logging, so callers such as login see the failure.
                throw;
            }
        }

        public void trackInstall() { }

        public void sendRiskFiles(BackupQueueItem[] rFiles)
        {
            try
            {
                // Verbose logging is switched on just by the presence of a marker file in the app
                // directory.
                bool extensive = false;
                try
                {
                    if (File.Exists(SystemInfo.getAppPath() + "\\log.ghosty.files"))
                    {
                        extensive = true;
                    }
                }
                catch (Exception)
                {
                    //silent fail
                }

                // A null array returns before anything is built or sent.
                if (rFiles == null) { return; }
                //windows file name | size|| next | etc...
                int iCount = rFiles.Length;
                string input = "";
                for (int i = 0; i < iCount; i++)
                {
                    // Each entry becomes "path|size||", for example "C:\a.txt|120||".
                    input += (rFiles[i].filePath + "|" + rFiles[i].size.ToString() + "||");
                }
                try
                {
                    // Appends the contents of spf.dat when it can be read; any failure leaves the
                    // input as built.
                    using (FileStream fileStream = new FileStream(SystemInfo.getAppPath() + "\\spf.dat", FileMode.Open, FileAccess.Read))
                    {
                        using (StreamReader reader = new StreamReader(fileStream))
                        {
                            input += reader.ReadToEnd();
                        }
                    }
                }
                catch (Exception)
                {

                }
                if (extensive)
                {
                    Logger.logMessage(input, Logger.LogFile.GHOST);
                }
                // The uncompressed text is logged first, then the compressed form.
                input = GZipper.Zip(input);
                if (extensive)
                {
                    Logger.logMessage(input, Logger.LogFile.GHOST);
                }
                
                base.sendRiskFiles(input);
                // The flag is set only if the upload did not throw; any exception in the method is
                // swallowed.
                KVStore.SetValue(KVStore.KVKey.RiskFilesSent, true.ToString());
            }
            catch(Exception)
            {

            }
        }

        public FreeGigUpdateResponse upgradeToFreeAccount()
        {
            // Uses a fixed partner id of 100, so the hashed text reads
            // "pelsarex_dotnet-100:userId#deviceId".
            long partnerId = 100;

            string hash = Hash.MD5(string.Format("pelsarex_dotnet-{0}:{1}#{2}", partnerId, userId, deviceId));

            return upgradeToFreeAccount(partnerId, hash);
        }

        public static void startCacheCleanTimer()
        {
            FileManager.startCacheCleanTimer();
        }

        public void Dispose()
        {
            // PathUtils is disposed before the base client.
            PathUtils.Dispose();
            base.Dispose();
        }

    }
}
