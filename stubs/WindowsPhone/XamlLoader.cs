// Stand-in for Silverlight's XAML parser, behind Application.LoadComponent: builds the objects of a
// XAML file that the app embeds (see Xaml.targets): elements, attribute values, events wired to the
// code-behind, property elements, attached properties, x:Name, x:Key resources, {StaticResource}
// and {Binding}.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private readonly object _component;

        private readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        private readonly List<FrameworkElement> _bound = new List<FrameworkElement>();

        private XamlLoader(object component)
        {
            _component = component;
        }

        private static XElement Read(Assembly assembly, string file)
        {
            using (Stream stream = assembly.GetManifestResourceStream(file))
            {
                return XElement.Load(stream);
            }
        }

        internal static string ClassOf(Assembly assembly, string file)
        {
            return (string)Read(assembly, file).Attribute(X + "Class");
        }

        internal static void Load(object component, Uri resourceLocator)
        {
            string uri = resourceLocator.OriginalString;
            XamlLoader loader = new XamlLoader(component);
            if (component is FrameworkElement)
            {
                ((FrameworkElement)component).NameScope = loader._names;
            }
            loader.Fill(component, Read(component.GetType().Assembly, uri.Substring(uri.IndexOf(";component/") + 11)));
            loader.Finish();
        }

        internal static FrameworkElement LoadTemplate(DataTemplate template, object item, FrameworkElement parent)
        {
            XamlLoader loader = new XamlLoader(template.Component);
            FrameworkElement root = (FrameworkElement)loader.Create(template.Content, parent);
            root.NameScope = loader._names;
            root.DataContext = item;
            loader.Finish();
            return root;
        }

        private void Finish()
        {
            foreach (FrameworkElement element in _bound)
            {
                element.UpdateBindings();
            }
        }

        private object Create(XElement element, object parent)
        {
            object value = Activator.CreateInstance(Resolve(element.Name));
            if (value is FrameworkElement)
            {
                ((FrameworkElement)value).Parent = parent as FrameworkElement;
            }
            Fill(value, element);
            return value;
        }

        /// <summary>
        /// Elements of the presentation namespace are the stand-in's System.Windows types; a
        /// clr-namespace names its namespace, in the stand-in or in the app.
        /// </summary>
        private Type Resolve(XName name)
        {
            string ns = name.NamespaceName;
            IEnumerable<Type> types = typeof(Application).Assembly.GetTypes().Concat(_component.GetType().Assembly.GetTypes());
            Type type = ns.StartsWith("clr-namespace:")
                ? types.FirstOrDefault(t => t.FullName == ns.Substring(14).Split(';')[0] + "." + name.LocalName)
                : types.FirstOrDefault(t => t.IsPublic && t.Namespace != null && t.Namespace.StartsWith("System.Windows") && t.Name == name.LocalName);
            if (type == null)
            {
                throw new InvalidOperationException("Unknown XAML element " + name);
            }
            return type;
        }

        private void Fill(object target, XElement element)
        {
            if (target is DataTemplate)
            {
                ((DataTemplate)target).Content = element.Elements().Single();
                ((DataTemplate)target).Component = _component;
                return;
            }
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    ((FrameworkElement)target).Name = attribute.Value;
                    _names[attribute.Value] = target;
                }
                else if (attribute.Name.Namespace != XNamespace.None)
                {
                    continue;
                }
                else if (type.GetEvent(name) != null)
                {
                    EventInfo e = type.GetEvent(name);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, _component, attribute.Value));
                }
                else if (attribute.Value.StartsWith("{Binding"))
                {
                    Binding binding = new Binding();
                    foreach (string part in attribute.Value.Substring(8, attribute.Value.Length - 9).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] pair = part.Split(new[] { '=' }, 2).Select(p => p.Trim()).ToArray();
                        // Only Path, a bare path and Source are read; Mode, Converter, ElementName
                        // and any other binding setting is ignored, unlike Silverlight.
                        if (pair.Length == 1 || pair[0] == "Path")
                        {
                            binding.Path = pair.Last();
                        }
                        else if (pair[0] == "Source")
                        {
                            binding.Source = Value(pair[1], typeof(object), target);
                        }
                    }
                    ((FrameworkElement)target).Bindings.Add(new KeyValuePair<PropertyInfo, Binding>(type.GetProperty(name), binding));
                    _bound.Add((FrameworkElement)target);
                }
                else
                {
                    PropertyInfo property = type.GetProperty(name);
                    property.SetValue(target, Value(attribute.Value, property.PropertyType, target));
                }
            }
            // Only child elements are read: text written directly inside an element is ignored,
            // where Silverlight passes it to the content property.
            foreach (XElement child in element.Elements())
            {
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 1)
                {
                    PropertyInfo content = type.GetProperty(type.GetCustomAttribute<ContentPropertyAttribute>().Name);
                    Add(target, content, child, Create(child, target));
                }
                else if (Resolve(child.Name.Namespace + parts[0]).IsInstanceOfType(target))
                {
                    foreach (XElement item in child.Elements())
                    {
                        Add(target, type.GetProperty(parts[1]), item, Create(item, target));
                    }
                }
                else
                {
                    Resolve(child.Name.Namespace + parts[0]).GetMethod("Set" + parts[1]).Invoke(null, new[] { target, Create(child.Elements().Single(), target) });
                }
            }
        }

        /// <summary>
        /// Sets the property, or adds to it where it holds a collection: a dictionary by x:Key.
        /// </summary>
        private static void Add(object target, PropertyInfo property, XElement element, object value)
        {
            object current = property.GetValue(target);
            if (current is IDictionary)
            {
                ((IDictionary)current).Add((string)element.Attribute(X + "Key"), value);
            }
            else if (current is IList)
            {
                ((IList)current).Add(value);
            }
            else
            {
                property.SetValue(target, value);
            }
        }

        private object Value(string text, Type type, object at)
        {
            if (text.StartsWith("{StaticResource "))
            {
                string key = text.Substring(16, text.Length - 17).Trim();
                for (FrameworkElement e = at as FrameworkElement; e != null; e = e.Parent)
                {
                    if (e.Resources.ContainsKey(key))
                    {
                        return e.Resources[key];
                    }
                }
                return Application.Current.Resources[key];
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            ConstructorInfo fromString = type.GetConstructor(new[] { typeof(string) });
            return type == typeof(object) || type == typeof(string) ? text : fromString != null ? fromString.Invoke(new object[] { text }) : Convert.ChangeType(text, type, Globalization.CultureInfo.InvariantCulture);
        }
    }
}
