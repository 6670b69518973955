/*
 * Share channels Email, Sms and Social, numbered 0, 1 and 2 by default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;

namespace VelnoNo
{
    public enum ShareMode { Email, Sms, Social };
}
