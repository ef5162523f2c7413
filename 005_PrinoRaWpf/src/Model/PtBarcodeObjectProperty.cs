/*
 * A WPF view model that mirrors the barcode settings of the selected label objects and exposes
 * each one as a bindable property. Reading works by UpdateProperties: it pulls the BarcodeProperty
 * of a single selected barcode into the private fields without running any setter, then raises
 * PropertyChanged(null). Writing works through the setters: most go through EditBarcodeProperty,
 * which registers an undo point and applies a lambda to every selected barcode. The data text is
 * checked and cut by ValidDataFormat, RemoveOverData and UpdateBarcodeDigits.
 * SubscribeSelectedObjectChanged and SetUndoManager must run before the setters are used, because
 * many members dereference both collaborators without a null check.
 */
using LbxViewBase.Wpf.Models;
using LbxViewBase.Wpf.Util;
using LibLbx;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Text.RegularExpressions;

namespace PrinoRa.Wpf.Model
{
    /// <summary>
    /// 1次元，2次元でのバーコード共通のコントロールを使えるようにするためのViewModel。
    /// このクラスから各バーコードのコントロールのバインディングを行う必要がある。
    /// </summary>
    public class PtBarcodeObjectProperty : BindableBase, IDisposable
    {
        /// <summary>
        /// Backing field for Protocol. UpdateProperties writes it directly from the loaded object,
        /// while the Protocol setter stores it only after the objects have been changed and
        /// reloaded.
        /// </summary>
        private LibLbx.BarcodeProtocol _protocol;
        /// <summary>
        /// Protocols offered for selection, 21 entries in total. The reference is readonly, but the
        /// list itself is an ordinary List.
        /// </summary>
        public readonly List<LibLbx.BarcodeProtocol> SupportedProtocols = new List<LibLbx.BarcodeProtocol>
        {
            LibLbx.BarcodeProtocol.EAN13,
            LibLbx.BarcodeProtocol.EAN8,
            LibLbx.BarcodeProtocol.EAN128,
            LibLbx.BarcodeProtocol.CODE128,
            LibLbx.BarcodeProtocol.ISBN2,
            LibLbx.BarcodeProtocol.UPCA,
            LibLbx.BarcodeProtocol.UPCE,
            LibLbx.BarcodeProtocol.NEWPOST,
            LibLbx.BarcodeProtocol.ISBN5,
            LibLbx.BarcodeProtocol.CODABAR,
            LibLbx.BarcodeProtocol.ITF25,
            LibLbx.BarcodeProtocol.CODE39,
            LibLbx.BarcodeProtocol.POSTNET,
            LibLbx.BarcodeProtocol.DATABAR,
            LibLbx.BarcodeProtocol.IMB,
            LibLbx.BarcodeProtocol.PDF417,
            LibLbx.BarcodeProtocol.QRCODE,
            LibLbx.BarcodeProtocol.DATAMATRIX,
            LibLbx.BarcodeProtocol.MAXICODE,
            LibLbx.BarcodeProtocol.GS1COMPOSITE,
            LibLbx.BarcodeProtocol.AZTECCODE,
        };

        /// <summary>
        /// Models of the current protocol, refilled by UpdateBarcodeModels on every load.
        /// BarcodeModelIndex indexes into this list, so the many BarcodeModels[BarcodeModelIndex]
        /// reads expect it to be filled. ValidDataFormat is the only member that guards against
        /// Count == 0.
        /// </summary>
        public LbxViewBase.Wpf.Models.ObservableCollectionExtended<AllBarcodesModelId> BarcodeModels = new LbxViewBase.Wpf.Models.ObservableCollectionExtended<AllBarcodesModelId>();
        /// <summary>
        /// Control codes of the loaded barcode. UpdateControlCodeList clears this collection and
        /// refills it on each load.
        /// </summary>
        public ObservableCollection<BarcodeControlCode> ControlCodes = new ObservableCollection<BarcodeControlCode>();
        /// <summary>
        /// Digit-count choices filled by UpdateNumberOfDigitsList: 5, 9 and 11 for POSTNET, 0, 5, 9
        /// and 11 for IMB, and the single value 48 for every other protocol.
        /// </summary>
        public ObservableCollectionExtended<int> NumberOfDigitsList = new ObservableCollectionExtended<int>();

        private int _barcodeModelIndex;
        /// <summary>
        /// Raw digit count as stored on the object. For IMB the public NumberOfDigits adds 20, so a
        /// stored 11 is shown as 31. NumberOfZipDigits exposes this field without the offset.
        /// </summary>
        private int _numberOfDigits;

        /// <summary>
        /// Raw maximum input length. The MaxInputNumberOfDigits getter adds 20 for IMB when it is
        /// read.
        /// </summary>
        private int _maxInputNumberOfDigits;

        /// <summary>
        /// Raw minimum input length. For IMB the getter adds the same 20 as the maximum does.
        /// </summary>
        private int _minInputNumberOfDigits;

        /// <summary>
        /// Length of the whole IMB data: the ZIP digit count plus 20. A ZIP count of 5 gives 25.
        /// Used as the length for IMB checks and truncation.
        /// </summary>
        private int ImbDataNumberOfDigits => _numberOfDigits + 20;
        private bool _isAutoDigits;
        private bool _isFillZero;
        private bool _isCheckDigit;
        private bool _isCheckDigitEnabled;
        private bool _isFixedNumberOfDigits;
        private bool _isZipAutoDigitsEnable;
        private string _barcodeData;
        private bool _isTextBoxInputMethodEnabled;
        /// <summary>
        /// Separator between the linear part (index 0) and the composite 2D part (index 1) of GS1
        /// Composite data, for example "0123\r\nABC".
        /// </summary>
        public const string GS1CSep = "\r\n";
        /// <summary>
        /// Separator between the four MaxiCode fields of modes 2 and 3: postcode, country code,
        /// service code and message, in that order.
        /// </summary>
        public const string MaxiSep = ",";
        private bool _isNumberingChecked;
        private bool _numberingCheckEnable;
        /// <summary>
        /// Caret position in the data text box, set by SelectionChanged. ChangeNumbering reads it
        /// and moves it.
        /// </summary>
        public int SelectedStart;

        /// <summary>
        /// Length of the text selection. A non-zero value lets the user turn numbering on, and
        /// ChangeNumbering wraps this range.
        /// </summary>
        public int SelectedLength;

        /// <summary>
        /// End index of the selection. Start 3 with length 3 gives 6.
        /// </summary>
        private int SelectedEnd => SelectedStart + SelectedLength;
        private bool _isAdd01OnHead;
        private bool _isRemoveParenthese;
        private bool _dataMatrixAddFNC1;
        private bool _isRemoveCharacter;
        private bool _isRemoveComma;
        private bool _isRemovePeriod;
        private bool _isRemoveSpace;
        private bool _isRemoveHyphen;
        private bool _isRemoveReturn;
        private bool _isRemoveCustom;
        private string _removeCustomCharacter;
        private BarcodeWidthId _barcodeWidth;
        private int _gs1Pdf417Ratio;
        private BarcodeWidthId _barcodeMaxWidth;
        private bool _equalizeBar;
        private BarcodeRatioId _barcodeRatio;

        private bool _isShowChar;
        private CodaBarStartStopCodeId _startStopCode;
        private BarcodeAlignId _barcodeAlign;
        private bool _isShowBearerBar;
        private bool _isAddMargin;

        private QRCodeEccLevelId _qrCodeEccLevel;
        private int _pdf417EccLevel;
        private MbcsPageNumberId _mbcsPageNumber;
        private BarcodeCellSizeId _cellSize;
        private int _qrCodeVersion;
        private int _qrCodeVersionMax;
        private int _qrCodeEccLevelMax;
        private int _pdf417EccLevelMax;
        private bool _isQrCodeVersionAuto;
        private bool _isQrCodeVersionChangeByDrag;
        private int _aztecCodeEccLevel;
        private int _symbolSize;
        private int _symbolSizeMin;
        private int _symbolSizeMax;

        private bool _isSymbolSizeAuto;
        private bool _isSymbolSizeChangeByDrag;
        private int _pdf417Column;
        private int _pdf417Row;
        private bool _isPdf417ColumnAuto;
        private bool _isPdf417RowAuto;
        private bool _isJoint;
        private bool _isJointAuto;
        private bool _isJointVertical;
        private int _jointCount;
        private int _jointSpace;
        private string _jointMessageID;
        private int _expandingColumnNumber;
        /// <summary>
        /// Number of numbering markers in the data, never below 1. UpdateMaxNumOfNumbering
        /// recomputes it, and it is passed on to the data validation.
        /// </summary>
        private int _maxNumOfNumbering = 1;
        private bool _isPdf417EccLevelAuto;
        private int _pdf417ColumnMax;
        private DataMatrixMacroId _dataMatrixMacroId;
        /// <summary>
        /// Starts at 99. UpdateProperties overwrites it per protocol: 16 for QR and Data Matrix, 99
        /// for PDF417, 8 for MaxiCode and 26 for Aztec.
        /// </summary>
        private int _jointCountMax = 99;

        /// <summary>
        /// Holds the action that detaches the event handlers attached in
        /// SubscribeSelectedObjectChanged. Dispose releases it.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Source of the selected objects, set by SubscribeSelectedObjectChanged.
        /// EditBarcodeProperty and UpdateProperty check it for null, but the Protocol setter and
        /// UpdateProperties dereference it directly.
        /// </summary>
        private ILbxObjectHandler _lbxObjectHandler;
        /// <summary>
        /// Set by SetUndoManager. Setters such as NumberOfDigits and IsAutoDigits call it without a
        /// null check, while ChangeNumbering and EditBarcodeProperty use the ?. operator.
        /// </summary>
        private IUndoManager _undoManager;
        /// <summary>
        /// Input pattern loaded from the object's property. When it is null or empty,
        /// ValidDataFormat returns false for any input.
        /// </summary>
        private string _regexPattern;

        /// <summary>
        /// バーコードの種類
        /// </summary>
        public LibLbx.BarcodeProtocol Protocol
        {
            get => _protocol;
            set
            {
                // Ignores a repeated value, so re-selecting the same protocol does not reset the
                // objects to their initial values.
                if (Equals(_protocol, value))
                    return;

                // Switches every selected barcode to the new protocol and resets it to its initial
                // values. The text of the first linked selected object, if there is one, is passed
                // in so that the new barcode keeps that data.
                ChangeProtocol(value, _lbxObjectHandler.SelectedObjects.FirstOrDefault(x => x.LinkState == LibLbx.LinkStatus.Linked)?.Text);
                _lbxObjectHandler.UpdateMergeObjectsData();
                // The digit list depends only on the protocol, so it is rebuilt before the reload
                // that follows.
                UpdateNumberOfDigitsList(value);
                // The reload reads the changed object back into every field. With exactly one
                // barcode selected, this already sets _protocol, so the SetProperty below may find
                // the value equal, but the reload has already raised PropertyChanged(null). With
                // several barcodes selected, the reload does nothing and only SetProperty updates
                // _protocol.
                UpdateProperties();
                ClearCustomCommand();

                // Stored last, so that all the steps above still see the old protocol in _protocol
                // where they read it.
                SetProperty(ref _protocol, value);
            }
        }

        /// <summary>
        /// バーコードモデルのcomboboxのインデクス
        /// </summary>
        public int BarcodeModelIndex
        {
            get => _barcodeModelIndex;
            set
            {
                // A negative index arrives when the combo box has no selection, for example while
                // BarcodeModels is being cleared and refilled. Such indexes are ignored.
                if (value < 0 || Equals(_barcodeModelIndex, value))
                    return;

                // Writes the new model into every selected barcode. SetBarcodeModelIndex also
                // adjusts limits such as the QR version maximum and the DataBar length.
                EditBarcodeProperty(p => SetBarcodeModelIndex(p, value));

                if (Protocol == BarcodeProtocol.MAXICODE)
                {
                    // At this point _barcodeModelIndex still holds the previous model, so both the
                    // old and the new index are passed in to decide how the MaxiCode text is
                    // reshaped.
                    UpdateMaxiCodeData(_barcodeModelIndex, value);
                }
                else if (Protocol == BarcodeProtocol.DATABAR && BarcodeEnumUtil.OnlyNumberSupportedModel(BarcodeModels[value]))
                {
                    // DataBar models that accept only digits get their data reduced to digits and
                    // cut to the model's maximum length.
                    UpdateDataBarData(BarcodeModels[value]);
                }
                else if (Protocol == BarcodeProtocol.GS1COMPOSITE && BarcodeEnumUtil.OnlyNumberSupportedModel(BarcodeModels[value]))
                {
                    // For number-only GS1 Composite models, only the linear part is reduced to
                    // digits and cut; the composite part stays as it is.
                    UpdateLinearData(BarcodeModels[value]);
                }

                // Reloads from the object, which also sets _barcodeModelIndex. SetProperty then
                // raises the change only if the reload left a different value.
                UpdateProperties();
                SetProperty(ref _barcodeModelIndex, value);
            }
        }

        /// <summary>バーコードデータのけた数</summary>
        public int NumberOfDigits
        {
            get
            {
                // IMB data holds 20 digits in addition to the selectable ZIP part, so the shown
                // count is the stored count plus 20.
                return Protocol == BarcodeProtocol.IMB ? _numberOfDigits + 20 : _numberOfDigits;
            }
            set
            {
                // Undoes the IMB display offset before comparing and storing. Choosing 31 for IMB
                // stores 11.
                value = Protocol == BarcodeProtocol.IMB ? value - 20 : value;
                if (Equals(_numberOfDigits, value))
                {
                    return;
                }
                // The object edit, the field update and the truncation of the now too long data
                // are passed to the undo manager together in one MergeRegisterUndoPointAction
                // call.
                _undoManager.MergeRegisterUndoPointAction(() =>
                {
                    EditBarcodeProperty(p => BarcodePropertyOperator.SetNumerOfDigits(p, value));
                    SetProperty(ref _numberOfDigits, value);
                    // Cuts the current data down to the new length. For example, "123456" with a
                    // new length of 4 goes through TruncateData.
                    UpdateBarcodeDigits();
                });
            }
        }

