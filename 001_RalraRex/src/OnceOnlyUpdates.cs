/*
 * Runs one-time setting migrations; the update step checks a completion flag in the key-value
 * store, applies its setting change, then records the flag so later runs skip it.
 */
using System;
using System.Linq;
using RalraRex.Utilities;

namespace RalraRex {
    static class OnceOnlyUpdates {

        public static void runOnceOnlyUpdates() {
            switchToHTTP();
        }

        private static void switchToHTTP() {
            string keyValue = KVStore.GetValue(KVStore.KVKey.switchToHTTPDone).Value;
            // Any stored value containing "true", in any case, counts as done; any other value
            // reruns the step.
            if ((keyValue.ToLower().Contains("true")) == false) { //hasn't been done
                Settings.SetValue(Settings.SettingKey.httpCommunication, (false).ToString());
                KVStore.SetValue(KVStore.KVKey.switchToHTTPDone, (true).ToString());
            }
        }
    }    
}
