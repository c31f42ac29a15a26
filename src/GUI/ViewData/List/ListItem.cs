/*
 * A label and content text pair set once by the constructor; the properties stay writable
 * afterwards and raise no change notifications.
 */
using System.Windows;
using System.Collections.Generic;

namespace TachiFox.GUI.ViewData.List
{
    public class ListItem
    {
        #region Properties

        public string Label { get; set; }
        public string Content { get; set; }

        #endregion

        #region Constructor
        public ListItem(string label, string content)
        {
            Label = label;
            Content = content;
        }

        #endregion
    }
}
