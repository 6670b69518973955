/*
 * Tracks whether the phone has a network connection and raises ConnectionEstablished on each
 * change from disconnected to connected. Every check runs on a thread-pool thread and writes the
 * shared flag through the locked setter.
 */
using System;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Controls;

namespace VelnoNo
{
    static class MyNetwork
    {
        // Event
        public static event Action ConnectionEstablished;

        // Method
        public static void MonitorNetworkAvailability()
        {
            CheckConnection();

            NetworkChange.NetworkAddressChanged += (sender, e) => CheckConnection();
        }

        // Properties
        private static bool _isConnected;
        private static readonly object _isConnectedLock = new object();
        public static bool IsConnected
        {
            get
            {
                // Queues a fresh check but returns the cached value right away, so the answer
                // reflects the last finished check.
                CheckConnection();

                return _isConnected;
            }
            private set
            {
                // Checks finish on several thread-pool threads; one at a time sees the change.
                lock (_isConnectedLock)
                {
                    if (_isConnected != value)
                    {
                        _isConnected = value;

                        // The event fires on the thread-pool thread while the lock is held, so
                        // handlers run there rather than on the UI thread.
                        if (value && ConnectionEstablished != null)
                            ConnectionEstablished();
                    }
                }
            }
        }

        // Helper
        private static void CheckConnection() { ThreadPool.QueueUserWorkItem(_ => IsConnected = Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType != Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.None); }

        [Conditional("DEBUG")]
        internal static void DebuggerChangeStatus(bool isConnected)
        {
            // Setting the field to the opposite value first makes the setter see a change, so
            // passing true raises ConnectionEstablished if it has handlers.
            _isConnected = !isConnected;
            IsConnected = isConnected;
        }
    }
}
