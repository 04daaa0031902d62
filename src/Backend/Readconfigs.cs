using System;
using System.IO;

namespace MivoDex.Backend
{
    class Readconfigs
    {
        private static readonly string tempFolder = Path.Combine(Path.GetTempPath(), "DeviceClient");
        private static readonly string configFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DeviceClient");

        //Save a secret value, encrypted, in the temp folder
        public static void SaveTemp(string name, string value)
        {
            Directory.CreateDirectory(tempFolder);
            File.WriteAllText(Path.Combine(tempFolder, name), Encryption.Encrypt(value));
        }

        public static string ReadTemp(string name)
        {
            string path = Path.Combine(tempFolder, name);
            return File.Exists(path) ? Encryption.Decrypt(File.ReadAllText(path)) : null;
        }

        public static void DeleteTemp(string name)
        {
            Delete(Path.Combine(tempFolder, name));
        }

        public static void DeleteConfig(string name)
        {
            Delete(Path.Combine(configFolder, name));
        }

        private static void Delete(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
