using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PrinoRa.Wpf.Views;

public partial class SecureTextBox : UserControl {
    public SecureTextBox() {
        InitializeComponent();
    }

    private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e) {
        // Skipping the assignment when the values already match keeps the PasswordBox, the TextBox
        // and the Password property from echoing changes back and forth.
        if (Password != PasswordBox.Password) {
            Password = PasswordBox.Password;
        }
    }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e) {
        // Same guard as the PasswordBox handler, so an edit in either box reaches the property
        // once.
        if (Password != TextBox.Text) {
            Password = TextBox.Text;
        }
    }

    private void ToggleButton_Click(object sender, RoutedEventArgs e) {
        var toggle = sender as ToggleButton;
        if (toggle.IsChecked == true) {
            // change to TextBox
            TextBox.Focus();
            TextBox.SelectionStart = TextBox.Text.Length;
        } else if (toggle.IsChecked == false) {
            // change to PasswordBox
            PasswordBox.Focus();
            // Moves the caret to the end so that typing continues after the existing characters.
            SetCaretPositionOfPasswordBox(PasswordBox, PasswordBox.Password.Length);
        }
    }

    /// <summary>
    /// Set the caret position in the PasswordBox.
    /// </summary>
    /// <param name="password">Target PasswordBox</param>
    /// <param name="position">Caret position to set</param>
    private static void SetCaretPositionOfPasswordBox(PasswordBox password, int position) {
        // PasswordBox has no public caret API, so its non-public Select method is called by
        // reflection; if the method is not found, the call does nothing.
        password.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(password, new object[] { position, 0 });
    }

    /// <summary>
    /// Gets or sets the password.
    /// </summary>
    public string Password {
        get { return (string)GetValue(PasswordProperty); }
        set { SetValue(PasswordProperty, value); }
    }

    /// <summary>
    /// The dependency property for password.
    /// </summary>
    public static readonly DependencyProperty PasswordProperty =
        DependencyProperty.Register("Password", typeof(string), typeof(SecureTextBox), new FrameworkPropertyMetadata(
            string.Empty,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            new PropertyChangedCallback(OnPasswordChanged)));

    /// <summary>
    /// Called when the Password dependency property is changed.
    /// </summary>
    /// <param name="obj">Target object which has this property</param>
    /// <param name="e">Event data for the event</param>
    private static void OnPasswordChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
        var control = obj as SecureTextBox;
        // A null value is treated as an empty string, so the character check and SetPassword never
        // receive null.
        var newPassword = e.NewValue as string ?? string.Empty;
        // A value with any character outside space through '~' is rejected, and the last accepted
        // password is restored in its place; for example, "abc" followed by "abé" leaves "abc".
        var targetPassword = CheckPasswordIsValid(newPassword)
            ? newPassword
            : control._oldPassword;

        control?.SetPassword(targetPassword);
    }

    /// <summary>
    /// Set the argument password to the PasswordBox and the TextBox.
    /// </summary>
    /// <param name="password">Target password to set</param>
    public void SetPassword(string password) {
        // Each box is written only when it differs, so the change handlers fire once and then see
        // no difference.
        if (PasswordBox.Password != password) {
            PasswordBox.Password = password;
            SetCaretPositionOfPasswordBox(PasswordBox, PasswordBox.Password.Length);
        }

        if (TextBox.Text != password) {
            TextBox.Text = password;
            TextBox.SelectionStart = TextBox.Text.Length;
        }
        // The last value actually applied is remembered so that a later invalid value can fall
        // back to it.
        _oldPassword = password;
    }

    public bool IsPasswordVisible {
        get { return (bool)GetValue(IsPasswordVisibleProperty); }
        set { SetValue(IsPasswordVisibleProperty, value); }
    }

    public static readonly DependencyProperty IsPasswordVisibleProperty =
        DependencyProperty.Register(
            nameof(IsPasswordVisible),
            typeof(bool),
            typeof(SecureTextBox),
            new PropertyMetadata(false));

    /// <summary>
    /// Check the password characters are valid.
    /// </summary>
    /// <param name="password">Target password to check</param>
    /// <returns>Valid = true, invalid = false</returns>
    private static bool CheckPasswordIsValid(string password)
        => password.All(c => (' ' <= c) && (c <= '~'));

    /// <summary>
    /// Starts empty to match the property's default value.
    /// </summary>
    private string _oldPassword = string.Empty;
}
