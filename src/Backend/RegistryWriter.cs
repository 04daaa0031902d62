using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Text;

namespace MivoDex.Backend
{
    class RegistryWriter
    {
        private const string keyPath = @"Software\DeviceClient";

        public string GetFingerprint()
        {
            return GetOrCreate("Fingerprint", Fingerprint.GenerateDeviceFingerprint);
        }

        public string GetUUID()
        {
            return GetOrCreate("UUID", UUID.GetUUID);
        }

        //The userid claim of the saved access token (a JWT)
        public string GetUserID()
        {
            string access = Readconfigs.ReadTemp("access");
            if (access == null)
            {
                return null;
            }

            string payload = access.Split('.')[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["userid"]?.ToString();
        }

        //Written the first time, read back after, so the device keeps one identity
        private static string GetOrCreate(string name, Func<string> create)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                if (key.GetValue(name) is string value)
                {
                    return value;
                }

                value = create();
                key.SetValue(name, value);
                return value;
            }
        }
    }
}