        /// <summary>ZIPエリアのバーコードのけた数</summary>
        public int NumberOfZipDigits
        {
            get
            {
                // Returns the raw count without the IMB offset: a stored 5 gives 5 here and 25
                // from NumberOfDigits.
                return _numberOfDigits;
            }
            set
            {
                if (Equals(_numberOfDigits, value))
                {
                    return;
                }
                _undoManager.MergeRegisterUndoPointAction(() =>
                {
                    EditBarcodeProperty(p => BarcodePropertyOperator.SetNumerOfDigits(p, value));
                    SetProperty(ref _numberOfDigits, value);
                    UpdateBarcodeDigits();
                    // NumberOfDigits is computed from the same field, so it is raised as well to
                    // refresh the view that shows the offset.
                    RaisePropertyChanged(nameof(NumberOfDigits));
                });
            }
        }

        /// <summary>
        /// バーコードデータの入力可能なけた数の最大値。文字列入力可能なバーコードの場合は0。
        /// 数値入力可能なバーコードはこの値を参照してバーコードデータを制限する。
        /// </summary>
        public int MaxInputNumberOfDigits
        {
            get
            {
                // For IMB, adds the 20 digits outside the ZIP part. The setter stores the given
                // value unchanged.
                return Protocol == BarcodeProtocol.IMB ? _maxInputNumberOfDigits + 20 : _maxInputNumberOfDigits;
            }
            set
            {
                if (Equals(_maxInputNumberOfDigits, value))
                    return;

                SetProperty(ref _maxInputNumberOfDigits, value);
            }
        }

        /// <summary>
        /// バーコードデータの入力可能なけた数の最小値。文字列入力可能なバーコードの場合は0。
        /// 数値入力可能なバーコードはこの値を参照してバーコードデータを制限する。
        /// </summary>
        public int MinInputNumberOfDigits
        {
            get
            {
                // Same IMB offset as for the maximum: a raw minimum of 0 is shown as 20.
                return Protocol == BarcodeProtocol.IMB ? _minInputNumberOfDigits + 20 : _minInputNumberOfDigits;
            }
            set
            {
                if (Equals(_minInputNumberOfDigits, value))
                    return;

                SetProperty(ref _minInputNumberOfDigits, value);
            }
        }

        /// <summary>オートの場合はTrue</summary>
        public bool IsAutoDigits
        {
            get => _isAutoDigits;
            set
            {
                if (Equals(_isAutoDigits, value))
                    return;
                // The object edit, the dependent enable flags and the truncation are passed to the
                // undo manager in one call.
                _undoManager.MergeRegisterUndoPointAction(() =>
                {
                    EditBarcodeProperty(p => BarcodePropertyOperator.SetAutoDigits(p, value));
                    SetProperty(ref _isAutoDigits, value);
                    // These three flags are computed from _isAutoDigits and have no setters of
                    // their own, so they are raised here by hand.
                    RaisePropertyChanged(nameof(IsInputNumberOfDigitsEnabled));
                    RaisePropertyChanged(nameof(IsZipDigitsEnable));
                    RaisePropertyChanged(nameof(IsFillZeroEnabled));
                    // With auto digits on, UpdateBarcodeDigits leaves the data alone, except for
                    // fixed-length GS1 Composite models. Turning auto off cuts the data to the
                    // stored count.
                    UpdateBarcodeDigits();
                });
            }
        }

        /// <summary>Noの左側を0で埋める場合はTrue</summary>
        public bool IsFillZero
        {
            get => _isFillZero;
            set
            {
                if (Equals(_isFillZero, value))
                    return;

                // EditBarcodeProperty registers its own undo point, so this toggle is one undo
                // step and does not touch the data text.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetFillZero(p, value));
                SetProperty(ref _isFillZero, value);
            }
        }

        /// <summary>バーコード下に文字を表示する場合はTrue</summary>
        public bool IsCheckDigit
        {
            get => _isCheckDigit;
            set
            {
                if (Equals(_isCheckDigit, value))
                    return;

                // Writes ShowCheckDigit directly on BarcodeData. For POSTNET, UpdateProperties
                // reports true on load no matter what the object holds.
                EditBarcodeProperty(p => { p.BarcodeData.ShowCheckDigit = value; });
                SetProperty(ref _isCheckDigit, value);
            }
        }

        /// <summary>Check Digitsの有効/無効</summary>
        public bool IsCheckDigitEnabled => _isCheckDigitEnabled;

        /// <summary>固定桁数時はTrue</summary>
        public bool IsFixedNumberOfDigits => _isFixedNumberOfDigits;

        /// <summary>
        /// True when the loaded barcode has a ZIP part whose digit count can be automatic. Combined
        /// with auto digits in IsZipDigitsEnable.
        /// </summary>
        public bool IsZipAutoDigitsEnable => _isZipAutoDigitsEnable;

        /// <summary>けた数を入力できる場合はTrue（オートでなく固定桁数でもない）</summary>
        public bool IsInputNumberOfDigitsEnabled => !_isAutoDigits && !_isFixedNumberOfDigits;

        /// <summary>ZIPエリアのけた数を選べる場合はTrue（ZIPのオートけた数を持つバーコードでオートでない）</summary>
        public bool IsZipDigitsEnable => _isZipAutoDigitsEnable && !_isAutoDigits;

        /// <summary>0埋めできる場合はTrue（埋める先のけた数がオートでない）</summary>
        public bool IsFillZeroEnabled => !_isAutoDigits;

        /// <summary>
        /// 改行区切りで格納されているバーコードデータ
        /// "data1\r\ndata2\r\n data3"
        /// </summary>
        public string BarcodeData
        {
            get => _barcodeData;
            set
            {
                if (Equals(_barcodeData, value))
                    return;
                // The objects receive the new text before the field changes, through ChangeData,
                // which passes preventFocusMoving as true.
                ChangeData(value);
                SetProperty(ref _barcodeData, value);
                // Recomputes the numbering checkbox from the markers in the new text. The QR
                // version and Aztec symbol size are then read back from the first selected
                // barcode, since its property may now hold different values.
                UpdateNumberingStatus();
                UpdateQrCodeVersion();
                UpdateAztecSymbolSize();
            }
        }

        /// <summary>バーコードの入力値をリストから入力するプロパティはtrue</summary>
        public bool IsTextBoxInputMethodEnabled => _isTextBoxInputMethodEnabled;

        /// <summary>
        /// 1次元バーコードのデータ
        /// </summary>
        public string LinearData
        {
            get
            {
                // Part 0 of the CRLF-separated data: "0123\r\nABC" gives "0123".
                return BarcodeDataFormatter.GetPartData(BarcodeData, GS1CSep, 0);
            }
            set
            {
                // Rebuilds the full text around the current composite part: setting "45" on
                // "0123\r\nABC" gives "45\r\nABC". The new text then passes through the
                // BarcodeData setter.
                BarcodeData = string.Join(GS1CSep, [value, CompositeData]);
            }
        }

        /// <summary>
        /// 2次元バーコードのデータ
        /// </summary>
        public string CompositeData
        {
            get
            {
                // Part 1 of the CRLF-separated data: "0123\r\nABC" gives "ABC".
                return BarcodeDataFormatter.GetPartData(BarcodeData, GS1CSep, 1);

            }
            set
            {
                // Keeps the current linear part and replaces only the 2D part, again through the
                // BarcodeData setter.
                BarcodeData = string.Join(GS1CSep, [LinearData, value]);
            }
        }
        /// <summary>
        /// maxiCodeの入力モードがモードオーバーライドのとき表示されるデータの1つ目
        /// </summary>
        public string PostCodeData
        {
            get
            {
                // Text without any comma is not treated as separated, so the postcode is empty.
                // For "123,840,001,HELLO" this returns "123".
                return BarcodeData != null && CountNumberOfCommas(BarcodeData) > 0 ? BarcodeDataFormatter.GetPartData(BarcodeData, MaxiSep, 0) : string.Empty;
            }
            set
            {
                // The write is ignored unless the model is MaxiCode mode 2 or 3, the value has no
                // comma and the object is editable. For example, setting "999" on
                // "123,840,001,HELLO" gives "999,840,001,HELLO".
                if (IsMaxiCodeSeparatedDataVisible && CountNumberOfCommas(value) == 0 && IsEnableTextBox())
                {
                    BarcodeData = string.Join(MaxiSep, [value, CountryCodeData, ServiceCodeData, MaxiCodeData]);
                }
            }
        }

        /// <summary>
        /// maxiCodeの入力モードがモードオーバーライドのとき表示されるデータの2つ目
        /// </summary>
        public string CountryCodeData
        {
            get
            {
                // Second field, so "123,840,001,HELLO" gives "840". Empty when the data has no
                // comma.
                return BarcodeData != null && CountNumberOfCommas(BarcodeData) > 0 ? BarcodeDataFormatter.GetPartData(BarcodeData, MaxiSep, 1) : string.Empty;
            }
            set
            {
                // A comma in the value would shift the later fields, which is why such values are
                // rejected.
                if (IsMaxiCodeSeparatedDataVisible && CountNumberOfCommas(value) == 0 && IsEnableTextBox())
                {
                    BarcodeData = string.Join(MaxiSep, [PostCodeData, value, ServiceCodeData, MaxiCodeData]);
                }
            }
        }

        /// <summary>
        /// maxiCodeの入力モードがモードオーバーライドのとき表示されるデータの3つ目
        /// </summary>
        public string ServiceCodeData
        {
            get
            {
                // Third field, so "123,840,001,HELLO" gives "001".
                return BarcodeData != null && CountNumberOfCommas(BarcodeData) > 0 ? BarcodeDataFormatter.GetPartData(BarcodeData, MaxiSep, 2) : string.Empty;
            }
            set
            {
                // Same guards as the other field setters. The remaining three fields are re-read
                // from the current data and joined again.
                if (IsMaxiCodeSeparatedDataVisible && CountNumberOfCommas(value) == 0 && IsEnableTextBox())
                {
                    BarcodeData = string.Join(MaxiSep, [PostCodeData, CountryCodeData, value, MaxiCodeData]);
                }
            }
        }

        /// <summary>
        /// maxiCodeの入力モードがモードオーバーライドのとき表示されるデータの4つ目
        /// </summary>
        public string MaxiCodeData
        {
            get
            {
                // With fewer than three commas the whole text counts as the message. Raw mode 4/5
                // text "HELLO" therefore gives "HELLO" here, and UpdateBarcodeDataWhenSeparated
                // can wrap it as ",,,HELLO".
                return BarcodeData == null || CountNumberOfCommas(BarcodeData) < 3
                    ? BarcodeData
                    : BarcodeDataFormatter.GetPartData(BarcodeData, MaxiSep, 3);
            }
            set
            {
                // Unlike the other three fields, the message is not checked for commas.
                if (IsMaxiCodeSeparatedDataVisible && IsEnableTextBox())
                {
                    BarcodeData = string.Join(MaxiSep, [PostCodeData, CountryCodeData, ServiceCodeData, value]);
                }
            }
        }

        private int CountNumberOfCommas(string data)
        {
            // Counts every comma in the text, so "1,2,3,X" gives 3. The getters check BarcodeData
            // for null before calling this.
            return data.Count(c => c == ',');
        }

        /// <summary>
        /// EditBarcodeProperty()による編集が可能かどうか
        /// </summary>
        public bool IsEnableTextBox()
        {
            // Only the first selected object is checked. It must be a barcode that is neither a
            // database merge nor linked, otherwise the data fields are treated as read-only.
            LibLbx.IBarcodeObj barcodeObj = _lbxObjectHandler.GetSelectedPtObjs().FirstOrDefault() as IBarcodeObj;
            return barcodeObj != null && ((IPtObj)barcodeObj).IsDbMerge == false && ((IPtObj)barcodeObj).LinkState != LinkStatus.Linked;
        }

