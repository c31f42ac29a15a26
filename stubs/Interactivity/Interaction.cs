// Stand-in for the Blend SDK's System.Windows.Interactivity assembly (no registry serves it):
// the Interaction.Triggers attached property, its collections, and the XAML namespace.

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>Holds the triggers of an element: &lt;i:Interaction.Triggers&gt; in XAML.</summary>
    public static class Interaction
    {
        // Registered under another name than "Triggers", so XAML finds no settable property and
        // adds its items to the collection that GetTriggers returns.
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction),
            new PropertyMetadata(null, OnTriggersChanged));

        /// <summary>The element's triggers; created and attached to the element on first use.</summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        private static void OnTriggersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as TriggerCollection)?.Detach();
            (e.NewValue as TriggerCollection)?.Attach(d);
        }
    }

    /// <summary>
    /// A Freezable collection whose items are attached to the collection's object while they are
    /// in it (whatever the order of adding and attaching).
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject
    {
        private readonly List<T> _attached = new List<T>();

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) => Sync();
        }

        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            Sync();
        }

        internal void Detach()
        {
            AssociatedObject = null;
            Sync();
        }

        internal abstract void AttachItem(T item, DependencyObject associatedObject);

        internal abstract void DetachItem(T item);

        private void Sync()
        {
            foreach (T item in _attached.ToArray())
            {
                if (AssociatedObject == null || !Contains(item))
                {
                    _attached.Remove(item);
                    DetachItem(item);
                }
            }
            if (AssociatedObject == null)
                return;
            foreach (T item in this)
            {
                if (item != null && !_attached.Contains(item))
                {
                    _attached.Add(item);
                    AttachItem(item, AssociatedObject);
                }
            }
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection()
        {
        }

        internal override void AttachItem(TriggerBase item, DependencyObject associatedObject)
        {
            item.Attach(associatedObject);
        }

        internal override void DetachItem(TriggerBase item)
        {
            item.Detach();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection()
        {
        }

        internal override void AttachItem(TriggerAction item, DependencyObject associatedObject)
        {
            item.Attach(associatedObject);
        }

        internal override void DetachItem(TriggerAction item)
        {
            item.Detach();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }
}
