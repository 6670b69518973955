// Stand-in for Windows Phone 7.1's IsolatedStorageSettings (System.IO.IsolatedStorage) and
// Silverlight's HttpUtility (System.Net): the settings live in a file in the folder that the phone
// is given at start, written with the DataContractSerializer and the values' own types.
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
        /// Points the settings at the phone's storage folder; they are read from it on first use.
        /// </summary>
        internal static void UseFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            _file = Path.Combine(folder, "ApplicationSettings.xml");
            _applicationSettings = null;
        }

        private IsolatedStorageSettings()
        {
            if (File.Exists(_file))
            {
                using (XmlReader reader = XmlReader.Create(_file))
                {
                    reader.ReadStartElement("Settings");
                    List<Type> types = new List<Type>();
                    while (reader.IsStartElement("Type"))
                    {
                        types.Add(Type.GetType(reader.ReadElementContentAsString(), name => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name) ?? Assembly.Load(name), null, true));
                    }
                    _values = (Dictionary<string, object>)new DataContractSerializer(_values.GetType(), types).ReadObject(reader);
                }
            }
        }

        public bool Contains(string key)
        {
            return _values.ContainsKey(key);
        }

        public void Save()
        {
            List<Type> types = _values.Values.Where(v => v != null).Select(v => v.GetType()).Distinct().ToList();
            using (XmlWriter writer = XmlWriter.Create(_file, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("Settings");
                foreach (Type type in types)
                {
                    writer.WriteElementString("Type", type.AssemblyQualifiedName);
                }
                new DataContractSerializer(_values.GetType(), types).WriteObject(writer, _values);
                writer.WriteEndElement();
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