        /// <summary>
        /// 渡されたデータがバーコードの正しい形式になっているかどうかのチェックを行う.
        /// 桁数切り捨ての結果0桁になった場合は常にtrueが返ってくる
        /// </summary>
        /// <param name="data">バーコードのデータ．改行区切りの物も受け付けます</param>
        /// <param name="checkDigits">桁数をチェックにする場合はtrue</param>
        /// <returns>正しい形式だとtrueをなっていない場合はfalse</returns>
        public bool ValidDataFormat(string data, bool checkDigits = true)
        {
            bool isValid;
            try
            {
                // Without a pattern or models nothing can be checked, so the data is reported
                // invalid rather than accepted.
                if (string.IsNullOrEmpty(_regexPattern) || BarcodeModels.Count == 0)
                {
                    isValid = false;
                }
                else if (Protocol == LibLbx.BarcodeProtocol.MAXICODE)
                {
                    // Separated MaxiCode input is recognised by a comma. Each of the four fields
                    // is then checked with its own pattern and length limit.
                    if (IsMaxiCodeSeparatedDataVisible && data.Split(",").Length > 1)
                    {
                        string[] maxicodeData = data.Split(",");
                        // Mode 3 postcodes allow 6 upper-case letters or digits, while mode 2
                        // allows 9 digits. Country and service code allow 3 digits each.
                        bool isModeThree = BarcodeModels[_barcodeModelIndex] == AllBarcodesModelId.Maxicode_Mode3;
                        const string RegexPatternMode2 = @"^[0-9]*";
                        const string RegexPatternMode3 = @"^[A-Z0-9]*";
                        var maxiCodeModeSupportedRegex = new Regex("^[0-9]*$");
                        // The message may be 126 characters when it is all digits and 83
                        // otherwise. Text with only two or three fields throws on maxicodeData[3],
                        // and the catch below turns that into false.
                        int mode3_3lengthLimit = maxiCodeModeSupportedRegex.IsMatch(maxicodeData[3]) ? 126 : 83;

                        isValid =
                            BarcodeDataFormatter.ValidDataFormat(maxicodeData[0], Protocol, isModeThree ? RegexPatternMode3 : RegexPatternMode2, isModeThree ? 6 : 9, false, AllBarcodesModelId.Unknown) &&
                            BarcodeDataFormatter.ValidDataFormat(maxicodeData[1], Protocol, RegexPatternMode2, 3, false, AllBarcodesModelId.Unknown) &&
                            BarcodeDataFormatter.ValidDataFormat(maxicodeData[2], Protocol, RegexPatternMode2, 3, false, AllBarcodesModelId.Unknown) &&
                            BarcodeDataFormatter.ValidDataFormat(maxicodeData[3], Protocol, _regexPattern, mode3_3lengthLimit, false, AllBarcodesModelId.Unknown);
                    }
                    else
                    {
                        // When the length is not checked or auto digits are on, -1 is passed in
                        // place of the digit count.
                        int length = !checkDigits || _isAutoDigits ? -1 : _numberOfDigits;
                        isValid = BarcodeDataFormatter.ValidDataFormat(data, _protocol, _regexPattern, length, _isRemoveParenthese,
                            BarcodeModels[BarcodeModelIndex], _maxNumOfNumbering, _startStopCode);
                    }
                }
                else if (Protocol == LibLbx.BarcodeProtocol.IMB)
                {
                    // IMB is checked against the ZIP count plus 20, so a count of 11 checks 31
                    // digits.
                    int length = !checkDigits || _isAutoDigits ? -1 : ImbDataNumberOfDigits;
                    isValid = BarcodeDataFormatter.ValidDataFormat(data, _protocol, _regexPattern, length, _isRemoveParenthese,
                        BarcodeModels[BarcodeModelIndex], _maxNumOfNumbering, _startStopCode);
                }
                else if (Protocol == LibLbx.BarcodeProtocol.GS1COMPOSITE)
                {
                    string[] parts = data.Split(GS1CSep, StringSplitOptions.None);
                    // More than one CRLF would mean more than two parts, which GS1 Composite data
                    // cannot hold.
                    if (parts.Length > 2)
                    {
                        isValid = false;
                    }
                    else
                    {
                        string linear1DData = parts[0];
                        string composite2dData = BarcodeDataFormatter.GetPartData(data, GS1CSep, 1);
                        // && binds before ||, so -1 is used only when checking is off or when auto
                        // is on for a model that is not fixed-length. Fixed-length models keep
                        // their length check even in auto.
                        int length = !checkDigits || _isAutoDigits && !_isFixedNumberOfDigits ? -1 : _numberOfDigits;
                        var protocol1D = BarcodeEnumUtil.Get1DBarcodeProtocol(BarcodeModels[BarcodeModelIndex]);
                        string regexPattern = BarcodePropertyOperator.GetGs1Composite1DRegexPattern(BarcodeModels[BarcodeModelIndex]);
                        // The linear part is checked as its underlying 1D symbology, with that
                        // model's own pattern and one numbering.
                        bool valid1D = BarcodeDataFormatter.ValidDataFormat(linear1DData, protocol1D, regexPattern, length, _isRemoveParenthese, BarcodeModels[BarcodeModelIndex], 1);
                        // The composite part is checked as PDF417 with the loaded pattern and no
                        // length limit. Both parts must pass.
                        bool valid2D = BarcodeDataFormatter.ValidDataFormat(composite2dData, LibLbx.BarcodeProtocol.PDF417, _regexPattern, -1, false, BarcodeModels[BarcodeModelIndex], 1);
                        isValid = valid1D && valid2D;
                    }
                }
                else
                {
                    int length = !checkDigits || _isAutoDigits ? -1 : _numberOfDigits;
                    isValid = BarcodeDataFormatter.ValidDataFormat(data, _protocol, _regexPattern, length, _isRemoveParenthese,
                        BarcodeModels[BarcodeModelIndex], _maxNumOfNumbering, _startStopCode);
                }
            }
            catch
            {
                // Any exception from splitting, indexing or the formatter counts as invalid input
                // instead of reaching the caller.
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// 渡された新旧2つのデータがバーコードの正しい形式になっていないかチェックし，新しいデータが以前のデータを削除したものかどうかのチェックを行う
        /// </summary>
        /// <param name="newData">削減された新しいバーコードのデータ</param>
        /// <param name="oldData">以前のデータ</param>
        /// <returns> 正しい形式ではなく新しいデータが以前のデータを削除したものの場合はtrue</returns>
        public bool IsEscapingFromInvalidData(string newData, string oldData)
        {
            // Only a strictly shorter new text can be a deletion. Null on either side gives false.
            if (newData == null || oldData == null || newData.Length >= oldData.Length)
                return false;

            // 文字を入力し32桁を超えた後，DELキー等で文字を削除した場合に32桁を超えた状態で編集を始めないようにする
            if (ValidDataFormat(oldData))
                return false;

#pragma warning disable S6610 // newDataはstring、ループ内で1文字ごとに比較しているため、string.Concat()やstring.CopyOf()でchar[]を生成するよりもこのままの方が良い。
            // Example: old "12345X" is invalid and new "1245X" keeps its characters in order, so
            // the result is true.
            return IsDeletedFrom(newData, oldData);
        }

        /// <summary>
        /// Greedy subsequence test that walks the old text and moves the new-text index forward on
        /// each match. Old "abcd" and new "ad" match at a and d, giving 2 == 2, so true. New "da"
        /// matches only d, giving 1 != 2, so false.
        /// </summary>
        private static bool IsDeletedFrom(string newData, string oldData)
        {
            int newIndex = 0;
            foreach (char ch in oldData)
            {
                if (newIndex < newData.Length && newData[newIndex] == ch)
                {
                    //削除された部分を飛ばす
                    newIndex++;
                }
            }

            return newIndex == newData.Length;
        }
#pragma warning restore S6610

        /// <summary>
        /// 桁数を超えている部分を自動で削除してバーコードデータを更新する
        /// </summary>
        public void UpdateBarcodeDigits()
        {
            // Data that cannot be edited, because it is merged, linked or not a barcode, is never
            // cut.
            if (IsEnableTextBox() == false) return;

            if (Protocol == LibLbx.BarcodeProtocol.IMB)
            {
                if (_isAutoDigits)
                    return;

                // IMB is cut to the ZIP count plus 20. Assigning BarcodeData writes the result to
                // the objects only when it differs.
                BarcodeData =
                    BarcodeDataFormatter.TruncateData(_barcodeData, ImbDataNumberOfDigits, _protocol, _isRemoveParenthese, _startStopCode);
                return;
            }
            if (Protocol == LibLbx.BarcodeProtocol.GS1COMPOSITE)
            {
                // Same rule as in ValidDataFormat: auto digits skip the cut unless the model has a
                // fixed length.
                if (_isAutoDigits && !_isFixedNumberOfDigits)
                {
                    return;
                }
                string[] parts = _barcodeData.Split(GS1CSep, StringSplitOptions.None);
                // Text with more than one separator is left unchanged rather than cut.
                if (parts.Length > 2)
                {
                    return;
                }
                var protocol1D = BarcodeEnumUtil.Get1DBarcodeProtocol(BarcodeModels[BarcodeModelIndex]);
                // Only the linear part is cut, as its 1D symbology. The composite part is kept by
                // the LinearData setter.
                LinearData = BarcodeDataFormatter.TruncateData(LinearData, _numberOfDigits, protocol1D, _isRemoveParenthese);
                return;
            }

            if (_isAutoDigits)
                return;

            // Every other protocol cuts the whole text to the stored digit count.
            BarcodeData =
                BarcodeDataFormatter.TruncateData(_barcodeData, _numberOfDigits, _protocol, _isRemoveParenthese, _startStopCode);
        }

        /// <summary>
        /// MaxiCodeに遷移した際にメッセージフォーマットに合わせて変更
        /// </summary>
        private void UpdateMaxiCodeData(int oldIndex, int index)
        {
            // The reshaping is part of a model change, so it runs without adding undo points of
            // its own.
            _undoManager.IgnoringRegisterUndoPointAction(() =>
            {
                AllBarcodesModelId newModel = BarcodeModels[index];
                AllBarcodesModelId oldModel = BarcodeModels[oldIndex];

                // Mode 2 postcodes hold only digits, so letters are dropped. The field setters
                // check IsMaxiCodeSeparatedDataVisible against BarcodeModelIndex, which at this
                // point still holds the previous model.
                if (newModel == AllBarcodesModelId.Maxicode_Mode2)
                    PostCodeData = BarcodeDataFormatter.RemoveAlphabet(PostCodeData);

                // Mode 3の場合には郵便番号は6文字まで
                if (newModel == AllBarcodesModelId.Maxicode_Mode3 && PostCodeData.Length > 6)
                    PostCodeData = PostCodeData.Substring(0, 6);

                // The postcode edits above are guarded inside their setters. This check guards the
                // whole-text reshaping below.
                if (!IsEnableTextBox())
                {
                    return;
                }
                // From mode 2/3 to 4/5 only the message is kept: "123,840,001,HELLO" becomes
                // "HELLO", cut to 138 characters when all digits and to 93 otherwise. From mode
                // 4/5 to 2/3, "HELLO" becomes ",,,HELLO", cut to 126 or 83 characters. Any other
                // pair assigns the text unchanged, which the setter ignores.
                BarcodeData = oldModel switch
                {
                    AllBarcodesModelId.Maxicode_Mode2 or AllBarcodesModelId.Maxicode_Mode3 => (newModel == AllBarcodesModelId.Maxicode_Mode4 || newModel == AllBarcodesModelId.Maxicode_Mode5)
                        ? MaxiCodeData.Substring(0, Math.Min(new Regex("^[0-9]*$").IsMatch(MaxiCodeData) ? 138 : 93, MaxiCodeData.Length))
                        : BarcodeData,
                    AllBarcodesModelId.Maxicode_Mode4 or AllBarcodesModelId.Maxicode_Mode5 => (newModel == AllBarcodesModelId.Maxicode_Mode2 || newModel == AllBarcodesModelId.Maxicode_Mode3)
                        ? string.Join(MaxiSep, ["", "", "", BarcodeData.Substring(0, Math.Min(new Regex("^[0-9]*$").IsMatch(BarcodeData) ? 126 : 83, BarcodeData.Length))])
                        : BarcodeData,
                    _ => BarcodeData
                };
            });
        }

        /// <summary>
        /// GS1 DataBar を使用し，必要なサイズ以外のサイズに遷移した時にデータをサイズに合わせて変更
        /// </summary>
        /// <param name="modelId"></param>
        private void UpdateDataBarData(AllBarcodesModelId modelId)
        {
            // Runs before the undo wrapper, so text that cannot be edited is left as it is.
            if (!IsEnableTextBox())
                return;

            _undoManager.IgnoringRegisterUndoPointAction(() =>
            {
                // Example: "(01)1234" keeps only its digits, "011234", which is then cut to
                // GetGS1MaxLength for the new model.
                string numbersOnlyData = BarcodeDataFormatter.KeepOnlyNumber(BarcodeData);
                int maxLine = BarcodeDataFormatter.GetGS1MaxLength(numbersOnlyData, modelId);
                BarcodeData = numbersOnlyData.Length > maxLine ? numbersOnlyData.Substring(0, maxLine) : numbersOnlyData;
            });
        }

        /// <summary>
        /// GS1 Composite の1次元部分を，必要なサイズ以外のサイズに遷移した時にデータをサイズに合わせて変更
        /// </summary>
        /// <param name="modelId"></param>
        private void UpdateLinearData(AllBarcodesModelId modelId)
        {
            // Same digit-only reduction as for DataBar, applied to the linear part alone.
            if (!IsEnableTextBox())
                return;

            _undoManager.IgnoringRegisterUndoPointAction(() =>
            {
                string numbersOnlyData = BarcodeDataFormatter.KeepOnlyNumber(LinearData);
                int maxLine = BarcodeDataFormatter.GetGS1MaxLength(numbersOnlyData, modelId);
                // Goes through the LinearData setter, so the composite part after the separator is
                // kept.
                LinearData = numbersOnlyData.Length > maxLine ? numbersOnlyData.Substring(0, maxLine) : numbersOnlyData;

            });
        }

        /// <summary>
        /// Turns the data back into its separated form. For MaxiCode mode 2/3, text without commas
        /// such as "HELLO" becomes ",,,HELLO", because the getters return empty fields and the
        /// whole text as the message. For GS1 Composite the linear and composite parts are joined
        /// again with CRLF.
        /// </summary>
        public void UpdateBarcodeDataWhenSeparated()
        {
            if (Protocol == LibLbx.BarcodeProtocol.MAXICODE)
            {
                AllBarcodesModelId model = BarcodeModels[BarcodeModelIndex];
                if (model == AllBarcodesModelId.Maxicode_Mode2 || model == AllBarcodesModelId.Maxicode_Mode3)
                {
                    BarcodeData = string.Join(MaxiSep, [PostCodeData, CountryCodeData, ServiceCodeData, MaxiCodeData]);
                }
            }
            else if (Protocol == LibLbx.BarcodeProtocol.GS1COMPOSITE)
            {
                BarcodeData = string.Join(GS1CSep, [LinearData, CompositeData]);
            }

        }

        /// <summary>
        /// Uses the current protocol. The overload below takes the protocol as an argument so the
        /// GS1 Composite branch can recurse with a 1D protocol or PDF417.
        /// </summary>
        public (string text, int offset) RemoveOverData(string text, string oldData, int offset,
            int removedLength, int addedLength)
        {
            return RemoveOverData(text, oldData, offset, removedLength, addedLength, _protocol);

        }

        /// <summary>
        /// Computes the text left after an edit of the old data: removedLength characters taken out
        /// and addedLength characters of text inserted at offset. The inserted part is kept to the
        /// remaining length and dropped when the result is invalid. Returns the resulting text and
        /// the new caret offset.
        /// </summary>
        public (string text, int offset) RemoveOverData(string text, string oldData, int offset,
            int removedLength, int addedLength, LibLbx.BarcodeProtocol protocol)
            {
                if (protocol == LibLbx.BarcodeProtocol.GS1COMPOSITE)
                {
                    string[] parts = text.Split(GS1CSep, StringSplitOptions.None);
                    if (parts.Length > 2)
                    {
                        // Input with a second separator is rejected as a whole, and the old data
                        // and caret are returned.
                        return (oldData, offset);
                    }

                    var protocol1D = BarcodeEnumUtil.Get1DBarcodeProtocol(BarcodeModels[BarcodeModelIndex]);
                    string linear1DData = parts[0];
                    string composite2dData = BarcodeDataFormatter.GetPartData(text, GS1CSep, 1);
                    // Edits whose offset lies within the current linear part, end included, belong
                    // to the 1D part. Everything after it belongs to the composite part.
                    if (offset <= LinearData.Length)
                    {
                        string old1DData = BarcodeDataFormatter.GetPartData(oldData, GS1CSep, 0);
                        (string new1DData, offset) = RemoveOverData(linear1DData, old1DData, offset, removedLength, addedLength, protocol1D);
                        // The edited linear part is joined with the stored composite part, not the
                        // one from text.
                        return (string.Join(GS1CSep, new1DData, this.CompositeData), offset);
                    }
                    else
                    {
                        string old2DData = BarcodeDataFormatter.GetPartData(oldData, GS1CSep, 1);
                        (string new2DData, offset) = RemoveOverData(composite2dData, old2DData, offset - LinearData.Length - GS1CSep.Length, removedLength, addedLength, LibLbx.BarcodeProtocol.PDF417);
                        return (string.Join(GS1CSep, this.LinearData, new2DData), offset + LinearData.Length + GS1CSep.Length);
                    }
                }
                else
                {
                    // With auto digits the limit comes from the formatter for the old data with
                    // one to three leading commas removed, which are the empty MaxiCode fields.
                    // Otherwise the stored digit count is the limit.
                    int availableLength = _isAutoDigits
                        ? BarcodeDataFormatter.GetMaxLength(Regex.Replace(oldData, "^,{1,3}", ""), protocol, BarcodeModels[BarcodeModelIndex])
                        : _numberOfDigits;
                    // IMB always uses the ZIP count plus 20, even with auto digits on.
                    if (protocol == LibLbx.BarcodeProtocol.IMB)
                    {
                        availableLength = ImbDataNumberOfDigits;
                    }

                    string newData = oldData;
                    // Applies the removal first and makes that the fallback, so a rejected
                    // insertion still keeps the deletion. Typing at the very end skips this block,
                    // because nothing there needs removing.
                    if (removedLength <= newData.Length && offset < newData.Length)
                    {
                        newData = newData.Remove(offset, removedLength);
                        oldData = newData;
                    }

                    if (newData.Length <= availableLength)
                    {
                        // Inserts only as much as still fits. Old "1234" with a limit of 5 and
                        // "567" pasted at 2 takes one character: "5" gives "12534", and the caret
                        // moves from 2 to 3 if the result is valid.
                        var partData = text.Substring(offset, Math.Min(addedLength, availableLength - newData.Length));

                        newData = newData.Insert(offset, partData);
                        if (ValidDataFormat(newData))
                        {
                            offset += partData.Length;
                        }
                        else
                        {
                            // A result that fails validation is dropped, and the text after
                            // removal is returned with the caret unchanged.
                            newData = oldData;
                        }
                    }

                    return (newData, offset);
                }
            }

        /// <summary>
        /// 番号付けを行う場合はtrue
        /// </summary>
        public bool IsNumberingChecked
        {
            get => _isNumberingChecked;
            set
            {
                if (Equals(_isNumberingChecked, value))
                    return;

                // The markers are added to or removed from the text first. Note that BarcodeData
                // writes also reset _isNumberingChecked through UpdateNumberingStatus.
                ChangeNumbering(value);
                SetProperty(ref _isNumberingChecked, value);
            }
        }

        /// <summary>
        /// 番号付けを行うことができる場合はtrue
        /// </summary>
        public bool NumberingCheckEnable
        {
            get => _numberingCheckEnable;
            set
            {
                if (Equals(_numberingCheckEnable, value))
                    return;

                // Raised only on a real change. Written by SelectionChanged and
                // UpdateNumberingStatus.
                SetProperty(ref _numberingCheckEnable, value);
            }
        }

        /// <summary>
        /// 編集モードではなくプレビューモードで表示されるバーコードデータを生成する場合に使用する
        /// </summary>
        public int MaxNumOfNumbering => _maxNumOfNumbering;

        /// <summary>
        /// バーコードデータのカーソル位置を更新
        /// </summary>
        /// <param name="selectedStart">選択範囲の開始</param>
        /// <param name="selectedLength">選択範囲の長さ</param>
        public void SelectionChanged(int selectedStart, int selectedLength)
        {
            SelectedStart = selectedStart;
            SelectedLength = selectedLength;
            // Numbering can be turned on only with a selection to wrap, but once it is on it can
            // always be turned off.
            NumberingCheckEnable = IsNumberingChecked || selectedLength != 0;
        }

        private void ChangeNumbering(bool isNumbering)
        {
            // If the formatter returns no count, the text is left unchanged.
            int? numOfNumFormat = BarcodeDataFormatter.NumberOfNumberingFormat(_barcodeData);

            if (!numOfNumFormat.HasValue)
                return;

            bool checkedState = numOfNumFormat.Value > 0;

            // Nothing to do when the text already matches the requested state, for example markers
            // present and numbering turned on.
            if (isNumbering == checkedState)
                return;

            string textBoxStr;
            if (isNumbering)
            {
                // Wraps the selection in markers: "ABC123" with start 3 and length 3 becomes
                // "ABC[>123<]", and the caret moves 2 to the right past "[>".
                textBoxStr = _barcodeData.Substring(0, SelectedStart) +
                             "[>" +
                             _barcodeData.Substring(SelectedStart, SelectedEnd - SelectedStart) +
                             "<]" +
                             _barcodeData.Substring(SelectedEnd);
                SelectedStart += 2;
            }
            else
            {
                // Selects the text that was inside the markers. For "ABC[>123<]" the end is 8, the
                // start 3 and the length 8 - 3 - 2 = 3. Removing every marker gives "ABC123", so
                // index 3 again points at "123".
                int numberingEndIndex = _barcodeData.IndexOf("<]", StringComparison.Ordinal);
                SelectedStart = _barcodeData.IndexOf("[>", StringComparison.Ordinal);
                SelectedLength = numberingEndIndex - SelectedStart - 2;
                textBoxStr = _barcodeData.Replace("[>", "")
                    .Replace("<]", "");
            }

            // The text is written through BarcodeData as one undo step. Without an undo manager,
            // no change is made.
            _undoManager?.MergeRegisterUndoPointAction(() => BarcodeData = textBoxStr);

        }

        private void UpdateNumberingStatus()
        {
            int? numOfNumFormat = BarcodeDataFormatter.NumberOfNumberingFormat(BarcodeData);
            List<LibLbx.IBarcodeObj> barcodes = ExtractPtBarcodeObject(_lbxObjectHandler.GetSelectedPtObjs());
            bool isBarcodeLinked = barcodes.Any() && barcodes[0].IsDbMerge;

            // Written to the field directly so that the IsNumberingChecked setter, and with it
            // ChangeNumbering, does not run again. Merged barcodes always show numbering as off.
            _isNumberingChecked = numOfNumFormat.HasValue && numOfNumFormat.Value > 0 && !isBarcodeLinked;
            RaisePropertyChanged(nameof(IsNumberingChecked));

            // A merged first barcode also disables the checkbox, whatever the selection.
            NumberingCheckEnable = (IsNumberingChecked || SelectedLength > 0) && !isBarcodeLinked;
        }

        /// <summary>
        /// GS1 DataBarでデータの最初に"01"を追加出来る場合はtrue
        /// </summary>
        public bool IsAdd01OnHead
        {
            get => _isAdd01OnHead;
            set
            {
                if (Equals(_isAdd01OnHead, value))
                    return;

                // Writes the flag to every selected barcode. IsAdd01OnHeadEnabled is true only for
                // GS1 DataBar models.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetAdd01OnHead(p, value));
                SetProperty(ref _isAdd01OnHead, value);
            }
        }

        /// <summary>
        /// ()を削除する場合はtrue
        /// </summary>
        public bool IsRemoveParenthese
        {
            get => _isRemoveParenthese;
            set
            {
                if (Equals(_isRemoveParenthese, value))
                    return;

                // Cutting the data depends on the parentheses flag, so the flag change and the new
                // truncation are passed to the undo manager together.
                _undoManager.MergeRegisterUndoPointAction(() =>
                {
                    EditBarcodeProperty(p => BarcodePropertyOperator.SetRemoveParenthese(p, value));
                    SetProperty(ref _isRemoveParenthese, value);
                    UpdateBarcodeDigits();
                });
            }
        }

        /// <summary>
        /// 先頭に FNC1 Character を付加する場合はtrue
        /// </summary>
        public bool DataMatrixAddFNC1
        {
            get => _dataMatrixAddFNC1;
            set
            {
                if (Equals(_dataMatrixAddFNC1, value))
                    return;

                // Data Matrix only. The flag is written to DatamatrixData of every selected
                // barcode.
                EditBarcodeProperty(p => { p.DatamatrixData.AddFnc1 = value; });
                SetProperty(ref _dataMatrixAddFNC1, value);
            }
        }

        /// <summary>
        /// 区切り文字の削除を行う場合はtrue
        /// </summary>
        public bool IsRemoveCharacter
        {
            get => _isRemoveCharacter;
            set
            {
                if (Equals(_isRemoveCharacter, value))
                    return;

                // Master switch for the separator characters below. Loaded from the Separate flag
                // of QR, Data Matrix and Aztec data.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetRemoveCharacterEnabled(p, value));
                SetProperty(ref _isRemoveCharacter, value);
            }
        }

        /// <summary>
        /// 区切り文字のカンマを削除する場合はtrue
        /// </summary>
        public bool IsRemoveComma
        {
            get => _isRemoveComma;
            set
            {
                if (Equals(_isRemoveComma, value))
                    return;

                // Each separator setter switches one character kind through SetRemoveCharacter. On
                // load, UpdateRemoveCharacters splits the stored bit mask back into these flags.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetRemoveCharacter(p, BarcodeRemoveCharacterId.Comma, value));
                SetProperty(ref _isRemoveComma, value);
            }
        }

        /// <summary>
        /// 区切り文字のピリオドを削除する場合はtrue
        /// </summary>
        public bool IsRemovePeriod
        {
            get => _isRemovePeriod;
            set
            {
                if (Equals(_isRemovePeriod, value))
                    return;

                // Period separator. On load it comes from bit 2 of the mask.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetRemoveCharacter(p, BarcodeRemoveCharacterId.Period, value));
                SetProperty(ref _isRemovePeriod, value);
            }
        }

        /// <summary>
        /// 区切り文字のスペースを削除する場合はtrue
        /// </summary>
        public bool IsRemoveSpace
        {
            get => _isRemoveSpace;
            set
            {
                if (Equals(_isRemoveSpace, value))
                    return;

                // Space separator. On load it comes from bit 4 of the mask.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetRemoveCharacter(p, BarcodeRemoveCharacterId.Space, value));
                SetProperty(ref _isRemoveSpace, value);
            }
        }

        /// <summary>
        /// 区切り文字のハイフンを削除する場合はtrue
        /// </summary>
        public bool IsRemoveHyphen
        {
            get => _isRemoveHyphen;
            set
            {
                if (Equals(_isRemoveHyphen, value))
                    return;


                // Hyphen separator. On load it comes from bit 8 of the mask.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetRemoveCharacter(p, BarcodeRemoveCharacterId.Hyphen, value));
                SetProperty(ref _isRemoveHyphen, value);
            }
        }

        /// <summary>
        /// 区切り文字の改行を削除する場合はtrue
        /// </summary>
        public bool IsRemoveReturn
        {
            get => _isRemoveReturn;
            set
            {
                if (Equals(_isRemoveReturn, value))
                    return;

                // Line break separator. On load it comes from bit 16 of the mask.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetRemoveCharacter(p, BarcodeRemoveCharacterId.Return, value));
                SetProperty(ref _isRemoveReturn, value);
            }
        }

        /// <summary>
        /// 任意の文字を区切り文字とする場合はtrue
        /// </summary>
        public bool IsRemoveCustom
        {
            get => _isRemoveCustom;
            set
            {
                if (Equals(_isRemoveCustom, value))
                    return;

                // Custom separator. On load it comes from bit 32, and the character itself is in
                // RemoveCustomCharacter.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetRemoveCharacter(p, BarcodeRemoveCharacterId.Custom, value));
                SetProperty(ref _isRemoveCustom, value);
            }
        }

        /// <summary>
        /// 任意の区切り文字
        /// </summary>
        public string RemoveCustomCharacter
        {
            get => _removeCustomCharacter;
            set
            {
                if (Equals(_removeCustomCharacter, value))
                    return;

                // Stores the custom separator text on every selected barcode.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetRemoveCustomCharacter(p, value));
                SetProperty(ref _removeCustomCharacter, value);
            }
        }

        /// <summary>
        /// 横サイズ
        /// </summary>
        public BarcodeWidthId BarcodeWidth
        {
            get => _barcodeWidth;
            set
            {
                if (Equals(_barcodeWidth, value))
                    return;

                // IsNoteVisible depends on the width, so it is raised after the width changes.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetBarcodeWidth(p, value));
                SetProperty(ref _barcodeWidth, value);
                RaisePropertyChanged(nameof(IsNoteVisible));
            }
        }

        /// <summary>
        /// PDF417のエリア比率
        /// </summary>
        public int Gs1Pdf417Ratio
        {
            get => _gs1Pdf417Ratio;
            set
            {
                if (Equals(_gs1Pdf417Ratio, value))
                    return;

                // Ratio of the PDF417 area in GS1 Composite symbols, written directly to
                // Gs1CompositeData.
                EditBarcodeProperty(p => { p.Gs1CompositeData.PDF417Ratio = value; });
                SetProperty(ref _gs1Pdf417Ratio, value);
            }
        }

        /// <summary>
        /// Largest width the width control should offer: Large for DataBar, PDF417 and GS1
        /// Composite, ExtraLarge for the other protocols. Set only in UpdateBarcodeMaxWidth.
        /// </summary>
        public BarcodeWidthId BarcodeMaxWidth
        {
            get => _barcodeMaxWidth;
            private set => SetProperty(ref _barcodeMaxWidth, value);
        }

        /// <summary>
        /// バー配置を調整する場合はtrue
        /// </summary>
        public bool EqualizeBar
        {
            get => _equalizeBar;
            set
            {
                if (Equals(_equalizeBar, value))
                    return;

                // Written to BarcodeData directly. For DataBar and GS1 Composite the width and
                // margin are loaded from their own data blocks instead.
                EditBarcodeProperty(p => p.BarcodeData.EqualizeBar = value);
                SetProperty(ref _equalizeBar, value);
            }
        }

        /// <summary>
        /// バー太さ比率
        /// </summary>
        public BarcodeRatioId BarcodeRatio
        {
            get => _barcodeRatio;
            set
            {
                if (Equals(_barcodeRatio, value))
                    return;

                EditBarcodeProperty(p =>
                {
                    // The enum used by the view is converted to the library's ratio value before
                    // being stored.
                    p.BarcodeData.Ratio = BarcodeEnumUtil.ToPtBarcodeRatio(value);
                });
                SetProperty(ref _barcodeRatio, value);
                // The ratio takes part in IsNoteVisible, so that flag is refreshed as well.
                RaisePropertyChanged(nameof(IsNoteVisible));
            }
        }

        /// <summary>
        /// 注記表示チェックボックスを有効化する場合はtrue
        /// </summary>
        public bool IsNoteVisible =>
            ((_barcodeWidth == BarcodeWidthId.Small || _barcodeWidth == BarcodeWidthId.Medium) &&
             _barcodeRatio == BarcodeRatioId.Ratio2_1 ||
             !IsAddMargin) &&
            Protocol != BarcodeProtocol.DATABAR && Protocol != BarcodeProtocol.GS1COMPOSITE;


        /// <summary>
        /// バーコードデータをバーコードの下に追記する場合はtrue
        /// </summary>
        public bool IsShowChar
        {
            get => _isShowChar;
            set
            {
                if (Equals(_isShowChar, value))
                    return;

                // On load, DataBar and GS1 Composite take this flag from their own data blocks
                // rather than from BarcodeData.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetShowChar(p, value));
                SetProperty(ref _isShowChar, value);

            }
        }

        /// <summary>
        /// CodaBarのスタートストップコード
        /// </summary>
        public CodaBarStartStopCodeId StartStopCode
        {
            get => _startStopCode;
            set
            {
                if (Equals(_startStopCode, value))
                    return;


                EditBarcodeProperty(p => p.BarcodeData.CodaBarStartStopCode = BarcodeEnumUtil.ToPtCodaBarStartStopCode(value));
                SetProperty(ref _startStopCode, value);
                // Automatic start/stop modes strip every A to D letter, in either case, from
                // editable text. "A1234b" becomes "1234". Manual mode leaves the text as it is.
                if (value != CodaBarStartStopCodeId.Manual && IsEnableTextBox())
                {
                    BarcodeData = new Regex("[A-Da-d]").Replace(_barcodeData, "");
                }
            }
        }

        /// <summary>
        /// 文字の配置
        /// </summary>
        public BarcodeAlignId BarcodeAlign
        {
            get => _barcodeAlign;
            set
            {
                if (Equals(_barcodeAlign, value))
                    return;


                // Alignment of the text under the barcode, set through
                // BarcodePropertyOperator.SetCharAlign.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetCharAlign(p, value));
                SetProperty(ref _barcodeAlign, value);
            }
        }

        /// <summary>
        /// CODE39等でバーを下についける場合はチェック
        /// </summary>
        public bool IsShowBearerBar
        {
            get => _isShowBearerBar;
            set
            {
                if (Equals(_isShowBearerBar, value))
                    return;

                // Written to BarcodeData directly.
                EditBarcodeProperty(p => p.BarcodeData.ShowBearerBar = value);
                SetProperty(ref _isShowBearerBar, value);
            }
        }

        /// <summary>
        /// 上下左右に余白を作る場合はtrue
        /// </summary>
        public bool IsAddMargin
        {
            get => _isAddMargin;
            set
            {
                if (Equals(_isAddMargin, value))
                    return;

                // The margin also affects IsNoteVisible. GS1 Composite and DataBar load it from
                // their own data blocks.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetAddMargin(p, value));
                SetProperty(ref _isAddMargin, value);
                RaisePropertyChanged(nameof(IsNoteVisible));
            }
        }

        /// <summary>
        /// 誤り訂正レベル
        /// </summary>
        public QRCodeEccLevelId QRCodeEccLevel
        {
            get => _qrCodeEccLevel;
            set
            {
                if (Equals(_qrCodeEccLevel, value))
                    return;

                // Converted to the library's ECC value. UpdateQrCodeEccMax resets it when a Micro
                // QR model cannot hold the level.
                EditBarcodeProperty(p => p.QrcodeData.EccLevel = BarcodeEnumUtil.ToPtEccLevel(value));
                SetProperty(ref _qrCodeEccLevel, value);
            }
        }


        /// <summary>
        /// 誤り訂正レベル
        /// </summary>
        public int Pdf417EccLevel
        {
            get => _pdf417EccLevel;
            set
            {
                if (Equals(_pdf417EccLevel, value))
                    return;

                // The view counts from 0 while the object stores the level plus 1, because a
                // stored 0 means automatic. Choosing 3 stores 4.
                EditBarcodeProperty(p => p.Pdf417Data.EccLevel = value + 1);
                SetProperty(ref _pdf417EccLevel, value);
            }
        }

        /// <summary>
        /// QRcodeのShift JIS以外のデータのページ番号
        /// </summary>
        public MbcsPageNumberId MbcsPageNumber
        {
            get => _mbcsPageNumber;
            set
            {
                if (Equals(_mbcsPageNumber, value))
                    return;

                // Page setting for multi-byte data, converted to the library's value.
                EditBarcodeProperty(p => p.QrcodeData.MBCS = BarcodeEnumUtil.ToPtMbcsPageNumber(value));
                SetProperty(ref _mbcsPageNumber, value);
            }
        }

        /// <summary>
        /// バーコードの各セルの大きさ
        /// </summary>
        public BarcodeCellSizeId CellSize
        {
            get => _cellSize;
            set
            {
                if (Equals(_cellSize, value))
                    return;

                // Shared by QR, Data Matrix and Aztec. Each protocol loads it from its own data
                // block.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetCellSize(p, value));
                SetProperty(ref _cellSize, value);
            }
        }

        /// <summary>
        /// QRCodeのバージョン
        /// </summary>
        public int QrCodeVersion
        {
            get => _qrCodeVersion;
            set
            {
                if (Equals(_qrCodeVersion, value))
                    return;

                // BarcodeData writes read this value back from the object, so it can change
                // without this setter running.
                EditBarcodeProperty(p => p.QrcodeData.Version = value);
                SetProperty(ref _qrCodeVersion, value);
            }
        }

        /// <summary>
        /// QRCodeのバージョンの最大値
        /// </summary>
        public int QrCodeVersionMax
        {
            get => _qrCodeVersionMax;
            // Set from the model: 14 for Model 1, 4 for Micro and 40 otherwise. Loading and model
            // changes clamp the version to it.
            private set => SetProperty(ref _qrCodeVersionMax, value);
        }

        /// <summary>
        /// QRCodeの誤り訂正レベルの最大値
        /// </summary>
        public int QrCodeEccLevelMax
        {
            get => _qrCodeEccLevelMax;
            // 2 for Micro QR, 3 for every other model. Assigned to the field directly in
            // UpdateQrCodeEccMax.
            private set => SetProperty(ref _qrCodeEccLevelMax, value);
        }

        /// <summary>
        /// PDF417の誤り訂正レベルの最大値
        /// </summary>
        public int Pdf417EccLevelMax
        {
            get => _pdf417EccLevelMax;
            // Fixed at 8 whenever a PDF417 object is loaded. Assigned to the field directly, so it
            // is raised only by PropertyChanged(null).
            private set => SetProperty(ref _pdf417EccLevelMax, value);
        }

        /// <summary>
        /// QRCodeのオートバージョンのチェックボックスがチェックされている場合はtrue
        /// </summary>
        public bool IsQrCodeVersionAuto
        {
            get => _isQrCodeVersionAuto;
            set
            {
                if (Equals(_isQrCodeVersionAuto, value))
                    return;

                EditBarcodeProperty(p => p.QrcodeData.VerAuto = value);
                SetProperty(ref _isQrCodeVersionAuto, value);
                // Switching auto on or off can change the version stored on the object, so it is
                // read back.
                UpdateQrCodeVersion();
            }
        }

        /// <summary>
        /// QRCodeのドラッグ変更のチェックボックスがチェックされている場合はtrue
        /// </summary>
        public bool IsQrCodeVersionChangeByDrag
        {
            get => _isQrCodeVersionChangeByDrag;
            set
            {
                if (Equals(_isQrCodeVersionChangeByDrag, value))
                    return;

                EditBarcodeProperty(p => p.QrcodeData.VerByMouse = value);
                // Written to QrcodeData.VerByMouse directly.
                SetProperty(ref _isQrCodeVersionChangeByDrag, value);
            }
        }

        /// <summary>
        /// Aztec codeの誤り訂正レベル
        /// </summary>
        public int AztecCodeEccLevel
        {
            get => _aztecCodeEccLevel;
            set
            {
                if (Equals(_aztecCodeEccLevel, value))
                    return;

                // Written to AzteccodeData.EccLevel without conversion.
                EditBarcodeProperty(p => p.AzteccodeData.EccLevel = value);
                SetProperty(ref _aztecCodeEccLevel, value);
            }
        }

        /// <summary>
        /// Aztec codeのセルサイズ
        /// </summary>
        public int SymbolSize
        {
            get => _symbolSize;
            set
            {
                if (Equals(_symbolSize, value))
                    return;

                // BarcodeData writes read this value back from the object, just as for the QR
                // version.
                EditBarcodeProperty(p => p.AzteccodeData.SymbolSize = value);
                SetProperty(ref _symbolSize, value);
            }
        }

        /// <summary>
        /// Aztec codeのセルサイズの最小値
        /// </summary>
        public int SymbolSizeMin
        {
            get => _symbolSizeMin;
            // Lower bound set in UpdateSymbolSizeMinMax: 4 for full range, 1 for compact and auto.
            private set => SetProperty(ref _symbolSizeMin, value);
        }

        /// <summary>
        /// Aztec codeのセルサイズの最大値
        /// </summary>
        public int SymbolSizeMax
        {
            get => _symbolSizeMax;
            // Upper bound: 32 for full range and auto, 4 for compact.
            private set => SetProperty(ref _symbolSizeMax, value);
        }

        /// <summary>
        /// Aztec codeのサイズで自動で決定する（オートサイズ）場合はtrue
        /// </summary>
        public bool IsSymbolSizeAuto
        {
            get => _isSymbolSizeAuto;
            set
            {
                if (Equals(_isSymbolSizeAuto, value))
                    return;

                // Turning auto off for an Auto model also switches the model. The reload
                // afterwards brings the model index and its limits up to date.
                ChangeAztecSymbolSizeAuto(value);
                SetProperty(ref _isSymbolSizeAuto, value);
                UpdateProperties();
            }
        }

        /// <summary>
        /// Plain auto-property without change notification. It is refreshed through the
        /// PropertyChanged(null) at the end of a load, and is false only for the Aztec Auto model.
        /// </summary>
        public bool IsSymbolSizeAutoEnabled { get; set; }

        /// <summary>
        /// Aztec codeのセルサイズ変更
        /// </summary>
        public bool IsSymbolSizeChangeByDrag
        {
            get => _isSymbolSizeChangeByDrag;
            set
            {
                if (Equals(_isSymbolSizeChangeByDrag, value))
                    return;

                // Written to AzteccodeData.SymbolSizeByMouse directly.
                EditBarcodeProperty(p => p.AzteccodeData.SymbolSizeByMouse = value);
                SetProperty(ref _isSymbolSizeChangeByDrag, value);
            }
        }

        /// <summary>
        /// PDF417のカラム数
        /// </summary>
        public int Pdf417Column
        {
            get => _pdf417Column;
            set
            {
                if (Equals(_pdf417Column, value))
                    return;

                // Written to Pdf417Data.Column directly. Pdf417ColumnMax is 4 for Micro and 30 for
                // the other models.
                EditBarcodeProperty(p => p.Pdf417Data.Column = value);
                SetProperty(ref _pdf417Column, value);
            }
        }

        /// <summary>
        /// PDF417の行数
        /// </summary>
        public int Pdf417Row
        {
            get => _pdf417Row;
            set
            {
                if (Equals(_pdf417Row, value))
                    return;

                // Written to Pdf417Data.Row directly. IsPdf417RowEnabled is false for Micro
                // PDF417.
                EditBarcodeProperty(p => p.Pdf417Data.Row = value);
                SetProperty(ref _pdf417Row, value);
            }
        }

        /// <summary>
        /// Automatic column count for PDF417, written to Pdf417Data.ColumnAuto.
        /// </summary>
        public bool IsPdf417ColumnAuto
        {
            get => _isPdf417ColumnAuto;
            set
            {
                if (Equals(_isPdf417ColumnAuto, value))
                    return;

                // Writes only the flag. The column value is loaded separately into _pdf417Column.
                EditBarcodeProperty(p => p.Pdf417Data.ColumnAuto = value);
                SetProperty(ref _isPdf417ColumnAuto, value);
            }
        }

        /// <summary>
        /// PDF417での自動での行数の決定
        /// </summary>
        public bool IsPdf417RowAuto
        {
            get => _isPdf417RowAuto;
            set
            {
                if (Equals(_isPdf417RowAuto, value))
                    return;

                // Written to Pdf417Data.RowAuto directly.
                EditBarcodeProperty(p => p.Pdf417Data.RowAuto = value);
                SetProperty(ref _isPdf417RowAuto, value);
            }
        }

        /// <summary>
        /// バーコードの分割を行う場合はtrue
        /// </summary>
        public bool IsJoint
        {
            get => _isJoint;
            set
            {
                if (Equals(_isJoint, value))
                    return;

                // SetJointEnabled picks the data block that matches the barcode's protocol. For
                // Micro and GS1 QR, model changes turn joint off.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetJointEnabled(p, value));
                SetProperty(ref _isJoint, value);
            }
        }

        /// <summary>
        /// バーコードの分割数を自動で決定する場合はtrue
        /// </summary>
        public bool IsJointAuto
        {
            get => _isJointAuto;
            set
            {
                if (Equals(_isJointAuto, value))
                    return;

                // PDF417 and MaxiCode always load this flag as false.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetJointAuto(p, value));
                SetProperty(ref _isJointAuto, value);
            }
        }

        /// <summary>
        /// バーコードの分割方向（縦/横）
        /// </summary>
        public bool IsJointVertical
        {
            get => _isJointVertical;
            set
            {
                if (Equals(_isJointVertical, value))
                    return;

                // Direction of the split, stored through SetJointVertical.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetJointVertical(p, value));
                SetProperty(ref _isJointVertical, value);
            }
        }

        /// <summary>
        /// バーコードの分割数
        /// </summary>
        public int JointCount
        {
            get => _jointCount;
            set
            {
                if (Equals(_jointCount, value))
                    return;

                // The allowed maximum is in JointCountMax and depends on the protocol.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetJointCount(p, value));
                SetProperty(ref _jointCount, value);
            }
        }

        /// <summary>
        /// Jointを有効化する場合はtrue
        /// </summary>
        public bool IsJointEnabled { get; set; }
        /// <summary>
        /// Maximum split count. UpdateProperties sets it per protocol; raised through SetProperty.
        /// </summary>
        public int JointCountMax { get => _jointCountMax; private set => SetProperty(ref _jointCountMax, value); }

        /// <summary>
        /// バーコード間の隙間の大きさ
        /// </summary>
        public int JointSpace
        {
            get => _jointSpace;
            set
            {
                if (Equals(_jointSpace, value))
                    return;
                // Gap between the split symbols, stored through SetJointSpace.
                EditBarcodeProperty(p => BarcodePropertyOperator.SetJointSpace(p, value));
                SetProperty(ref _jointSpace, value);
            }
        }

        /// <summary>
        /// AztecCodeの分割時にバーコードの識別番号を指定するため、半角英数のみに制限する。
        /// </summary>
        public string JointMessageID
        {
            get => _jointMessageID;
            set
            {
                if (Equals(_jointMessageID, value))
                    return;
                // Non-ASCII input is rejected. Raising the change makes the binding read back the
                // old value, so the text box reverts.
                if (!BarcodeDataFormatter.IsAsciiOnly(value))
                {
                    RaisePropertyChanged(nameof(JointMessageID));
                    return;
                }
                EditBarcodeProperty(p => p.AzteccodeData.MessageID = value);
                SetProperty(ref _jointMessageID, value);
            }
        }

        /// <summary>
        /// GS1 DataBarのExpandedStackedでの横に並べるデータブロック数
        /// </summary>
        public int ExpandingColumnNumber
        {
            get => _expandingColumnNumber;
            set
            {
                // Odd values are rounded up to the next even number: 3 becomes 4, while 4 stays 4.
                bool isOddNumber = value % 2 == 1;
                int newValue = isOddNumber ? value + 1 : value;
                if (Equals(_expandingColumnNumber, newValue))
                {
                    // When rounding gives the current value, the UI still shows the odd input, so
                    // the property is raised to show the even one.
                    if (isOddNumber)
                        RaisePropertyChanged(nameof(ExpandingColumnNumber));
                    return;
                }

                EditBarcodeProperty(p => BarcodePropertyOperator.SetExpandingColumnNumber(p, newValue));
                // No SetProperty here. The value is read back from the first selected barcode,
                // which takes DataBar or GS1 Composite data into account.
                UpdateExpandingColumnNumber();
            }
        }

        /// <summary>
        /// Plain auto-property loaded from the object and refreshed only by PropertyChanged(null).
        /// </summary>
        public bool IsRemoveParentheseEnabled { get; set; }

        /// <summary>
        /// Reset to false on every load and set for GS1 DataBar models in the DataBar and GS1
        /// Composite branches.
        /// </summary>
        public bool IsAdd01OnHeadEnabled { get; set; }

        /// <summary>
        /// True only for GS1 DataBar Expanded Stacked models. It is set when an object is loaded
        /// and when the model changes.
        /// </summary>
        public bool IsExpandingColumnNumberEnabled { get; set; }

        /// <summary>
        /// Standard and truncated PDF417 allow a row count; Micro PDF417 does not.
        /// </summary>
        public bool IsPdf417RowEnabled => IsStandardOrTruncatePdf417;

        /// <summary>
        /// 誤り訂正レベルを自動で決定する場合はTrue
        /// </summary>
        public bool IsPdf417EccLevelAuto
        {
            get => _isPdf417EccLevelAuto;
            set
            {
                if (Equals(_isPdf417EccLevelAuto, value))
                    return;

                EditBarcodeProperty(p =>
                {
                    // Automatic mode stores 0. Turning it off stores the kept level plus 1, so a
                    // level of 2 becomes 3.
                    p.Pdf417Data.EccLevel = value ? 0 : _pdf417EccLevel + 1;
                });

                SetProperty(ref _isPdf417EccLevelAuto, value);
            }
        }

        /// <summary>
        /// Same rule as for the rows: the ECC level can be set only for standard and truncated
        /// PDF417.
        /// </summary>
        public bool IsPdf417EccLevelEnabled => IsStandardOrTruncatePdf417;

        /// <summary>
        /// The &amp;&amp; evaluates the Pdf417Models lookup only when the protocol is PDF417.
        /// </summary>
        private bool IsStandardOrTruncatePdf417 =>
            Protocol == LibLbx.BarcodeProtocol.PDF417 &&
            !BarcodePropertyOperator.Pdf417Models[_barcodeModelIndex].Equals(AllBarcodesModelId.Pdf417_Micro);

        /// <summary>
        /// PDF417でのカラム数の最大値
        /// </summary>
        public int Pdf417ColumnMax
        {
            get => _pdf417ColumnMax;
            private set => SetProperty(ref _pdf417ColumnMax, value);
        }

        /// <summary>
        /// Macro setting of Data Matrix, converted to the library's value.
        /// </summary>
        public DataMatrixMacroId DataMatrixMacroId
        {
            get => _dataMatrixMacroId;
            set
            {
                if (Equals(_dataMatrixMacroId, value))
                    return;

                EditBarcodeProperty(p => p.DatamatrixData.Macro = BarcodeEnumUtil.ToPtMacro(value));
                SetProperty(ref _dataMatrixMacroId, value);
            }
        }

        /// <summary>
        /// maxicodeの選択中の入力モードでデータ入力状態で表示されたらTrue。
        /// 表示されたらMaxicodeData系のプロパティを編集可能にする。
        /// </summary>
        public bool IsMaxiCodeSeparatedDataVisible => Protocol == LibLbx.BarcodeProtocol.MAXICODE &&
                                                      (BarcodeModels[BarcodeModelIndex] ==
                                                           AllBarcodesModelId.Maxicode_Mode2 ||
                                                       BarcodeModels[BarcodeModelIndex] ==
                                                           AllBarcodesModelId.Maxicode_Mode3);

        /// <summary>
        /// Changes to either selection collection and the end of a resize all trigger a full
        /// reload. The matching detach is placed in _disposables so that Dispose undoes it.
        /// </summary>
        public void SubscribeSelectedObjectChanged(ILbxObjectHandler handler)
        {
            _lbxObjectHandler = handler;
            _lbxObjectHandler.SelectedObjects.CollectionChanged += SelectedObjectChangedHandler;
            _lbxObjectHandler.SelectedObjsInTable.CollectionChanged += SelectedObjectChangedHandler;
            _lbxObjectHandler.ObjectResizeStop += ObjectResizeStop;
            _disposables.Add(Disposable.Create(() =>
            {
                _lbxObjectHandler.SelectedObjects.CollectionChanged -= SelectedObjectChangedHandler;
                _lbxObjectHandler.SelectedObjsInTable.CollectionChanged -= SelectedObjectChangedHandler;
                _lbxObjectHandler.ObjectResizeStop -= ObjectResizeStop;
            }));

        }

        /// <summary>
        /// After a resize, the size-dependent values such as the QR version are reloaded as if the
        /// selection had changed. The handler does not read its arguments.
        /// </summary>
        private void ObjectResizeStop(object sender, ObjectResizeEventArgs e)
        {
            SelectedObjectChangedHandler(null, null);
        }

        public void SetUndoManager(IUndoManager undoManager)
        {
            _undoManager = undoManager;
        }

        public void Dispose()
        {
            // Detaches the three handlers. Nothing else is released here.
            _disposables.Dispose();
        }

        public void UpdateProperties()
        {
            // Zero barcodes clear the text box, and exactly one loads all values. With two or more
            // selected nothing is reloaded, so the fields keep the values of the last single load,
            // while setters still write to every selected barcode.
            List<LibLbx.IBarcodeObj> barcodes = ExtractPtBarcodeObject(_lbxObjectHandler.GetSelectedPtObjs());
            if (barcodes.Count == 0)
            {
                _barcodeData = "";
                RaisePropertyChanged(nameof(BarcodeData));
            }
            else if (barcodes.Count == 1)
            {
                UpdateProperties(barcodes[0]);
            }
        }

        public void UpdateMaxNumOfNumbering()
        {
            int? numOfNumFormat = BarcodeDataFormatter.NumberOfNumberingFormat(_barcodeData);
            // A missing count or one of 0 or 1 gives 1, and 3 markers give 3.
            int maxNumOfNumbering = !numOfNumFormat.HasValue || numOfNumFormat.Value <= 1 ? 1 : numOfNumFormat.Value;
            _maxNumOfNumbering = maxNumOfNumbering;
        }

        /// <summary>
        /// Fills every backing field from the object without using the setters, so loading writes
        /// nothing back except through UpdateBarcodeDigits and ChangeData below. The protocol and
        /// model list are set first because the model index, limits and patterns depend on them.
        /// </summary>
        private void UpdateProperties(LibLbx.IBarcodeObj barcodeObj)
        {
            LibLbx.BarcodeProperty barcodeProperty = barcodeObj.GetBarcodeProperty();

            LibLbx.BarcodeData barcodeData = barcodeProperty.BarcodeData;

            // 共通プロパティの設定
            _protocol = barcodeProperty.Protocol;
            UpdateBarcodeModels(_protocol);
            UpdateBarcodeMaxWidth(_protocol);
            _barcodeModelIndex = BarcodePropertyOperator.GetBarcodeModelIndex(barcodeProperty);
            _regexPattern = BarcodePropertyOperator.GetRegexPattern(barcodeProperty);
            _isAutoDigits = BarcodePropertyOperator.GetIsAutoDigits(barcodeProperty);
            _isFixedNumberOfDigits = BarcodePropertyOperator.GetIsFixedNumberOfDigits(barcodeProperty);
            _isZipAutoDigitsEnable = BarcodePropertyOperator.GetIsZipAutoDigitsEnable(barcodeProperty);
            _numberOfDigits = BarcodePropertyOperator.GetLength(barcodeProperty);
            _isFillZero = BarcodePropertyOperator.GetIsFillZero(barcodeProperty);
            // POSTNET always reports the check digit as shown, whatever the object holds.
            _isCheckDigit = Protocol == BarcodeProtocol.POSTNET || barcodeData.ShowCheckDigit;
            _isCheckDigitEnabled = BarcodePropertyOperator.GetEnableCheckDigit(barcodeProperty);
            IsRemoveParentheseEnabled = BarcodePropertyOperator.GetRemoveParentheseEnabled(barcodeProperty);
            _isRemoveParenthese = barcodeData.RemoveParentheses;
            // Cleared for every protocol. Only the DataBar and GS1 Composite branches can turn it
            // back on.
            IsAdd01OnHeadEnabled = false;
            _startStopCode = BarcodeEnumUtil.ToCodaBarStartStopCode(barcodeData.CodaBarStartStopCode);
            _barcodeData = barcodeProperty.Data;
            if (Protocol == LibLbx.BarcodeProtocol.GS1COMPOSITE)
            {
                var separator = PtBarcodeObjectProperty.GS1CSep;
                var specialSeparatorFromLibLbx = "␊";
                // The library's "␊" marker between the linear and composite parts becomes the CRLF
                // used by LinearData and CompositeData.
                _barcodeData = _barcodeData.Replace(specialSeparatorFromLibLbx, separator);
            }

            _isTextBoxInputMethodEnabled = BarcodeEnumUtil.IsTextBoxInputMethodEnabled(Protocol);

            // Order matters: the numbering count must be known before UpdateBarcodeDigits may cut
            // and validate the text. ChangeData then writes the possibly cut text to the objects
            // without an undo point.
            UpdateMaxNumOfNumbering();
            UpdateBarcodeDigits();
            _undoManager.IgnoringRegisterUndoPointAction(() =>
            {
                ChangeData(BarcodeData);
            });

            // Computed for an empty text, so the limit depends only on the protocol and the model.
            MaxInputNumberOfDigits = BarcodeDataFormatter.GetMaxLength("", _protocol, BarcodeModels[BarcodeModelIndex]);
            MinInputNumberOfDigits = BarcodeDataFormatter.GetMinLength(_protocol);

            // 前回のオブジェクトデータのリストが残っている可能性があるのでクリア
            UpdateControlCodeList(barcodeProperty);

            // Common values taken from BarcodeData. Several of the protocol branches below replace
            // them from their own data blocks.
            _barcodeWidth = BarcodeEnumUtil.ToWidth(barcodeData.Width);
            _equalizeBar = barcodeData.EqualizeBar;
            _barcodeRatio = BarcodeEnumUtil.ToBarcodeRatio(barcodeData.Ratio);

            _isShowChar = barcodeData.ShowChar;
            _barcodeAlign = BarcodeEnumUtil.ToBarcodeAlign(barcodeData.CharAlign);

            _isAddMargin = barcodeData.AddSpace;
            _isShowBearerBar = barcodeData.ShowBearerBar;
            // Enabled by default. Only the QR branch can disable it, for Micro and GS1 QR.
            IsJointEnabled = true;

            switch (_protocol)
            {
                // GS1 DataBar
                case LibLbx.BarcodeProtocol.DATABAR:
                    {
                        LibLbx.DatabarData databarData = barcodeProperty.DatabarData;

                        _barcodeWidth = BarcodeEnumUtil.ToWidth(databarData.Width);

                        // The DataBar data block supplies the flags that BarcodeData supplies for
                        // other protocols.
                        _isAdd01OnHead = databarData.Add01Prefix;

                        _isShowChar = databarData.ShowChar;
                        _barcodeAlign = BarcodeEnumUtil.ToBarcodeAlign(databarData.CharAlign);
                        _isAddMargin = databarData.AddSpace;
                        _expandingColumnNumber = databarData.ExpandingColumNumber;
                        // Both enable flags depend on the loaded DataBar model.
                        UpdateIsAdd01OnHeadEnabled(BarcodeModels[BarcodeModelIndex]);
                        UpdateExpandingColumnNumberEnabled(BarcodeModels[BarcodeModelIndex]);
                    }
                    break;

                // QR Code
                case LibLbx.BarcodeProtocol.QRCODE:
                    {
                        LibLbx.QrcodeData qrcodeData = barcodeProperty.QrcodeData;

                        _qrCodeEccLevel = BarcodeEnumUtil.ToEccLevel(qrcodeData.EccLevel);

                        _cellSize = BarcodeEnumUtil.ToCellSize(qrcodeData.CellSize);
                        _mbcsPageNumber = BarcodeEnumUtil.ToMbcsPageNumberId(qrcodeData.MBCS);

                        _isRemoveCharacter = qrcodeData.Separate;
                        // The separator kinds are stored as a bit mask and split into six flags.
                        UpdateRemoveCharacters((int)qrcodeData.SeparateKind);
                        _removeCustomCharacter = qrcodeData.SeparateChar;
                        UpdateQrCodeVersionMax(BarcodeModels[BarcodeModelIndex]);
                        // The field is clamped but the object is not: a stored version 10 on Micro
                        // QR is shown as 4.
                        _qrCodeVersion = Math.Min(qrcodeData.Version, QrCodeVersionMax);
                        _isQrCodeVersionAuto = qrcodeData.VerAuto;
                        _isQrCodeVersionChangeByDrag = qrcodeData.VerByMouse;
                        // May reset the ECC level through the setter when the model cannot hold
                        // it.
                        UpdateQrCodeEccMax(BarcodeModels[BarcodeModelIndex]);
                        UpdateJointEnabled(BarcodeModels[BarcodeModelIndex]);

                        // QR allows up to 16 parts.
                        JointCountMax = 16;
                        _isJoint = qrcodeData.Joint;
                        _isJointAuto = qrcodeData.JointAuto;
                        _isJointVertical = qrcodeData.JointVertical;
                        _jointCount = qrcodeData.JointCount;
                        _jointSpace = qrcodeData.JointSpace;
                    }
                    break;

                // Data Matrix
                case LibLbx.BarcodeProtocol.DATAMATRIX:
                    {
                        LibLbx.DatamatrixData datamatrixData = barcodeProperty.DatamatrixData;

                        _dataMatrixAddFNC1 = datamatrixData.AddFnc1;
                        _dataMatrixMacroId = BarcodeEnumUtil.ToMacro(datamatrixData.Macro);
                        _cellSize = BarcodeEnumUtil.ToCellSize(datamatrixData.CellSize);

                        _isRemoveCharacter = datamatrixData.Separate;
                        UpdateRemoveCharacters((int)datamatrixData.SeparateKind);
                        _removeCustomCharacter = datamatrixData.SeparateChar;

                        // Data Matrix allows up to 16 parts.
                        JointCountMax = 16;
                        _isJoint = datamatrixData.Joint;
                        _isJointAuto = datamatrixData.JointAuto;
                        _isJointVertical = datamatrixData.JointVertical;
                        _jointCount = datamatrixData.JointCount;
                        _jointSpace = datamatrixData.JointSpace;
                    }
                    break;

                // PDF417
                case LibLbx.BarcodeProtocol.PDF417:
                    {
                        LibLbx.Pdf417Data pdf417Data = barcodeProperty.Pdf417Data;

                        // Done before reading the column value so the column limit matches the
                        // loaded model.
                        UpdatePdf417ColumnMax(BarcodeModels[BarcodeModelIndex]);

                        _barcodeWidth = BarcodeEnumUtil.ToWidth((int)pdf417Data.Width);

                        _isPdf417ColumnAuto = pdf417Data.ColumnAuto;
                        _isPdf417RowAuto = pdf417Data.RowAuto;
                        _pdf417Column = pdf417Data.Column;
                        _pdf417Row = pdf417Data.Row;

                        _pdf417EccLevelMax = 8;
                        // A stored 0 means automatic and shows level 0 with auto on. A stored 5
                        // shows level 4 with auto off.
                        _pdf417EccLevel = pdf417Data.EccLevel != 0 ? pdf417Data.EccLevel - 1 : 0;
                        _isPdf417EccLevelAuto = pdf417Data.EccLevel == 0;

                        // PDF417 allows up to 99 parts and never uses an automatic split count.
                        JointCountMax = 99;
                        _isJoint = pdf417Data.Joint;
                        _isJointAuto = false;
                        _isJointVertical = pdf417Data.JointVertical;
                        _jointCount = pdf417Data.JointCount;
                        _jointSpace = pdf417Data.JointSpace;
                    }
                    break;

                // maxiCode
                case LibLbx.BarcodeProtocol.MAXICODE:
                    {
                        LibLbx.MaxicodeData maxicodeData = barcodeProperty.MaxicodeData;

                        // MaxiCode allows up to 8 parts and never uses an automatic split count.
                        JointCountMax = 8;
                        _isJoint = maxicodeData.Joint;
                        _isJointAuto = false;
                        _isJointVertical = maxicodeData.JointVertical;
                        _jointCount = maxicodeData.JointCount;
                        _jointSpace = maxicodeData.JointSpace;
                    }
                    break;

                // GS1 Composite
                case LibLbx.BarcodeProtocol.GS1COMPOSITE:
                    {
                        LibLbx.Gs1CompositeData gs1CompositeData = barcodeProperty.Gs1CompositeData;
                        UpdateIsAdd01OnHeadEnabled(BarcodeModels[BarcodeModelIndex]);
                        UpdateExpandingColumnNumberEnabled(BarcodeModels[BarcodeModelIndex]);

                        // GS1 Composite keeps its own copies of the flags that BarcodeData holds
                        // for linear barcodes, and these replace the common values read above.
                        _isRemoveParenthese = gs1CompositeData.RemoveParentheses;
                        _isAdd01OnHead = gs1CompositeData.Add01Prefix;
                        _isAddMargin = gs1CompositeData.AddSpace;
                        _isFillZero = gs1CompositeData.ZeroFill;
                        _isShowChar = gs1CompositeData.ShowChar;
                        _barcodeWidth = BarcodeEnumUtil.ToWidth(gs1CompositeData.Width);
                        _barcodeAlign = BarcodeEnumUtil.ToBarcodeAlign(gs1CompositeData.CharAlign);
                        _gs1Pdf417Ratio = gs1CompositeData.PDF417Ratio;
                        _expandingColumnNumber = gs1CompositeData.ExpandingColumNumber;
                    }
                    break;

                // AZ Code
                case LibLbx.BarcodeProtocol.AZTECCODE:
                    {
                        LibLbx.AzteccodeData azteccodeData = barcodeProperty.AzteccodeData;

                        _cellSize = BarcodeEnumUtil.ToCellSize(azteccodeData.CellSize);

                        _aztecCodeEccLevel = azteccodeData.EccLevel;

                        _isRemoveCharacter = azteccodeData.Separate;
                        UpdateRemoveCharacters((int)azteccodeData.SeparateKind);
                        _removeCustomCharacter = azteccodeData.SeparateChar;

                        // Sets the size range and the auto enable flag for the loaded Aztec model.
                        UpdateSymbolSizeMinMax(BarcodeModels[BarcodeModelIndex]);
                        UpdateSymbolSizeAutoEnabled(BarcodeModels[BarcodeModelIndex]);

                        _symbolSize = azteccodeData.SymbolSize;
                        _isSymbolSizeAuto = azteccodeData.SymbolSizeAuto;
                        _isSymbolSizeChangeByDrag = azteccodeData.SymbolSizeByMouse;

                        // Aztec allows up to 26 parts and also carries a message ID for the split.
                        JointCountMax = 26;
                        _isJoint = azteccodeData.Joint;
                        _isJointAuto = azteccodeData.JointAuto;
                        _isJointVertical = azteccodeData.JointVertical;
                        _jointCount = azteccodeData.JointCount;
                        _jointSpace = azteccodeData.JointSpace;
                        _jointMessageID = azteccodeData.MessageID;
                    }
                    break;
            }

            // Numbering depends on the text that may have just been cut. PropertyChanged(null)
            // then refreshes every binding, including the auto-properties that raise no
            // notification of their own.
            UpdateNumberingStatus();
            RaisePropertyChanged(null);
        }

        // HACK: オブジェクトを複数選択し，編集中のオブジェクトに変更があった場合"editTextCommand"は最初に選択したビューモデルを保持してしまうので
        // 編集開始した際にスクリプトを削除する
        private void ClearCustomCommand()
        {
            // Only the first selected object is checked, and only a barcode has its script
            // removed.
            LibLbx.IPtObj ptObj = _lbxObjectHandler.SelectedObjects.FirstOrDefault();
            if (ptObj is LibLbx.IBarcodeObj)
            {
                LbxViewBase.Wpf.Util.TransferScriptUtil.RemoveObjectScript(_lbxObjectHandler.Lbx, ptObj);
            }
        }

        private void UpdateNumberOfDigitsList(LibLbx.BarcodeProtocol protocol)
        {
            // POSTNET and IMB offer fixed ZIP lengths; IMB also offers 0. Every other protocol
            // gets the single entry 48.
            List<int> list = protocol switch
            {
                LibLbx.BarcodeProtocol.POSTNET => [5, 9, 11],
                LibLbx.BarcodeProtocol.IMB => [0, 5, 9, 11],
                _ => [48]
            };
            NumberOfDigitsList.ClearAndAddRange(list);
        }

        private void UpdateSymbolSizeAutoEnabled(AllBarcodesModelId BarcodesModel)
        {
            // Auto size cannot be toggled for the Auto model; every other Aztec model allows it.
            IsSymbolSizeAutoEnabled = BarcodesModel == AllBarcodesModelId.Azteccode_Auto ? false : true;
        }

        /// <summary>
        /// Read-only access to the first selected barcode's property. Nothing is written back, and
        /// without a handler or barcode the callback does not run.
        /// </summary>
        private void UpdateProperty(Action<BarcodeProperty> action)
        {
            if (_lbxObjectHandler == null)
                return;

            List<LibLbx.IBarcodeObj> barcodes = ExtractPtBarcodeObject(_lbxObjectHandler.GetSelectedPtObjs());

            if (!barcodes.Any())
                return;

            LibLbx.BarcodeProperty property = barcodes[0].GetBarcodeProperty();

            action(property);
        }

        private void UpdateQrCodeVersion()
        {
            UpdateProperty(property =>
            {
                // Reads the version the object now holds and shows it, without the setter writing
                // it back.
                _qrCodeVersion = property.QrcodeData.Version;
                RaisePropertyChanged(nameof(QrCodeVersion));
            });
        }

        private void UpdateAztecSymbolSize()
        {
            UpdateProperty(property =>
            {
                // Same read-back for the Aztec symbol size.
                _symbolSize = property.AzteccodeData.SymbolSize;
                RaisePropertyChanged(nameof(SymbolSize));
            });
        }

        private void UpdateExpandingColumnNumber()
        {
            UpdateProperty(property =>
            {
                // Only DataBar and GS1 Composite hold a column number. For other protocols the
                // field keeps its value but is still raised.
                switch (property.Protocol)
                {
                    case BarcodeProtocol.DATABAR:
                        _expandingColumnNumber = property.DatabarData.ExpandingColumNumber;
                        break;
                    case BarcodeProtocol.GS1COMPOSITE:
                        _expandingColumnNumber = property.Gs1CompositeData.ExpandingColumNumber;
                        break;
                    default:
                        break;
                }
                RaisePropertyChanged(nameof(ExpandingColumnNumber));
            });
        }

        /// <summary>
        /// Splits the separator mask: 1 comma, 2 period, 4 space, 8 hyphen, 16 line break and 32
        /// custom. A mask of 5 turns on comma and space only.
        /// </summary>
        private void UpdateRemoveCharacters(int separatorBit)
        {
            _isRemoveComma = (separatorBit & 1) == 1 ? true : false;
            _isRemovePeriod = (separatorBit & 2) == 2 ? true : false;
            _isRemoveSpace = (separatorBit & 4) == 4 ? true : false;
            _isRemoveHyphen = (separatorBit & 8) == 8 ? true : false;
            _isRemoveReturn = (separatorBit & 16) == 16 ? true : false;
            _isRemoveCustom = (separatorBit & 32) == 32 ? true : false;
        }

        private List<LibLbx.IBarcodeObj> ExtractPtBarcodeObject(IList<IPtObj> collection)
        {
            // Keeps only the barcode objects of the selection, in their original order.
            return collection.OfType<LibLbx.IBarcodeObj>().ToList();
        }

        private void SelectedObjectChangedHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateProperties();
            // The digit list is rebuilt from _protocol, which the reload has just updated when
            // exactly one barcode is selected.
            UpdateNumberOfDigitsList(_protocol);
        }

        private void UpdateBarcodeModels(LibLbx.BarcodeProtocol protocol)
        {
            // Refilling the list can make the bound combo box report -1, which the
            // BarcodeModelIndex setter ignores.
            BarcodeModels.ClearAndAddRange(BarcodePropertyOperator.GetBarcodeModels(protocol));
        }

        private void UpdateBarcodeMaxWidth(LibLbx.BarcodeProtocol protocol)
        {
            // DataBar, PDF417 and GS1 Composite stop at Large; every other protocol allows
            // ExtraLarge.
            BarcodeMaxWidth = protocol switch
            {
                BarcodeProtocol.DATABAR or BarcodeProtocol.PDF417 or BarcodeProtocol.GS1COMPOSITE => BarcodeWidthId.Large,
                _ => BarcodeWidthId.ExtraLarge
            };
        }

        private void UpdateControlCodeList(LibLbx.BarcodeProperty property)
        {
            // Cleared first so that codes of the previously loaded object do not remain.
            ControlCodes.Clear();
            ControlCodes.AddRange(BarcodePropertyOperator.GetBarcodeControlCodes(property));
        }

        private void UpdateQrCodeVersionMax(AllBarcodesModelId model)
        {
            // Model 1 stops at version 14 and Micro at 4; Model 2, GS1 and any other model at 40.
            QrCodeVersionMax = model switch
            {
                AllBarcodesModelId.QRCode_Model1 => 14,
                AllBarcodesModelId.QRCode_Model2 => 40,
                AllBarcodesModelId.QRCode_Micro => 4,
                AllBarcodesModelId.QRCode_GS1 => 40,
                _ => 40
            };
        }

        private void UpdatePdf417ColumnMax(AllBarcodesModelId model)
        {
            // Micro PDF417 has at most 4 columns; the other models have 30.
            Pdf417ColumnMax = model switch
            {
                AllBarcodesModelId.Pdf417_Standard => 30,
                AllBarcodesModelId.Pdf417_Truncate => 30,
                AllBarcodesModelId.Pdf417_Micro => 4,
                _ => 30
            };
        }

        private void UpdateSymbolSizeMinMax(AllBarcodesModelId model)
        {
            // A model not listed here leaves the previous range unchanged.
            switch (model)
            {
                case AllBarcodesModelId.Azteccode_FullRange:
                    SymbolSizeMin = 4;
                    SymbolSizeMax = 32;
                    break;
                case AllBarcodesModelId.Azteccode_Compact:
                    SymbolSizeMin = 1;
                    SymbolSizeMax = 4;
                    break;
                case AllBarcodesModelId.Azteccode_Auto:
                    SymbolSizeMin = 1;
                    SymbolSizeMax = 32;
                    break;
            }
        }

        private void UpdateQrCodeEccMax(AllBarcodesModelId model)
        {
            // Micro QR allows ECC values up to 2, other models up to 3. A level above the maximum
            // is reset to Percent25 through the setter, without an undo point, and only when an
            // undo manager exists.
            _qrCodeEccLevelMax = model == AllBarcodesModelId.QRCode_Micro ? 2 : 3;
            if ((int)_qrCodeEccLevel > _qrCodeEccLevelMax)
            {
                _undoManager?.IgnoringRegisterUndoPointAction(() => QRCodeEccLevel = QRCodeEccLevelId.Percent25);
            }
        }

        private void UpdateDatabarLength(LibLbx.DatabarData databarData)
        {
            // Clamps the object's DataBar length to the maximum of the new model, which
            // SetBarcodeModelIndex computes just before the call.
            if (databarData.Length > MaxInputNumberOfDigits)
            {
                databarData.Length = MaxInputNumberOfDigits;
                _undoManager.IgnoringRegisterUndoPointAction(() =>
                {
                    // SetProperty is given the name UpdateDatabarLength. It returns true only when
                    // the count changed, and only then is the data cut to the new count.
                    if (SetProperty(ref _numberOfDigits, MaxInputNumberOfDigits, nameof(UpdateDatabarLength)))
                    {
                        UpdateBarcodeDigits();
                    }
                });
            }

        }

        /// <summary>
        /// GS1-128のLengthはlinearで固定長のモデルしか対応していない
        /// </summary>
        /// <param name="gs1CompositeData"></param>
        private void UpdateGs1CompositeLength(LibLbx.Gs1CompositeData gs1CompositeData)
        {
            // EAN and UPC based models have a fixed linear length: 12 for EAN-13, 7 for EAN-8, 11
            // for UPC-A and 6 for UPC-E. Other models are clamped only when their length is above
            // the maximum, and -1 leaves them as they are.
            int fixedLength = gs1CompositeData.Model switch
            {
                LibLbx.Gs1CompositeModel.EAN13CCA => 12,
                LibLbx.Gs1CompositeModel.EAN13CCB => 12,
                LibLbx.Gs1CompositeModel.EAN8CCA => 7,
                LibLbx.Gs1CompositeModel.EAN8CCB => 7,
                LibLbx.Gs1CompositeModel.UPCACCA => 11,
                LibLbx.Gs1CompositeModel.UPCACCB => 11,
                LibLbx.Gs1CompositeModel.UPCECCA => 6,
                LibLbx.Gs1CompositeModel.UPCECCB => 6,
                _ => gs1CompositeData.Length > MaxInputNumberOfDigits ? MaxInputNumberOfDigits : -1
            };
            if (fixedLength != -1)
            {
                gs1CompositeData.Length = fixedLength;
            }
        }

        private void UpdateJointEnabled(AllBarcodesModelId model)
        {
            // Micro and GS1 QR cannot be split, so joint is disabled for them.
            IsJointEnabled = model switch
            {
                AllBarcodesModelId.QRCode_Micro => false,
                AllBarcodesModelId.QRCode_GS1 => false,
                _ => true,
            };
        }

        private void UpdateExpandingColumnNumberEnabled(AllBarcodesModelId model)
        {
            IsExpandingColumnNumberEnabled = BarcodeEnumUtil.IsGS1DataBarExpandedStacked(model);
        }

        private void UpdateIsAdd01OnHeadEnabled(AllBarcodesModelId model)
        {
            IsAdd01OnHeadEnabled = BarcodeEnumUtil.IsGS1DataBar(model);
        }

        /// <summary>
        /// Runs inside EditBarcodeProperty once for each selected barcode. It writes the library
        /// model for the index and also updates view-model limits, which are recomputed the same
        /// way for each barcode.
        /// </summary>
        private void SetBarcodeModelIndex(LibLbx.BarcodeProperty property, int index)
        {
            switch (property.Protocol)
            {
                case LibLbx.BarcodeProtocol.DATABAR:
                    property.DatabarData.Model = (LibLbx.DatabarModel)BarcodeEnumUtil.ToPtBarcodeModel(BarcodePropertyOperator.DataBarModels[index]);
                    UpdateExpandingColumnNumberEnabled(BarcodeModels[index]);
                    // The maximum must be set before UpdateDatabarLength, which clamps the stored
                    // length against it.
                    MaxInputNumberOfDigits = BarcodeDataFormatter.GetMaxLength("", _protocol, BarcodePropertyOperator.DataBarModels[index]);
                    UpdateDatabarLength(property.DatabarData);
                    break;

                case LibLbx.BarcodeProtocol.PDF417:
                    UpdatePdf417ColumnMax(BarcodeModels[index]);
                    property.Pdf417Data.Model = (LibLbx.Pdf417Model)BarcodeEnumUtil.ToPtBarcodeModel(BarcodePropertyOperator.Pdf417Models[index]);
                    break;

                case LibLbx.BarcodeProtocol.QRCODE:
                    UpdateQrCodeVersionMax(BarcodeModels[index]);
                    // The version is clamped before the new model is stored: going from version 20
                    // to Micro stores 4.
                    property.QrcodeData.Version = Math.Min(property.QrcodeData.Version, QrCodeVersionMax);
                    property.QrcodeData.Model = (LibLbx.QrcodeModel)BarcodeEnumUtil.ToPtBarcodeModel(BarcodePropertyOperator.QRCodeModels[index]);

                    UpdateJointEnabled(BarcodeModels[index]);
                    // A model that cannot be split turns joint off on the object as well.
                    if (!IsJointEnabled)
                    {
                        property.QrcodeData.Joint = false;
                    }
                    break;

                case LibLbx.BarcodeProtocol.DATAMATRIX:
                    property.DatamatrixData.Model = (LibLbx.DatamatrixModel)BarcodeEnumUtil.ToPtBarcodeModel(BarcodePropertyOperator.DataMatrixModels[index]);
                    break;

                case LibLbx.BarcodeProtocol.MAXICODE:
                    property.MaxicodeData.Model = (LibLbx.MaxicodeModel)BarcodeEnumUtil.ToPtBarcodeModel(BarcodePropertyOperator.MaxicodeModels[index]);
                    break;

                case LibLbx.BarcodeProtocol.GS1COMPOSITE:
                    property.Gs1CompositeData.Model = (LibLbx.Gs1CompositeModel)BarcodeEnumUtil.ToPtBarcodeModel(BarcodePropertyOperator.Gs1CompositeModels[index]);
                    UpdateExpandingColumnNumberEnabled(BarcodeModels[index]);
                    // The maximum must be known before UpdateGs1CompositeLength clamps against it.
                    MaxInputNumberOfDigits = BarcodeDataFormatter.GetMaxLength("", _protocol, BarcodePropertyOperator.Gs1CompositeModels[index]);
                    UpdateGs1CompositeLength(property.Gs1CompositeData);
                    break;

                case LibLbx.BarcodeProtocol.AZTECCODE:
                    // The size range follows the new Aztec model before that model is written.
                    UpdateSymbolSizeMinMax(BarcodeModels[index]);
                    property.AzteccodeData.Model = (LibLbx.AzteccodeModel)BarcodeEnumUtil.ToPtBarcodeModel(BarcodePropertyOperator.AzteccodeModels[index]);
                    break;
            }
        }

        private void EditBarcodeProperty(Action<LibLbx.BarcodeProperty> process, bool preventFocusMoving = false)
        {
            // Without a handler there are no objects, so the edit and its undo point are skipped.
            if (_lbxObjectHandler == null)
                return;

            // One undo point is registered before the change, even when several barcodes are
            // edited.
            _undoManager?.RegisterUndoPoint();

            // Each selected barcode's property is read, changed by the callback and stored back
            // with SetBarcodeProperty.
            ExtractPtBarcodeObject(_lbxObjectHandler.GetSelectedPtObjs()).ForEach(barcode =>
            {
                LibLbx.BarcodeProperty property = barcode.GetBarcodeProperty();
                process(property);
                barcode.SetBarcodeProperty(property);
            });

            // A selected table object is resized after the change. The document is then marked
            // modified and a redraw is requested.
            _lbxObjectHandler.SelectedTableObj?.UpdateSize();

            _lbxObjectHandler.SetModified(preventFocusMoving);
            _lbxObjectHandler.IsRerenderRequired.Value = true;
        }

        private void ChangeProtocol(LibLbx.BarcodeProtocol protocol, string propertyData = null)
        {
            EditBarcodeProperty(p =>
            {
                p.Protocol = protocol;
                // The property is reset to initial values for the new protocol before the optional
                // data is copied over.
                PtBarcodeObjectUtil.SetInitialValue(ref p);

                // あとから追加したバーコードが0桁になっていると一般的でないため、バーコードデータの値をコピーして初期値に変換する
                if (!string.IsNullOrEmpty(propertyData))
                {
                    p.Data = propertyData;
                }
            });
        }

        private void ChangeData(string data)
        {
            // Data edits pass true for preventFocusMoving to SetModified.
            EditBarcodeProperty(p => p.Data = data, true);
        }

        private void ChangeAztecSymbolSizeAuto(bool isAuto)
        {
            EditBarcodeProperty(p =>
            {
                // Turning auto size off for the Auto model picks a concrete model from the current
                // size: 6 gives FullRange and 2 gives Compact, in line with their size ranges of
                // 4–32 and 1–4.
                if (!isAuto && p.AzteccodeData.Model == LibLbx.AzteccodeModel.Auto)
                {
                    p.AzteccodeData.Model = p.AzteccodeData.SymbolSize >= 4
                        ? LibLbx.AzteccodeModel.FullRange
                        : LibLbx.AzteccodeModel.Compact;
                }
                p.AzteccodeData.SymbolSizeAuto = isAuto;
            });
        }
    }
}
