#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics;

#endregion

namespace TachiFox.GUI.ViewData.UserControlData.Accordion
{
    /// <summary>
    ///     Accordion
    ///     AccordionBaseItem.cs
    /// </summary>
    public abstract class AccordionBaseItem : INotifyPropertyChanged
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="AccordionBaseItem" /> class.
        /// </summary>
        protected AccordionBaseItem()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the header.
        /// </summary>
        /// <value>
        ///     The header.
        /// </value>
        public string Header { get; set; }

        /// <summary>
        ///     Occurs when property changes occur in derived classes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Methods

        /// <summary>
        ///     Raises the INotifyPropertyChanged.PropertyChanged event for the specified property.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Only runs in DEBUG builds because VerifyPropertyName is conditional; release builds
            // skip the name check.
            VerifyPropertyName(propertyName);

            // Copied to a local so a handler removed on another thread between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        /// <summary>
        ///     Warns the developer if this object does not have a public property with
        ///     the specified name. This method does not exist in a Release build.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [Conditional("DEBUG")]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                // Reached when the name passed does not match a public property, typically from a
                // misspelled string literal in a setter.
                string msg = "Ungültiger Eigenschaftsname: " + propertyName;

                // The setter is private and nothing here sets it, so it stays false unless a
                // subclass overrides it, and Debug.Fail is used instead.
                if (ThrowOnInvalidPropertyName)
                {
                    throw new Exception(msg);
                }

                Debug.Fail(msg);
            }
        }

        /// <summary>
        ///     Returns whether an exception is thrown, or if a Debug.Fail() is used
        ///     when an invalid property name is passed to the VerifyPropertyName method.
        ///     The default value is false.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        #endregion
    }
}
