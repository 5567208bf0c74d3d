// Stand-in for Xamarin.Essentials (not served here): a JSON key/value file in the app's data folder, re-read on every call.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    internal sealed class JsonFileStore
    {
        private readonly string _fileName;
        private readonly object _lock = new object();

        public JsonFileStore(string fileName) => _fileName = fileName;

        // The folder is looked up on each call so a changed XDG_DATA_HOME takes effect.
        private string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), _fileName);

        public T Read<T>(Func<JObject, T> read)
        {
            lock (_lock)
            {
                return read(Load(FilePath));
            }
        }

        public T Update<T>(Func<JObject, T> update)
        {
            lock (_lock)
            {
                var path = FilePath;
                var data = Load(path);
                var result = update(data);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var temp = path + ".tmp";
                File.WriteAllText(temp, data.ToString(Formatting.Indented));
                File.Move(temp, path, true);
                return result;
            }
        }

        private static JObject Load(string path)
        {
            if (!File.Exists(path))
                return new JObject();
            var text = File.ReadAllText(path);
            if (string.IsNullOrWhiteSpace(text))
                return new JObject();
            using var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            return JObject.Load(reader);
        }
    }
}
