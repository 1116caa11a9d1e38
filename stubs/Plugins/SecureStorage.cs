// Stand-in for Xamarin.Essentials' SecureStorage: the served package throws off a device, and this is
// all that the app uses of it. A device keeps the values in its keystore; this keeps them,
// unencrypted, in one file, SecureStorage.txt, in the app's data folder beside TimeStamps.db3.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SecureStorage.txt");

        static Dictionary<string, string> ReadAll()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return File.ReadAllLines(FilePath)
                .Select(line => line.Split('='))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1]));
        }

        public static Task<string> GetAsync(string key)
        {
            ReadAll().TryGetValue(key, out var value);
            return Task.FromResult(value);
        }

        public static Task SetAsync(string key, string value)
        {
            var values = ReadAll();
            values[key] = value;
            File.WriteAllLines(FilePath, values.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
            return Task.CompletedTask;
        }
    }
}
