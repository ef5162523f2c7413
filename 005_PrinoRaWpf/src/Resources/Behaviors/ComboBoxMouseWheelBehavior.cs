/*
 * Lets a focused, closed ComboBox change its selection with the mouse wheel and skip disabled
 * entries. Setting the attached ChangeSelectionOnScroll property to true adds one instance of this
 * behavior to the element's Interaction behaviors, and setting it to false removes that instance.
 * Once attached, the behavior handles PreviewMouseWheel and marks it handled. It then searches
 * from the neighbouring index toward the end of the list in the wheel's direction and selects the
 * first item that can be selected.
 */
using Microsoft.Xaml.Behaviors;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Resources.Behaviors
{
    public class ComboBoxMouseWheelBehavior : Behavior<ComboBox>
    {
        public static readonly DependencyProperty ChangeSelectionOnScrollProperty =
            DependencyProperty.RegisterAttached("ChangeSelectionOnScroll", typeof(bool), typeof(ComboBoxMouseWheelBehavior),
                new PropertyMetadata(false, OnChangeSelectionOnScrollChanged));

        public static void SetChangeSelectionOnScroll(DependencyObject obj, bool value)
        {
            obj.SetValue(ChangeSelectionOnScrollProperty, value);
        }

        public static bool GetChangeSelectionOnScroll(DependencyObject obj)
        {
            return (bool)obj.GetValue(ChangeSelectionOnScrollProperty);
        }

        private static void OnChangeSelectionOnScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not UIElements are ignored, so the property has no effect on them.
            if (d is UIElement element)
            {
                var behaviors = Interaction.GetBehaviors(element);
                // An existing instance is looked up so that setting true twice does not attach a
                // second behavior.
                var behavior = behaviors.OfType<ComboBoxMouseWheelBehavior>().FirstOrDefault();

                // Adds only when turned on with none present, and removes only when turned off
                // with one present. Any other combination changes nothing.
                if (!(bool)e.NewValue && behavior != null)
                {
                    behaviors.Remove(behavior);
                }
                else if ((bool)e.NewValue && behavior == null)
                {
                    behaviors.Add(new ComboBoxMouseWheelBehavior());
                }
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += PreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseWheel -= PreviewMouseWheel;
        }

        private void PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // While the dropdown is open or the box lacks focus, the event is left unhandled, so
            // the open list or an outer scroll viewer scrolls as usual.
            if (comboBox.IsDropDownOpen || !comboBox.IsFocused) return;

            // Marked handled even at the first or last item, so a focused, closed box never passes
            // the wheel on to a parent.
            e.Handled = true;

            // A negative delta moves down the list. With 5 items and index 2, the search starts at
            // 3 and stops before 5. With no selection (-1), it starts at 0.
            if (e.Delta < 0 && comboBox.SelectedIndex < comboBox.Items.Count - 1)
            {
                SelectItem(comboBox, comboBox.SelectedIndex + 1, 1, comboBox.Items.Count);
            }
            else if (e.Delta > 0 && comboBox.SelectedIndex > 0)
            {
                // The upward search runs from the previous index down to 0, because stopIndex -1
                // is exclusive. With no selection, the condition is false and nothing moves.
                SelectItem(comboBox, comboBox.SelectedIndex - 1, -1, -1);
            }
        }

        private static void SelectItem(ComboBox comboBox, int startIndex, int increment, int stopIndex)
        {
            // If no selectable entry is found before stopIndex, the selection stays as it was.
            for (int i = startIndex; i != stopIndex; i += increment)
            {
                var item = comboBox.Items[i];
                // ContainerFromIndex returns null for an item whose container has not been
                // generated. IsSelectable counts null as selectable.
                var container = comboBox.ItemContainerGenerator.ContainerFromIndex(i);

                // An entry is skipped when either the data item or its container is a disabled
                // UIElement.
                if (IsSelectable(item) && IsSelectable(container))
                {
                    comboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        private static bool IsSelectable(object o)
        {
            var uiElement = o as UIElement;
            // Any object that is not a UIElement, null included, counts as selectable.
            return uiElement == null || uiElement.IsEnabled;
        }
    }
}
