/*
 * Carries the language list from a fetch as event data; Result returns the same list reference
 * passed to the constructor, with no copy made.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using VelnoNo;

namespace VelnoNo
{
    public class FetchedLanguagesEventArgs : EventArgs
    {
        List<MyCultureInfo> _result;

        public FetchedLanguagesEventArgs(List<MyCultureInfo> result)
        {
            this._result = result;
        }

        public List<MyCultureInfo> Result { get { return _result; } }
    }
}
