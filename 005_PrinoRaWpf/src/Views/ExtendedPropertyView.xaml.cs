/*
 * Handles input for an object-name editor. Pressing Enter in the name text box or the template
 * combo box hands focus back to the view through the view model. Choosing a template from the
 * drop-down applies it. The selection seen when the drop-down opens is kept in a field, so the
 * close handler can tell a new pick from a close without change. The Text binding is then detached
 * while the selection is reset and the template is applied, and restored afterwards.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PrinoRa.Wpf.Views;

/// <summary>
/// ExtendedPropertyView.xaml の相互作用ロジック
/// </summary>
public partial class ExtendedPropertyView : UserControl
{
    /// <summary>
    /// Holds the selected item recorded when the template drop-down opens, and is compared by
    /// reference when it closes. It stays null until the first open.
    /// </summary>
    private object? _objectNameTemplateSelectionBeforeOpen;

    public ExtendedPropertyView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Enter confirms the typed name. Marking the key as handled stops the routed event from being
    /// processed further.
    /// </summary>
    private void ObjectNameTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (sender is TextBox && e.Key == Key.Enter)
        {
            (this.DataContext as ViewModels.ExtendedPropertyViewModel)?.FocusView();
            e.Handled = true;
        }
    }

    /// <summary>
    /// This works the same way as the text box handler, but for Enter pressed in the template combo
    /// box.
    /// </summary>
    private void ObjectNameTemplateComboBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (sender is ComboBox && e.Key == Key.Enter)
        {
            (this.DataContext as ViewModels.ExtendedPropertyViewModel)?.FocusView();
            e.Handled = true;
        }
    }

    private void ObjectNameTemplateComboBox_DropDownOpened(object sender, EventArgs e)
    {
        if (sender is ComboBox comboBox)
        {
            this._objectNameTemplateSelectionBeforeOpen = comboBox.SelectedItem;
        }
    }

    private void ObjectNameTemplateComboBox_DropDownClosed(object sender, EventArgs e)
    {
        // Only a selected ObjectNameTemplate goes on; an empty selection or any other item ends
        // the handler.
        if (sender is not ComboBox comboBox || comboBox.SelectedItem is not Model.ObjectNameTemplate template)
        {
            return;
        }

        // The same reference as at opening means no different item was chosen, so the template is
        // not applied again.
        if (ReferenceEquals(comboBox.SelectedItem, this._objectNameTemplateSelectionBeforeOpen))
        {
            return;
        }

        // The original Binding object is kept so it can be reattached unchanged. While it is
        // detached, resetting the selection cannot flow through Text into the bound property.
        Binding? textBinding = BindingOperations.GetBinding(comboBox, ComboBox.TextProperty);
        try
        {
            if (textBinding is not null)
            {
                BindingOperations.ClearBinding(comboBox, ComboBox.TextProperty);
            }

            // After this reset, the next open records null. Choosing the same template again then
            // counts as a change and is applied again.
            comboBox.SelectedItem = null;

            ViewModels.ExtendedPropertyViewModel? viewModel = this.DataContext as ViewModels.ExtendedPropertyViewModel;
            if (viewModel is null)
            {
                // Without the expected view model nothing is applied, but the finally block still
                // rebinds Text.
                return;
            }

            viewModel.ApplyObjectNameTemplate(template);
        }
        finally
        {
            if (textBinding is not null)
            {
                // Because this runs on every path after the binding was removed, including the
                // early return and any exception from ApplyObjectNameTemplate, the Text binding is
                // always reattached.
                BindingOperations.SetBinding(comboBox, ComboBox.TextProperty, textBinding);
            }
        }
    }
}
