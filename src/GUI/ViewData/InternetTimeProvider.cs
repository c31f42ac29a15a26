/*
 * Holds one lazily created shared instance whose InternetDateTime other code writes and reads; the
 * private constructor leaves Instance as the only way to get it.
 */
using System;

namespace TachiFox.GUI.ViewData
{
    public class InternetTimeProvider
    {
        public DateTime InternetDateTime { get; set; }
        private static InternetTimeProvider _internetTimeProvider;

        private InternetTimeProvider() { }

        public static InternetTimeProvider Instance
        {
            get
            {
                if (_internetTimeProvider == null)
                {
                    _internetTimeProvider = new InternetTimeProvider();
                }

                return _internetTimeProvider;
            }
        }
    }
}
