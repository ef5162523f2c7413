/*
 * Code-behind for a text-property panel: it tunes an editable font-size combo box, opens and
 * focuses a font-effect popup, and selects items from their containers. The combo box's Text
 * binding is pushed to its source on Enter, on focus loss and on text changes while the dropdown
 * is open. Its inner text box gets IME and dropping disabled and selects all of its text on focus.
 * Closing popups and dropdowns, clicks and expander toggles return focus through
 * TextPropertyViewModel.FocusView.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PrinoRa.Wpf.ViewModels;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// TextPropertyView.xaml の相互作用ロジック
/// </summary>
public partial class TextPropertyView
{
    public TextPropertyView()
    {
        InitializeComponent();

        // Cancels only copies that start a drag-and-drop out of the combo box; keyboard copies
        // still go through.
        DataObject.AddCopyingHandler(FontSizeListComboBox,
            (_, e) =>
            {
                if (e.IsDragDrop)
                    e.CancelCommand();
            });

        // ComboBox has no TextChanged event, so a property descriptor watches TextProperty
        // instead.
        DependencyPropertyDescriptor
               .FromProperty(ComboBox.TextProperty, typeof(ComboBox))
               .AddValueChanged(FontSizeListComboBox, FontSizeListComboBox_TextChanged);

        Loaded += (_, _) => {
            // PART_EditableTextBox exists only once the template is applied, which is why this
            // runs on Loaded.
            if (FontSizeListComboBox.Template.FindName("PART_EditableTextBox", FontSizeListComboBox) is TextBox textBox)
            {
                InputMethod.SetIsInputMethodEnabled(textBox, false);
                textBox.AllowDrop = false;
                // Removing before adding stops repeated Loaded events from attaching the handlers
                // twice; handledEventsToo is true so they still run after the text box handles the
                // event itself.
                textBox.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(FontSizeTextBox_PreviewMouseDown));
                textBox.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(FontSizeTextBox_PreviewMouseDown), true);
                textBox.RemoveHandler(Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(FontSizeTextBox_GotKeyboardFocus));
                textBox.AddHandler(Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(FontSizeTextBox_GotKeyboardFocus), true);
            }
        };
    }

    /// <summary>
    /// A first left click on an unfocused text box is swallowed and turned into Focus, so the
    /// click's caret placement does not undo the select-all done on focus.
    /// </summary>
    private void FontSizeTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            if (sender is TextBox textBox && !textBox.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                textBox.Focus();
            }
        }
    }

    private void FontSizeTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            textBox.SelectAll();
        }
    }

    /// <summary>
    /// IsChecked is set so the button shows as pressed while the popup is open.
    /// </summary>
    private void FormatDecoIconButton_Click(object sender, RoutedEventArgs e)
    {
        FontEffectPopup.IsOpen = true;
        FormatDecoIconButton.IsChecked = true;
    }

    private void FontSizeListComboBox_KeyUp(object sender, KeyEventArgs e)
    {
        if (sender is ComboBox comboBox && e.Key == Key.Enter)
        {
            UpdateComboBoxTextProperty(comboBox);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Updates the source only while the dropdown is open; typed text otherwise waits for Enter or
    /// focus loss.
    /// </summary>
    private void FontSizeListComboBox_TextChanged(object? sender, EventArgs e)
    {
        if (sender is ComboBox comboBox && comboBox.IsDropDownOpen)
        {
            UpdateComboBoxTextProperty(comboBox);
        }
    }

    private void FontSizeListComboBox_LostFocus(object sender, RoutedEventArgs e)
    {
        UpdateComboBoxTextProperty(sender as ComboBox);
    }

    /// <summary>
    /// A null combo box or a missing binding makes this do nothing.
    /// </summary>
    private void UpdateComboBoxTextProperty(ComboBox? comboBox)
    {
        comboBox?.GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
    }

    /// <summary>
    /// Puts keyboard focus on the selected item's container, or on the first item's when nothing is
    /// selected.
    /// </summary>
    private void FontEffectPopup_Opened(object sender, EventArgs e)
    {
        (PopupItems.ItemContainerGenerator.ContainerFromItem(PopupItems.SelectedItem ?? PopupItems.Items[0]) as UIElement)?.Focus();
    }

    private void ComboBox_DropDownClosed(object sender, EventArgs e)
    {
        (DataContext as TextPropertyViewModel)?.FocusView();
    }

    void ComboBoxItem_PreviewMouseDown(object sender, MouseEventArgs e)
    {
        ComboBoxItemSelected(sender as ComboBoxItem);
    }

    void ComboBoxItem_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            ComboBoxItemSelected(sender as ComboBoxItem);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Sets the owning ComboBox's SelectedItem to the container's Content; a null item or one
    /// outside a ComboBox changes nothing.
    /// </summary>
    void ComboBoxItemSelected(ComboBoxItem? item)
    {
        if (ItemsControl.ItemsControlFromItemContainer(item) is ComboBox comboBox)
            comboBox.SelectedItem = item?.Content;
    }

    void ListBoxItem_PreviewMouseDown(object sender, MouseEventArgs e)
    {
        ListBoxItemSelected(sender as ListBoxItem);
    }

    void ListBoxItem_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            ListBoxItemSelected(sender as ListBoxItem);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Same as ComboBoxItemSelected, for a container inside a ListBox.
    /// </summary>
    void ListBoxItemSelected(ListBoxItem? item)
    {
        if (ItemsControl.ItemsControlFromItemContainer(item) is ListBox listBox)
            listBox.SelectedItem = item?.Content;
    }

    private void FontEffectPopup_Closed(object sender, EventArgs e)
    {
        (DataContext as TextPropertyViewModel)?.FocusView();
    }

    private void RadioButton_Click(object sender, RoutedEventArgs e)
    {
        (DataContext as TextPropertyViewModel)?.FocusView();
    }

    private void ExpanderHasExpanded(object sender, RoutedEventArgs args)
    {
        (DataContext as TextPropertyViewModel)?.FocusView();
    }

    private void ExpanderHasCollapsed(object sender, RoutedEventArgs args)
    {
        (DataContext as TextPropertyViewModel)?.FocusView();
    }

    private void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
        (DataContext as TextPropertyViewModel)?.FocusView();
    }
}
