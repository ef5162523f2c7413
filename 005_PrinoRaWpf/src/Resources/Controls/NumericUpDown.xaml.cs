/*
 * Implements a numeric input with up/down buttons, arrow-key stepping and a text box whose typed
 * value is committed when focus leaves. Value is a nullable double. Its coerce callback clamps it
 * to MinimumValue..MaximumValue when IsRoundMinMaxValue is set, writes the formatted text into
 * ValueText, and runs again whenever either bound changes. When Value becomes null, the last
 * non-null value is kept in PreValue so stepping can resume from it. Typed text is tracked by
 * _textChanged, then parsed, clamped and optionally vetoed by ShouldUpdateValueOnLostFocus before
 * it is assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace PrinoRa.Wpf.Resources.Controls
{
    public partial class NumericUpDown : UserControl
    {
        #region DependencyProperty

        /// <summary>
        /// This class never reads ShouldShowValueInDisable or ShouldShowUnitInDisable. They are
        /// stored settings that default to false and true.
        /// </summary>
        public static readonly DependencyProperty ShouldShowValueInDisableProperty =
            DependencyProperty.Register(nameof(ShouldShowValueInDisable), typeof(bool), typeof(NumericUpDown), new PropertyMetadata(false));

        public static readonly DependencyProperty ShouldShowUnitInDisableProperty =
                DependencyProperty.Register(nameof(ShouldShowUnitInDisable), typeof(bool), typeof(NumericUpDown), new PropertyMetadata(true));

        public bool ShouldShowValueInDisable
        {
            get => (bool)GetValue(ShouldShowValueInDisableProperty);
            set => SetValue(ShouldShowValueInDisableProperty, value);
        }

        public bool ShouldShowUnitInDisable
        {
            get => (bool)GetValue(ShouldShowUnitInDisableProperty);
            set => SetValue(ShouldShowUnitInDisableProperty, value);
        }

        /// <summary>
        /// Defaults to 0.0. ValueChangedCallback records PreValue when the value turns null, and
        /// ValueCoerceCallback clamps and formats every value that is set.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumericUpDown), new PropertyMetadata((double?)0.0, ValueChangedCallback, ValueCoerceCallback));

        /// <summary>
        /// Holds the last non-null Value, or 0. It is saved whenever Value goes to null, and the
        /// up/down handlers start from it while Value is null.
        /// </summary>
        private double PreValue;

        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Covers null set through SetValue or a binding, which bypasses the CLR setter. A null
            // old value gives 0.
            if (e.NewValue is null && d is NumericUpDown numericUpDown) numericUpDown.PreValue = (double?)e.OldValue ?? 0;
        }

        public double? Value
        {
            get
            {
                return (double?)GetValue(ValueProperty);
            }
            set
            {
                // Saves the current value before the setter overwrites it.
                if (value is null) PreValue = Value ?? 0;
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// The default upper bound is 3000. Changing either bound calls OnMinMaxChanged, which
        /// clamps the current value to the new range.
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
                DependencyProperty.Register(nameof(MaximumValue), typeof(double), typeof(NumericUpDown), new PropertyMetadata((double)3000, OnMinMaxChanged));

        public double MaximumValue
        {
            get
            {
                return (double)GetValue(MaxProperty);
            }
            set => SetValue(MaxProperty, value);
        }

        /// <summary>
        /// CoerceValue runs ValueCoerceCallback again on the stored base value, which also
        /// refreshes ValueText.
        /// </summary>
        private static void OnMinMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            d.CoerceValue(ValueProperty);

        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register(nameof(MinimumValue), typeof(double), typeof(NumericUpDown), new PropertyMetadata((double)0, OnMinMaxChanged));

        public double MinimumValue
        {
            get
            {
                return (double)GetValue(MinProperty);
            }
            set => SetValue(MinProperty, value);
        }

        public static readonly DependencyProperty UnitProperty =
            DependencyProperty.Register(nameof(Unit), typeof(string), typeof(NumericUpDown), new PropertyMetadata(""));

        public string Unit
        {
            get
            {
                return (string)GetValue(UnitProperty);
            }
            set => SetValue(UnitProperty, value);
        }

        /// <summary>
        /// Sets how many fractional digits ValueToFormatStr uses for both ValueText and the text
        /// box.
        /// </summary>
        public static readonly DependencyProperty DecimalProperty =
            DependencyProperty.Register(nameof(Decimal), typeof(int), typeof(NumericUpDown), new PropertyMetadata(0));

        public int Decimal
        {
            get
            {
                return (int)GetValue(DecimalProperty);
            }
            set => SetValue(DecimalProperty, value);
        }

        /// <summary>
        /// Rewritten by every coercion, and set to empty when Value is null.
        /// </summary>
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register(nameof(ValueText), typeof(string), typeof(NumericUpDown), new PropertyMetadata(""));

        public string ValueText
        {
            get
            {
                return (string)GetValue(ValueTextProperty);
            }
            set => SetValue(ValueTextProperty, value);
        }

        /// <summary>
        /// When true (the default), coercion clamps Value into the range. When false, out-of-range
        /// values set directly are kept, although the buttons and the lost-focus commit still
        /// clamp.
        /// </summary>
        public static readonly DependencyProperty IsRoundMinMaxValueProperty =
            DependencyProperty.Register(
                "IsRoundWithMinMaxValue",
                typeof(bool),
                typeof(NumericUpDown),
                new PropertyMetadata(true));

        public bool IsRoundMinMaxValue
        {
            get => (bool)GetValue(IsRoundMinMaxValueProperty);
            set => SetValue(IsRoundMinMaxValueProperty, value);
        }

        private static object ValueCoerceCallback(DependencyObject d, object baseValue)
        {
            NumericUpDown control = d as NumericUpDown;

            // Null passes through without clamping and clears ValueText, so the range never
            // replaces an empty value.
            if (baseValue is null)
            {
                control.ValueText = string.Empty;
                return null;
            }

            double value = (double)baseValue;
            // For example, with Min 0, Max 3000 and a base of 3500, the stored value is 3000 and
            // ValueText is "3000" when Decimal is 0.
            if (control.IsRoundMinMaxValue) value = ValidateValueRange(control.MinimumValue, control.MaximumValue, value);
            control.ValueText = ValueToFormatStr(value, control.Decimal);

            return value;
        }

        private static string ValueToFormatStr(double value, int decimals)
        {
            // Math.Round rounds midpoints to even by default, so 1.25 with 1 decimal becomes 1.2.
            value = Math.Round(value, decimals);
            // Replaces a negative zero, such as -0.004 rounded to 2 decimals, with positive 0 so
            // the text shows no minus sign.
            if (value == 0) value = 0;
            // Builds a format like "f2" from the digit count, so 3.5 with Decimal 2 becomes "3.50"
            // in the current culture.
            return string.Format("{0:f" + decimals.ToString() + "}", value);
        }

        /// <summary>
        /// The default step of 1.0 is used for a direction whose own override is null.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register(nameof(Step), typeof(double), typeof(NumericUpDown), new PropertyMetadata(1.0));

        public double Step
        {
            get
            {
                return (double)GetValue(StepProperty);
            }
            set => SetValue(StepProperty, value);
        }

        /// <summary>
        /// When set, replaces Step for the up direction only. DecrementStep does the same for down.
        /// </summary>
        public static readonly DependencyProperty IncrementStepProperty =
    DependencyProperty.Register(nameof(IncrementStep), typeof(double?), typeof(NumericUpDown), new PropertyMetadata(null));

        public double? IncrementStep
        {
            get
            {
                return (double?)GetValue(IncrementStepProperty);
            }
            set => SetValue(IncrementStepProperty, value);
        }

        public static readonly DependencyProperty DecrementStepProperty =
    DependencyProperty.Register(nameof(DecrementStep), typeof(double?), typeof(NumericUpDown), new PropertyMetadata(null));

        public double? DecrementStep
        {
            get
            {
                return (double?)GetValue(DecrementStepProperty);
            }
            set => SetValue(DecrementStepProperty, value);
        }

        public static readonly DependencyProperty UnitOnRightSideProperty =
            DependencyProperty.Register(nameof(UnitOnRightSide), typeof(bool), typeof(NumericUpDown), new PropertyMetadata(false));

        public bool UnitOnRightSide
        {
            get { return (bool)GetValue(UnitOnRightSideProperty); }
            set { SetValue(UnitOnRightSideProperty, value); }
        }

        /// <summary>
        /// Called from the Loaded handler. It swaps the unit and editor columns, then moves the
        /// first column definition to the end. With columns [A, B], the unit previously in column 1
        /// with width B is now in column 0, which holds B, so each element keeps its width.
        /// </summary>
        private void UpdateUnitPosition()
        {
            // The column check means a repeated Loaded does not swap the columns back.
            if (UnitOnRightSide && Grid.GetColumn(borderUnit) is not 0)
            {
                textBoxEdit.Padding = new Thickness(-4, 0, 4, 0);

                Grid.SetColumn(textBoxEdit, 1);
                Grid.SetColumn(borderUnit, 0);
                var firstColumn = gridContent.ColumnDefinitions[0];
                gridContent.ColumnDefinitions.RemoveAt(0);
                gridContent.ColumnDefinitions.Add(firstColumn);
            }
        }

        #endregion

        public NumericUpDown()
        {
            InitializeComponent();
            // Cancels copying only when it comes from a drag-and-drop out of the text box. Copying
            // from the keyboard or a menu still works.
            DataObject.AddCopyingHandler(textBoxEdit, (sender, e) =>
            {
                if (e.IsDragDrop)
                {
                    e.CancelCommand();
                }
            });
        }

        /// <summary>
        /// The upper bound is checked first, so if Min exceeds Max the result is Max. For example,
        /// min 10, max 5 and value 7 give 5.
        /// </summary>
        private static double ValidateValueRange(double minimumValue, double maximumValue, double value)
        {
            if (value > maximumValue) return maximumValue;
            if (value < minimumValue) return minimumValue;
            return value;
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // With Value null, the step is added to PreValue. For example, PreValue 4 with Step 1
            // gives 5.
            double newValue = Value == null ? PreValue + IncrementValue : Value.Value + IncrementValue;
            Value = ValidateValueRange(MinimumValue, MaximumValue, newValue);
        }

        private double IncrementValue => IncrementStep is not null ? IncrementStep.Value : Step;
        private double DecrementValue => DecrementStep is not null ? DecrementStep.Value : Step;

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // With Value null, PreValue is restored without subtracting the step. For example,
            // PreValue 4 gives 4.
            double newValue = Value == null ? PreValue : Value.Value - DecrementValue;
            Value = ValidateValueRange(MinimumValue, MaximumValue, newValue);
        }

        /// <summary>
        /// On a binding validation error, the text box is reset to Value with one decimal, whatever
        /// Decimal is, or emptied when Value is null.
        /// </summary>
        private void Value_Error(object sender, ValidationErrorEventArgs e)
        {
            TextBox t = (TextBox)sender;

            if (Value is not null)
            {
                t.Text = Value.Value.ToString("0.0");
            }
            else
            {
                t.Text = string.Empty;
            }
        }

        /// <summary>
        /// Set only by edits made while the text box holds keyboard focus. Text written while it is
        /// unfocused does not mark it.
        /// </summary>
        private bool _textChanged;

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Keyboard.FocusedElement == sender)
            {
                _textChanged = true;
            }
        }

        /// <summary>
        /// Both focus-loss events come here. The first call clears _textChanged, so the second call
        /// returns early.
        /// </summary>
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => TextBox_LostFocus(sender as TextBox);
        private void TextBox_LostFocus(object sender, RoutedEventArgs e) => TextBox_LostFocus(sender as TextBox);

        private void TextBox_LostFocus(TextBox text)
        {
            if (!_textChanged) return;

            _textChanged = false;

            // Text that cannot be parsed, empty text included, goes back to the current Value's
            // text. A commit here never sets Value to null.
            if (!double.TryParse(text.Text, out double value))
            {
                SetTextBox(Value, text);
                return;
            }

            // Clamped whatever IsRoundMinMaxValue says. For example, typing 5000 with max 3000
            // commits 3000.
            value = ValidateValueRange(MinimumValue, MaximumValue, value);

            // If the predicate is set and returns false, the clamped value is rejected and the
            // previous text is restored.
            if (ShouldUpdateValueOnLostFocus != null && !ShouldUpdateValueOnLostFocus(value))
            {
                SetTextBox(Value, text);
                return;
            }

            // The text is rewritten in the Decimal format before Value is assigned. For example,
            // typing "7.0" with Decimal 0 shows "7".
            SetTextBox(value, text);
            Value = value;
        }

        /// <summary>
        /// Used only by the lost-focus commit, and it receives the value after clamping.
        /// </summary>
        public static readonly DependencyProperty ShouldUpdateValueOnLostFocusProperty =
    DependencyProperty.Register(nameof(ShouldUpdateValueOnLostFocus), typeof(Func<double, bool>), typeof(NumericUpDown), new PropertyMetadata(null));

        public Func<double, bool> ShouldUpdateValueOnLostFocus
        {
            get => (Func<double, bool>)GetValue(ShouldUpdateValueOnLostFocusProperty);
            set => SetValue(ShouldUpdateValueOnLostFocusProperty, value);
        }

        private bool IsValidValue(double value)
        => value <= MaximumValue && value >= MinimumValue;

        /// <summary>
        /// Null shows an empty box. Otherwise the text uses the same rounding and format as
        /// ValueText.
        /// </summary>
        private void SetTextBox(double? value, TextBox text)
            => text.Text = (value is not null) ? ValueToFormatStr(value.Value, Decimal) : string.Empty;

        /// <summary>
        /// Triggered when user is typing in textbox.
        /// </summary>
        private void Root_KeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down step exactly like the buttons, passing null for the event args.
            switch (e.Key)
            {
                case Key.Up:
                    this.UpButton_Click(sender, null);
                    break;

                case Key.Down:
                    this.DownButton_Click(sender, null);
                    break;

                case Key.Enter:
                    TextBox text = sender as TextBox;
                    if (text != null)
                    {
                        e.Handled = true;
                        // Moving focus away triggers the lost-focus commit of the typed text.
                        // Keyboard.Focus then returns focus to the same box so editing can go on.
                        text.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        Keyboard.Focus(text);
                    }
                    break;
            }
        }

        private void TextBox_DoubleClick(object sender, RoutedEventArgs e)
        {
            (sender as TextBox)?.SelectAll();
        }

        private void Object_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateUnitPosition();
        }

        /// <summary>
        /// The default is 0. DelayChangedCallback applies it to an existing Value binding.
        /// </summary>
        public static readonly DependencyProperty DelayProperty =
            DependencyProperty.Register(nameof(Delay), typeof(int), typeof(NumericUpDown), new PropertyMetadata(0, DelayChangedCallback));

        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        /// <summary>
        /// Rebuilds the Value binding with the new Delay, copying only Path, Mode and
        /// TargetNullValue. Without a Value binding, Delay has no effect.
        /// </summary>
        private static void DelayChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            int delay = (int)e.NewValue;

            Binding oldBinding = BindingOperations.GetBinding(d, ValueProperty);
            if (oldBinding is null) return;

            BindingOperations.SetBinding(d, ValueProperty, new Binding(oldBinding.Path.Path)
            {
                Mode = oldBinding.Mode,
                Delay = delay,
                TargetNullValue = oldBinding.TargetNullValue,
            });

            var control = d as NumericUpDown;
            // After the binding is replaced, the editor text is rewritten from the current Value
            // in the Decimal format.
            control.SetTextBox(control.Value, control.textBoxEdit);
        }
    }
}
