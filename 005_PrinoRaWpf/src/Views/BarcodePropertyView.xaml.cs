/*
 * Keeps one combined barcode-data box in step with split editing boxes: a linear and a composite
 * box joined by "\r\n", and four MaxiCode boxes joined by commas. Edits and selection moves in any
 * box are turned into the full combined text and a combined offset, then passed to the view model.
 * The view model answers through BarcodeTextChanged. Its handler writes the combined text back,
 * picks the split box whose range holds the reported selection start, refreshes and focuses that
 * box, and converts the selection back to a local offset. Every handler dereferences ViewModel
 * without a check, so they expect the DataContext to be a BarcodePropertyViewModel.
 */
using PrinoRa.Wpf.ViewModels;
using PrinoRa.Wpf.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrinoRa.Wpf.Views
{
    /// <summary>
    /// BarcodePropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class BarcodePropertyView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The view model whose two events this view is subscribed to. It is kept so those handlers
        /// can be removed when the DataContext is replaced.
        /// </summary>
        private BarcodePropertyViewModel? _attachedViewModel;
        public BarcodePropertyView()
        {
            InitializeComponent();
            // The handler is hooked before the explicit attach, so later DataContext changes are
            // caught. The explicit call covers a DataContext already present after
            // InitializeComponent.
            this.DataContextChanged += OnDataContextChanged;
            AttachViewModel(this.DataContext as BarcodePropertyViewModel);

            // All seven boxes report the start of a text composition to the same view-model call;
            // which box raised it is not passed on.
            TextCompositionManager.AddPreviewTextInputStartHandler(this.BarcodeDataTextBox, this.BarcodeDataTextBox_PreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(this.LinearDataTextBox, this.BarcodeDataTextBox_PreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(this.CompositeDataTextBox, this.BarcodeDataTextBox_PreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(this.PostCodeTextBox, this.BarcodeDataTextBox_PreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(this.CountryCodeTextBox, this.BarcodeDataTextBox_PreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(this.ServiceClassTextBox, this.BarcodeDataTextBox_PreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(this.MaxicodeDataTextBox, this.BarcodeDataTextBox_PreviewTextInput);
        }

        /// <summary>
        /// Read from DataContext on each use rather than from _attachedViewModel; it is null when
        /// the DataContext is some other type.
        /// </summary>
        private BarcodePropertyViewModel? ViewModel
        {
            get { return this.DataContext as BarcodePropertyViewModel; }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            AttachViewModel(e.NewValue as BarcodePropertyViewModel);
        }

        private void AttachViewModel(BarcodePropertyViewModel? viewModel)
        {
            // Attaching the same instance again returns at once, so handlers are never added twice
            // and a null-to-null change does nothing.
            if (ReferenceEquals(_attachedViewModel, viewModel))
            {
                return;
            }

            // The old view model is unsubscribed first, so once it is replaced it no longer drives
            // this view.
            if (_attachedViewModel is not null)
            {
                _attachedViewModel.BarcodeTextChanged -= this.BarcodeTextChanged;
                _attachedViewModel.SelectedBarcodeChanged -= this.SelectedBarcodeChanged;
            }

            _attachedViewModel = viewModel;

            if (_attachedViewModel is not null)
            {
                _attachedViewModel.BarcodeTextChanged += this.BarcodeTextChanged;
                _attachedViewModel.SelectedBarcodeChanged += this.SelectedBarcodeChanged;
            }
        }

        /// <summary>
        /// Handles the view model's new combined text. e.SelectedStart is a position in that
        /// combined text, and -1 in either selection field means no selection is applied.
        /// </summary>
        private void BarcodeTextChanged(object? sender, BarcodeTextChangedEventArgs e)
        {
            this.BarcodeDataTextBox.Text = e.BarcodeData;
            

            // The boundary is the linear box's length before it is refreshed. A start equal to
            // that length, with the caret at the end of the linear part, stays in the linear box.
            if (ViewModel!.ControlSwitcher.IsGS1CompositeDataVisible.Value)
            {
                if (e.SelectedStart <= LinearDataTextBox.Text.Length)
                {
                    LinearDataTextBox.Text = ViewModel.LinearData;
                    LinearDataTextBox.Focus();
                    if (e.SelectedLength > -1 && e.SelectedStart > -1)
                    {
                        LinearDataTextBox.Select(e.SelectedStart, e.SelectedLength);
                    }
                }
                else
                {
                    CompositeDataTextBox.Text = ViewModel.CompositeData;
                    CompositeDataTextBox.Focus();
                    // Example: the linear box holds "ABC" (3) and SelectedStart is 7, so the
                    // composite box selects from 7 - 3 - 2 = 2. The guard keeps that local offset
                    // from going negative.
                    if (e.SelectedLength > -1 && e.SelectedStart >= LinearDataTextBox.Text.Length + "\r\n".Length)
                    {
                        CompositeDataTextBox.Select(e.SelectedStart - LinearDataTextBox.Text.Length - "\r\n".Length, e.SelectedLength);
                    }
                }
            }
            else if (ViewModel!.IsMaxiCodeSeparatedDataVisible.Value)
            {
                // These are cumulative boundaries in the comma-joined text. With a post code of 5,
                // a country code of 3 and a service class of 3 characters: pLen 5, cLen 6, clLen
                // 9, sLen 10, slLen 13, mLen 14.
                var pLen = PostCodeTextBox.Text.Length;
                var cLen = pLen + ",".Length;
                var clLen = cLen + CountryCodeTextBox.Text.Length;
                var sLen = clLen + ",".Length;
                var slLen = sLen + ServiceClassTextBox.Text.Length;
                var mLen = slLen + ",".Length;
                // Comparisons use <=, so a start sitting just before a comma belongs to the box on
                // its left. Only the box that is chosen has its text refreshed.
                if (e.SelectedStart <= pLen)
                {
                    PostCodeTextBox.Text = ViewModel.PostCodeData;
                    PostCodeTextBox.Focus();
                    if (e.SelectedLength > -1 && e.SelectedStart > -1)
                    {
                        PostCodeTextBox.Select(e.SelectedStart, e.SelectedLength);
                    }
                } 
                else if (e.SelectedStart <= clLen)
                {
                    CountryCodeTextBox.Text = ViewModel.CountryCodeData;
                    CountryCodeTextBox.Focus();
                    if (e.SelectedLength > -1 && e.SelectedStart >= cLen)
                    {
                        // Using the boundaries above, a start of 7 selects from 7 - 6 = 1 in the
                        // country-code box.
                        CountryCodeTextBox.Select(e.SelectedStart - cLen, e.SelectedLength);
                    }
                }
                else if (e.SelectedStart <= slLen)
                {
                    ServiceClassTextBox.Text = ViewModel.ServiceClassData;
                    ServiceClassTextBox.Focus();
                    if (e.SelectedLength > -1 && e.SelectedStart >= sLen)
                    {
                        // A start of 11 selects from 11 - 10 = 1 in the service-class box.
                        ServiceClassTextBox.Select(e.SelectedStart - sLen, e.SelectedLength);
                    }
                }
                else
                {
                    // Any start past the end of the service class lands in the MaxiCode data box,
                    // offset by mLen; with the figures above, a start of 16 selects from 2.
                    MaxicodeDataTextBox.Text = ViewModel.MaxiCodeData;
                    MaxicodeDataTextBox.Focus();
                    if (e.SelectedLength > -1 && e.SelectedStart >= mLen)
                    {
                        MaxicodeDataTextBox.Select(e.SelectedStart - mLen, e.SelectedLength);
                    }
                }
            }
            else
            {
                // Neither split layout is visible, so only the combined box is used; its text was
                // already set at the top of this method.
                BarcodeDataTextBox.Focus();
                if (e.SelectedLength > -1 && e.SelectedStart > -1)
                {
                    // The selection is queued on the dispatcher, so it is applied after this
                    // handler returns rather than straight away.
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        BarcodeDataTextBox.Select(e.SelectedStart, e.SelectedLength);
                    }));
                }
            }
        }

        /// <summary>
        /// Fills the boxes with the newly selected barcode's data (the model is updated before this
        /// event) and collapses the caret to the start, so neither the old barcode's text nor its
        /// selection is carried over. The boxes are not focused, so their TextChanged handlers skip
        /// these writes; the combined box is written last, so its caret is the one reported.
        /// </summary>
        private void SelectedBarcodeChanged(object? sender, EventArgs e)
        {
            LinearDataTextBox.Text = ViewModel!.LinearData;
            CompositeDataTextBox.Text = ViewModel.CompositeData;
            PostCodeTextBox.Text = ViewModel.PostCodeData;
            CountryCodeTextBox.Text = ViewModel.CountryCodeData;
            ServiceClassTextBox.Text = ViewModel.ServiceClassData;
            MaxicodeDataTextBox.Text = ViewModel.MaxiCodeData;
            BarcodeDataTextBox.Text = ViewModel.BarcodeData.Value;
            BarcodeDataTextBox.Select(0, 0);
        }

        /// <summary>
        /// Shared by all seven boxes registered in the constructor.
        /// </summary>
        private void BarcodeDataTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            ViewModel!.BarcodeDataTextBox_PreviewTextInput();
        }

        private void BarcodeDataTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An event with no recorded changes is ignored.
            if (e.Changes.Count == 0) return;

            var tb = e.OriginalSource as System.Windows.Controls.TextBox;
            // Only edits in the focused box are forwarded. Text written into unfocused boxes, for
            // example by SelectedBarcodeChanged, is not sent back to the view model.
            if (!tb!.IsFocused) return;

            // Only the first change is used; its offset, removed length and added length describe
            // the edit.
            var first = e.Changes.First();     // Should be a single change
            // The combined box already holds the full text, so its text and offset are passed
            // unchanged.
            var textBoxArgs = new BarcodeTextBoxChangedEventArgs(tb.Text, first.Offset, first.RemovedLength, first.AddedLength);
            ViewModel!.BarcodeDataTextBox_TextChanged(textBoxArgs);
        }

        private void LinearDataTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.Changes.Count == 0) return;

            var tb = e.OriginalSource as System.Windows.Controls.TextBox;
            if (!tb!.IsFocused) return;

            var first = e.Changes.First();     // Should be a single change
            // The composite part is read from the combined box, which still holds the text from
            // before this edit. The linear part comes first, so the offset needs no shift.
            var compData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, "\r\n", 1);
            var textBoxArgs = new BarcodeTextBoxChangedEventArgs(string.Join("\r\n", [tb.Text, compData]), first.Offset, first.RemovedLength, first.AddedLength);
            ViewModel!.BarcodeDataTextBox_TextChanged(textBoxArgs);
        }

        private void CompositeDataTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.Changes.Count == 0) return;

            var tb = e.OriginalSource as System.Windows.Controls.TextBox;
            if (!tb!.IsFocused) return;

            var first = e.Changes.First();     // Should be a single change
            var linearData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, "\r\n", 0);
            // The offset is shifted past the linear part and the separator. With a linear part of
            // "ABC", an edit at composite offset 1 becomes 1 + 3 + 2 = 6.
            var textBoxArgs = new BarcodeTextBoxChangedEventArgs(string.Join("\r\n", [linearData, tb.Text]), first.Offset + linearData.Length + "\r\n".Length, first.RemovedLength, first.AddedLength);
            ViewModel!.BarcodeDataTextBox_TextChanged(textBoxArgs);
        }
        private void BarcodeDataTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Positions in the combined box are already combined positions.
            ViewModel!.BarcodeDataTextBox_SelectionChanged(BarcodeDataTextBox.SelectionStart, BarcodeDataTextBox.SelectionLength);
        }

        private void LinearDataTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ViewModel!.BarcodeDataTextBox_SelectionChanged(LinearDataTextBox.SelectionStart, LinearDataTextBox.SelectionLength);
        }

        private void CompositeDataTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The linear box's length plus 2 for "\r\n" is added, the reverse of the mapping in
            // BarcodeTextChanged.
            ViewModel!.BarcodeDataTextBox_SelectionChanged(CompositeDataTextBox.SelectionStart + LinearDataTextBox.Text.Length + "\r\n".Length, CompositeDataTextBox.SelectionLength);
        }

        private void PostCodeTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ViewModel!.BarcodeDataTextBox_SelectionChanged(PostCodeTextBox.SelectionStart, PostCodeTextBox.SelectionLength);
        }

        private void PostCodeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.Changes.Count == 0) return;

            var tb = e.OriginalSource as System.Windows.Controls.TextBox;
            if (!tb!.IsFocused) return;

            var first = e.Changes.First();     // Should be a single change
            // The other three parts are taken from the combined box by comma index. The post code
            // comes first, so the offset is not shifted.
            var countryCodeData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 1);
            var serviceClassData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 2);
            var maxicodeData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 3);
            var textBoxArgs = new BarcodeTextBoxChangedEventArgs(string.Join(",", [tb.Text, countryCodeData, serviceClassData, maxicodeData]), first.Offset, first.RemovedLength, first.AddedLength);
            ViewModel!.BarcodeDataTextBox_TextChanged(textBoxArgs);
        }

        private void CountryCodeTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // With a post code of 5 characters, a country-code start of 1 is reported as 1 + 5 + 1
            // = 7.
            ViewModel!.BarcodeDataTextBox_SelectionChanged(CountryCodeTextBox.SelectionStart + PostCodeTextBox.Text.Length + ",".Length, CountryCodeTextBox.SelectionLength);
        }

        private void CountryCodeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.Changes.Count == 0) return;

            var tb = e.OriginalSource as System.Windows.Controls.TextBox;
            if (!tb!.IsFocused) return;

            var first = e.Changes.First();     // Should be a single change
            var postCode = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 0);
            var serviceClassData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 2);
            var maxicodeData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 3);
            // The offset is shifted past the post code and its comma.
            var textBoxArgs = new BarcodeTextBoxChangedEventArgs(string.Join(",", [postCode, tb.Text, serviceClassData, maxicodeData]), first.Offset + postCode.Length + ",".Length, first.RemovedLength, first.AddedLength);
            ViewModel!.BarcodeDataTextBox_TextChanged(textBoxArgs);
        }

        private void ServiceClassTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Adds the post code, the country code and both commas; with lengths 5 and 3, a local
            // start of 1 becomes 11.
            ViewModel!.BarcodeDataTextBox_SelectionChanged(ServiceClassTextBox.SelectionStart + PostCodeTextBox.Text.Length + ",".Length + CountryCodeTextBox.Text.Length + ",".Length, ServiceClassTextBox.SelectionLength);
        }

        private void ServiceClassTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.Changes.Count == 0) return;

            var tb = e.OriginalSource as System.Windows.Controls.TextBox;
            if (!tb!.IsFocused) return;

            var first = e.Changes.First();     // Should be a single change
            var postCode = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 0);
            var countryCodeData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 1);
            var maxicodeData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 3);
            // The offset is shifted past the post code, the country code and two commas.
            var textBoxArgs = new BarcodeTextBoxChangedEventArgs(string.Join(",", [postCode, countryCodeData, tb.Text, maxicodeData]), first.Offset + postCode.Length + ",".Length + countryCodeData.Length + ",".Length, first.RemovedLength, first.AddedLength);
            ViewModel!.BarcodeDataTextBox_TextChanged(textBoxArgs);
        }

        private void MaxicodeDataTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // With part lengths 5, 3 and 3, a local start of 2 becomes 2 + 5 + 1 + 3 + 1 + 3 + 1 =
            // 16.
            ViewModel!.BarcodeDataTextBox_SelectionChanged(MaxicodeDataTextBox.SelectionStart + PostCodeTextBox.Text.Length + ",".Length + CountryCodeTextBox.Text.Length + ",".Length + ServiceClassTextBox.Text.Length + ",".Length, MaxicodeDataTextBox.SelectionLength);
        }

        private void MaxicodeDataTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.Changes.Count == 0) return;

            var tb = e.OriginalSource as System.Windows.Controls.TextBox;
            if (!tb!.IsFocused) return;

            var first = e.Changes.First();     // Should be a single change
            var postCode = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 0);
            var countryCodeData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 1);
            var serviceClassData = BarcodeDataFormatter.GetPartData(BarcodeDataTextBox.Text, ",", 2);
            // The offset is shifted past all three preceding parts and their three commas.
            var textBoxArgs = new BarcodeTextBoxChangedEventArgs(string.Join(",", [postCode, countryCodeData, serviceClassData, tb.Text]), first.Offset + postCode.Length + ",".Length + countryCodeData.Length + ",".Length + serviceClassData.Length + ",".Length, first.RemovedLength, first.AddedLength);
            ViewModel!.BarcodeDataTextBox_TextChanged(textBoxArgs);
        }
    }
}
