// Stand-in for Microsoft.Xaml.Behaviors.Wpf's Interaction and BehaviorCollection (the package is
// not served by the package registry).
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        // Registered under another name than "Behaviors" so that XAML adds to the collection from
        // GetBehaviors instead of setting a new one.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), null);

        /// <summary>
        /// The element's behaviours; a behaviour added is attached to the element, one removed
        /// is detached.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), null);

        /// <summary>
        /// The element's event triggers; a trigger added starts listening to the element's event.
        /// </summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly DependencyObject _associatedObject;

        internal BehaviorCollection(DependencyObject associatedObject)
        {
            _associatedObject = associatedObject;
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (Behavior behavior in e.OldItems ?? Array.Empty<Behavior>())
            {
                behavior.Detach();
            }
            foreach (Behavior behavior in e.NewItems ?? Array.Empty<Behavior>())
            {
                behavior.Attach(_associatedObject);
            }
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection(_associatedObject);
    }
}
