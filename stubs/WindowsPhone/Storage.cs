// Stand-in for Windows Phone 7.1's IsolatedStorageSettings (System.IO.IsolatedStorage) and
// Silverlight's HttpUtility (System.Net): the settings live in a file in the folder that the phone
// is given at start, written with the DataContractSerializer and the values' own types, as the
// app's State is while the app is tombstoned.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private static IsolatedStorageSettings _applicationSettings;

        private static string _file;

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
            if (File.Exists(_file))
            {
                using (FileStream file = File.OpenRead(_file))
                {
                    _values = Read(file);
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return _applicationSettings ?? (_applicationSettings = new IsolatedStorageSettings()); }
        }

        public object this[string key]
        {
            get { return _values[key]; }
            set { _values[key] = value; }
        }

        /// <summary>
        /// Points the settings at the phone's storage folder; a new app process reads them from it on
        /// first use.
        /// </summary>
        internal static void UseFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            _file = Path.Combine(folder, "ApplicationSettings.xml");
            _applicationSettings = null;
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        public void Save()
        {
            using (FileStream file = File.Create(_file))
            {
                Write(file, _values);
            }
        }

        /// <summary>
        /// Writes the values' types, then the values.
        /// </summary>
        internal static void Write(Stream stream, Dictionary<string, object> values)
        {
            List<Type> types = values.Values.Where(v => v != null).Select(v => v.GetType()).Distinct().ToList();
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("Settings");
                foreach (Type type in types)
                {
                    writer.WriteElementString("Type", type.AssemblyQualifiedName);
                }
                new DataContractSerializer(values.GetType(), types).WriteObject(writer, values);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads what Write wrote; the app's types are those of the app process that reads.
        /// </summary>
        internal static Dictionary<string, object> Read(Stream stream)
        {
            Assembly app = Windows.Application.Current.GetType().Assembly;
            using (XmlReader reader = XmlReader.Create(stream))
            {
                reader.ReadStartElement("Settings");
                List<Type> types = new List<Type>();
                while (reader.IsStartElement("Type"))
                {
                    types.Add(Type.GetType(reader.ReadElementContentAsString(), name => name.Name == app.GetName().Name ? app : Assembly.Load(name), null, true));
                }
                return (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>), types).ReadObject(reader);
            }
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }
    }
}
