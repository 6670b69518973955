/*
 * Outcome of a two-button message box: first button, second button, or none.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;

namespace VelnoNo
{
    public enum MyMessageBoxResult { Button1, Button2, None };
}
