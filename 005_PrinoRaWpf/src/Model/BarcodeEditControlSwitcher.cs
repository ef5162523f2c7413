/*
 * Decides which barcode-editing controls a view shows for the chosen BarcodeProtocol. It exposes
 * one boolean reactive flag per control, plus three group flags. Assigning TargetProtocol runs
 * ChangeProtocol, which asks ControlsFor for the permitted set and writes every flag as membership
 * in that set. After that, the protocol change itself is notified. The constructor builds each
 * group flag from a merge of its source flags, recomputed as an OR whenever any source changes.
 * Dispose tears down those group subscriptions, which are the only entries in the shared
 * disposable collection.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;

using LibLbx;

using Prism.Mvvm;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.Model;

/// <summary>
/// Holds no barcode data, only visibility state. A view binds to the flags and sets TargetProtocol;
/// it must call Dispose to release the group subscriptions.
/// </summary>
public class BarcodeEditControlSwitcher : BindableBase, IDisposable
{
  /// <summary>
  /// Backing field for TargetProtocol. It holds the enum default until the first assignment, and
  /// the flags are not derived from that default, so they all start false.
  /// </summary>
  private BarcodeProtocol _targetProtocol;

  /// <summary>
  /// Group flags, read-only to callers and driven entirely by their source flags. For example,
  /// IsNumberOfDigitsVisible follows the text, select, zero-fill and check-digit flags.
  /// </summary>
  public ReadOnlyReactiveProperty<bool> IsNumberOfDigitsVisible { get; }
  public ReadOnlyReactiveProperty<bool> IsDataOptionsVisible { get; }
  public ReadOnlyReactiveProperty<bool> IsAppearanceSettingVisible { get; }


  /// <summary>
  /// Setting this is the only path shown that recomputes the per-control flags.
  /// </summary>
  public BarcodeProtocol TargetProtocol
  {
    get => this._targetProtocol;
    set
    {
      // Runs before SetProperty, so every flag is already updated when PropertyChanged for
      // TargetProtocol fires. Handlers of that event therefore see visibility that matches the new
      // protocol. It also runs when the same protocol is assigned again, which simply rewrites the
      // same values.
      ChangeProtocol(value);
      // Raises PropertyChanged only when the value actually differs, as BindableBase.SetProperty
      // compares before storing.
      SetProperty(ref _targetProtocol, value);
    }
  }

  /// <summary>
  /// Per-control flags, all false until a protocol is assigned. They are public and writable. Any
  /// write to a source of a group flag, from ChangeProtocol or elsewhere, makes that group
  /// recompute.
  /// </summary>
  public ReactiveProperty<bool> IsKindVisible { get; } = new();
  public ReactiveProperty<bool> IsNumberOfDigitsTextVisible { get; } = new();
  public ReactiveProperty<bool> IsNumberOfDigitsSelectVisible { get; } = new();
  public ReactiveProperty<bool> IsNumberOfDigitsAutoVisible { get; } = new();
  public ReactiveProperty<bool> IsZeroFillVisible { get; } = new();
  public ReactiveProperty<bool> IsCheckDigitVisible { get; } = new();
  public ReactiveProperty<bool> IsGS1CompositeDataVisible { get; } = new();
  public ReactiveProperty<bool> IsControlCodeVisible { get; } = new();
  public ReactiveProperty<bool> IsStartStopCodeVisible { get; } = new();
  public ReactiveProperty<bool> IsRemoveParentheseVisible { get; } = new ();
  public ReactiveProperty<bool> IsAdd01OnHeadVisible { get; } = new ();
  public ReactiveProperty<bool> IsSpecificIndustrialVisible { get; } = new ();
  public ReactiveProperty<bool> IsRemoveCharacterVisible { get; } = new ();
  public ReactiveProperty<bool> IsQrCodeEccLevelVisible { get; } = new();
  public ReactiveProperty<bool> IsPdf417EccLevelVisible { get; } = new();
  public ReactiveProperty<bool> IsPdf417EccLevelAutoVisible { get; } = new();
  public ReactiveProperty<bool> IsAztecCodeEccLevelVisible { get; } = new();
  public ReactiveProperty<bool> IsWidthVisible { get; } = new();
  public ReactiveProperty<bool> IsRatioVisible { get; } = new();
  public ReactiveProperty<bool> IsGS1PDF417RatioVisible { get; } = new();
  public ReactiveProperty<bool> IsEqualizeBarLengthVisible { get; } = new();
  public ReactiveProperty<bool> IsNumberOfHorizontalSymbolsVisible { get; } = new ();
  public ReactiveProperty<bool> IsColsAndRowsVisible { get; } = new ();
  public ReactiveProperty<bool> IsCellSizeVisible { get; } = new();
  public ReactiveProperty<bool> IsMbcsPageNumberVisible { get; } = new();
  public ReactiveProperty<bool> IsQrCodeVersionVisible { get; } = new();
  public ReactiveProperty<bool> IsSymbolSizeVisible { get; } = new();
  public ReactiveProperty<bool> IsConnectionVisible { get; } = new();
  public ReactiveProperty<bool> IsConnectionAutoVisible { get; } = new();
  public ReactiveProperty<bool> IsConnectionMessageVisible { get; } = new ();
  public ReactiveProperty<bool> IsShowCharactersVisible { get; } = new();
  public ReactiveProperty<bool> IsShowCharactersAlignmentVisible { get; } = new();
  public ReactiveProperty<bool> IsAddBearerBarsVisible { get; } = new();
  public ReactiveProperty<bool> IsAddMarginsVisible { get; } = new();
  public ReactiveProperty<bool> IsMacroVisible { get; } = new();

  /// <summary>
  /// Wires the three group flags. This works even though _disposables is declared below, because
  /// field initializers run before the constructor body regardless of their position in the file.
  /// </summary>
  public BarcodeEditControlSwitcher()
  {
    // The merged value x is ignored. Each emission re-reads all five current values, so the result
    // is always the OR of the latest states, not just the one that changed. For example, if
    // StartStopCode goes false while RemoveCharacter is true, the group stays true.
    IsDataOptionsVisible = Observable.Merge(IsStartStopCodeVisible, IsRemoveParentheseVisible, IsAdd01OnHeadVisible, IsSpecificIndustrialVisible, IsRemoveCharacterVisible)
      .Select(x => IsStartStopCodeVisible.Value || IsRemoveParentheseVisible.Value || IsAdd01OnHeadVisible.Value || IsSpecificIndustrialVisible.Value || IsRemoveCharacterVisible.Value)
      .ToReadOnlyReactiveProperty()
      .AddTo(_disposables);

    // Appearance group: true when any of the four appearance controls is permitted. For instance,
    // IMB permits only AddMargins from this list, and that alone makes the group visible.
    IsAppearanceSettingVisible = Observable.Merge(IsShowCharactersVisible, IsShowCharactersAlignmentVisible, IsAddBearerBarsVisible, IsAddMarginsVisible)
      .Select(x => IsShowCharactersVisible.Value || IsShowCharactersAlignmentVisible.Value || IsAddBearerBarsVisible.Value || IsAddMarginsVisible.Value)
      .ToReadOnlyReactiveProperty()
      .AddTo(_disposables);

    // NumberOfDigitsAuto is not a source here. A protocol permitting only the auto option would
    // leave this group hidden. Every shown case that adds Auto also adds Text or Select, so the
    // group is still shown for those.
    IsNumberOfDigitsVisible = Observable.Merge(IsNumberOfDigitsTextVisible, IsNumberOfDigitsSelectVisible, IsZeroFillVisible, IsCheckDigitVisible)
      .Select(x => IsNumberOfDigitsTextVisible.Value || IsNumberOfDigitsSelectVisible.Value || IsZeroFillVisible.Value || IsCheckDigitVisible.Value)
      .ToReadOnlyReactiveProperty()
      .AddTo(_disposables);
  }

  /// <summary>
  /// Collects only the three group subscriptions. The per-control ReactiveProperty instances are
  /// not added to it.
  /// </summary>
  private readonly CompositeDisposable _disposables = [];
  /// <summary>
  /// After this call the group flags stop following their sources.
  /// </summary>
  public void Dispose()
  {
    _disposables.Dispose();
  }

  /// <summary>
  /// One member per editable control. ControlsFor builds sets of these, and ChangeProtocol maps
  /// each member to the matching Is…Visible property.
  /// </summary>
  private enum BarcodeEditControls
  {
    Kind,
    NumberOfDigitsText,
    NumberOfDigitsSelect,
    NumberOfDigitsAuto,
    ZeroFill,
    CheckDigit,
    GS1CompositeData,
    MaxiCodeData,
    ControlCode,
    StartStopCode,
    RemoveParenthese,
    Add01OnHead,
    SpecificIndustrial,
    RemoveCharacter,
    QrCodeEccLevel,
    Pdf417EccLevel,
    Pdf417EccLevelAuto,
    AztecCodeEccLevel,
    Width,
    Ratio,
    GS1PDF417Ratio,
    EqualizeBarLength,
    NumberOfHorizontalSymbols,
    ColsAndRows,
    CellSize,
    MbcsPageNumber,
    QrCodeVersion,
    SymbolSize,
    Connection,
    ConnectionAuto,
    ConnectionMessage,
    ShowCharacters,
    ShowCharactersAlignment,
    AddBearerBars,
    AddMargins,
    Macro,
  }

  /// <summary>
  /// Rewrites all per-control flags from one freshly built set. A control missing from the set is
  /// set false, so nothing permitted by a previous protocol stays visible.
  /// </summary>
  private void ChangeProtocol(BarcodeProtocol protocol)
  {
    // Built once per call, so the assignments that follow all test the same set.
    var controls = ControlsFor(protocol);
    // Each assignment is a separate change. A group flag may therefore pass through an
    // intermediate value during this sequence. Switching from CODABAR to EAN128 clears
    // StartStopCode first, so IsDataOptionsVisible briefly becomes false. It becomes true again
    // when RemoveParenthese is set a few lines later.
    IsKindVisible.Value = controls.Contains(BarcodeEditControls.Kind);
    IsNumberOfDigitsTextVisible.Value = controls.Contains(BarcodeEditControls.NumberOfDigitsText);
    IsNumberOfDigitsSelectVisible.Value = controls.Contains(BarcodeEditControls.NumberOfDigitsSelect);
    IsNumberOfDigitsAutoVisible.Value = controls.Contains(BarcodeEditControls.NumberOfDigitsAuto);
    IsZeroFillVisible.Value = controls.Contains(BarcodeEditControls.ZeroFill);
    IsCheckDigitVisible.Value = controls.Contains(BarcodeEditControls.CheckDigit);
    IsGS1CompositeDataVisible.Value = controls.Contains(BarcodeEditControls.GS1CompositeData);
    IsControlCodeVisible.Value = controls.Contains(BarcodeEditControls.ControlCode);
    IsStartStopCodeVisible.Value = controls.Contains(BarcodeEditControls.StartStopCode);
    IsRemoveParentheseVisible.Value = controls.Contains(BarcodeEditControls.RemoveParenthese);
    IsAdd01OnHeadVisible.Value = controls.Contains(BarcodeEditControls.Add01OnHead);
    IsSpecificIndustrialVisible.Value = controls.Contains(BarcodeEditControls.SpecificIndustrial);
    IsRemoveCharacterVisible.Value = controls.Contains(BarcodeEditControls.RemoveCharacter);
    IsQrCodeEccLevelVisible.Value = controls.Contains(BarcodeEditControls.QrCodeEccLevel);
    IsPdf417EccLevelVisible.Value = controls.Contains(BarcodeEditControls.Pdf417EccLevel);
    IsPdf417EccLevelAutoVisible.Value = controls.Contains(BarcodeEditControls.Pdf417EccLevelAuto);
    IsAztecCodeEccLevelVisible.Value = controls.Contains(BarcodeEditControls.AztecCodeEccLevel);
    IsWidthVisible.Value = controls.Contains(BarcodeEditControls.Width);
    IsRatioVisible.Value = controls.Contains(BarcodeEditControls.Ratio);
    IsGS1PDF417RatioVisible.Value = controls.Contains(BarcodeEditControls.GS1PDF417Ratio);
    IsEqualizeBarLengthVisible.Value = controls.Contains(BarcodeEditControls.EqualizeBarLength);
    IsNumberOfHorizontalSymbolsVisible.Value = controls.Contains(BarcodeEditControls.NumberOfHorizontalSymbols);
    IsColsAndRowsVisible.Value = controls.Contains(BarcodeEditControls.ColsAndRows);
    IsCellSizeVisible.Value = controls.Contains(BarcodeEditControls.CellSize);
    IsMbcsPageNumberVisible.Value = controls.Contains(BarcodeEditControls.MbcsPageNumber);
    IsQrCodeVersionVisible.Value = controls.Contains(BarcodeEditControls.QrCodeVersion);
    IsSymbolSizeVisible.Value = controls.Contains(BarcodeEditControls.SymbolSize);
    IsConnectionVisible.Value = controls.Contains(BarcodeEditControls.Connection);
    IsConnectionAutoVisible.Value = controls.Contains(BarcodeEditControls.ConnectionAuto);
    IsConnectionMessageVisible.Value = controls.Contains(BarcodeEditControls.ConnectionMessage);
    IsShowCharactersVisible.Value = controls.Contains(BarcodeEditControls.ShowCharacters);
    IsShowCharactersAlignmentVisible.Value = controls.Contains(BarcodeEditControls.ShowCharactersAlignment);
    IsAddBearerBarsVisible.Value = controls.Contains(BarcodeEditControls.AddBearerBars);
    IsAddMarginsVisible.Value = controls.Contains(BarcodeEditControls.AddMargins);
    IsMacroVisible.Value = controls.Contains(BarcodeEditControls.Macro);
  }

  /// <summary>
  /// Returns a new set listing the controls permitted for the protocol. Each case only adds
  /// members, and duplicates would be ignored by the HashSet. The order of the Add calls has no
  /// effect on the result.
  /// </summary>
  private HashSet<BarcodeEditControls> ControlsFor(BarcodeProtocol protocol)
  {
    // Starts empty, so any protocol without a case yields no visible controls.
    var permitControls = new HashSet<BarcodeEditControls>();
    switch (protocol)
    {
      // Linear code with digit count, zero fill, check digit, width and ratio. CODE39 reaches the
      // digit and appearance groups but not data options.
      case BarcodeProtocol.CODE39:
        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsAuto);
        permitControls.Add(BarcodeEditControls.ZeroFill);
        permitControls.Add(BarcodeEditControls.CheckDigit);

        permitControls.Add(BarcodeEditControls.Width);
        permitControls.Add(BarcodeEditControls.Ratio);

        permitControls.Add(BarcodeEditControls.ShowCharacters);
        permitControls.Add(BarcodeEditControls.ShowCharactersAlignment);
        permitControls.Add(BarcodeEditControls.AddMargins);
        break;
      // Same as CODE39 except ControlCode replaces Ratio.
      case BarcodeProtocol.CODE128:
        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsAuto);
        permitControls.Add(BarcodeEditControls.ZeroFill);
        permitControls.Add(BarcodeEditControls.CheckDigit);

        permitControls.Add(BarcodeEditControls.ControlCode);
        permitControls.Add(BarcodeEditControls.Width);

        permitControls.Add(BarcodeEditControls.ShowCharacters);
        permitControls.Add(BarcodeEditControls.ShowCharactersAlignment);
        permitControls.Add(BarcodeEditControls.AddMargins);
        break;
      // Adds RemoveParenthese to the CODE128 set. That is the only data option here, so
      // IsDataOptionsVisible becomes true for EAN128.
      case BarcodeProtocol.EAN128:
        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsAuto);
        permitControls.Add(BarcodeEditControls.ZeroFill);
        permitControls.Add(BarcodeEditControls.CheckDigit);

        permitControls.Add(BarcodeEditControls.ControlCode);
        permitControls.Add(BarcodeEditControls.RemoveParenthese);

        permitControls.Add(BarcodeEditControls.Width);

        permitControls.Add(BarcodeEditControls.ShowCharacters);
        permitControls.Add(BarcodeEditControls.ShowCharactersAlignment);
        permitControls.Add(BarcodeEditControls.AddMargins);
        break;
      // Like CODE39, with AddBearerBars as well. Ratio and AddBearerBars are added after the
      // appearance controls; their order makes no difference.
      case BarcodeProtocol.ITF25:
        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsAuto);
        permitControls.Add(BarcodeEditControls.ZeroFill);
        permitControls.Add(BarcodeEditControls.CheckDigit);

        permitControls.Add(BarcodeEditControls.Width);

        permitControls.Add(BarcodeEditControls.ShowCharacters);
        permitControls.Add(BarcodeEditControls.ShowCharactersAlignment);
        permitControls.Add(BarcodeEditControls.AddMargins);
        permitControls.Add(BarcodeEditControls.Ratio);
        permitControls.Add(BarcodeEditControls.AddBearerBars);
        break;
      // Adds StartStopCode, which makes the data-options group visible. Ratio is also permitted.
      case BarcodeProtocol.CODABAR:
        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsAuto);
        permitControls.Add(BarcodeEditControls.ZeroFill);
        permitControls.Add(BarcodeEditControls.CheckDigit);

        permitControls.Add(BarcodeEditControls.Width);

        permitControls.Add(BarcodeEditControls.ShowCharacters);
        permitControls.Add(BarcodeEditControls.ShowCharactersAlignment);
        permitControls.Add(BarcodeEditControls.AddMargins);
        permitControls.Add(BarcodeEditControls.StartStopCode);
        permitControls.Add(BarcodeEditControls.Ratio);
        break;
      // No NumberOfDigitsAuto and no ShowCharactersAlignment. The digit group is still shown
      // through the text field, and the appearance group through ShowCharacters and AddMargins.
      case BarcodeProtocol.EAN8:
      case BarcodeProtocol.EAN13:
        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        permitControls.Add(BarcodeEditControls.ZeroFill);
        permitControls.Add(BarcodeEditControls.CheckDigit);

        permitControls.Add(BarcodeEditControls.Width);

        permitControls.Add(BarcodeEditControls.EqualizeBarLength);

        permitControls.Add(BarcodeEditControls.ShowCharacters);
        permitControls.Add(BarcodeEditControls.AddMargins);
        break;
      // UPC-A, UPC-E and the ISBN add-on codes get the same set as EAN.
      case BarcodeProtocol.UPCA:
      case BarcodeProtocol.UPCE:
      case BarcodeProtocol.ISBN2:
      case BarcodeProtocol.ISBN5:
        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        permitControls.Add(BarcodeEditControls.ZeroFill);
        permitControls.Add(BarcodeEditControls.CheckDigit);

        permitControls.Add(BarcodeEditControls.Width);

        permitControls.Add(BarcodeEditControls.EqualizeBarLength);

        permitControls.Add(BarcodeEditControls.ShowCharacters);
        permitControls.Add(BarcodeEditControls.AddMargins);
        break;
      // IMB chooses its digit count from a selection rather than a text field, and it has no
      // Width or ShowCharacters controls.
      case BarcodeProtocol.IMB:
        // Selection instead of text for the digit count. IsNumberOfDigitsVisible still becomes
        // true, because NumberOfDigitsSelect is one of its sources.
        permitControls.Add(BarcodeEditControls.NumberOfDigitsSelect);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsAuto);
        permitControls.Add(BarcodeEditControls.ZeroFill);
        permitControls.Add(BarcodeEditControls.CheckDigit);

        // The only appearance control for IMB. IsAppearanceSettingVisible is true and
        // IsDataOptionsVisible is false.
        permitControls.Add(BarcodeEditControls.AddMargins);
        break;
      // Linear code with Kind and Add01OnHead. Add01OnHead makes the data-options group visible,
      // and NumberOfHorizontalSymbols is permitted here and for GS1COMPOSITE.
      case BarcodeProtocol.DATABAR:
        permitControls.Add(BarcodeEditControls.Kind);

        permitControls.Add(BarcodeEditControls.ControlCode);

        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsAuto);
        permitControls.Add(BarcodeEditControls.Add01OnHead);

        permitControls.Add(BarcodeEditControls.Width);
        permitControls.Add(BarcodeEditControls.NumberOfHorizontalSymbols);

        permitControls.Add(BarcodeEditControls.ShowCharacters);
        permitControls.Add(BarcodeEditControls.ShowCharactersAlignment);
        permitControls.Add(BarcodeEditControls.AddMargins);
        break;
      // All three digit-count controls and nothing else. The digit group is visible, while the
      // data-options and appearance groups are hidden.
      case BarcodeProtocol.POSTNET:
        permitControls.Add(BarcodeEditControls.NumberOfDigitsAuto);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsSelect);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        break;
      // None of the controls added here feed any group flag, so all three groups are hidden for
      // PDF417. Pdf417EccLevel, ColsAndRows and Connection show individually.
      case BarcodeProtocol.PDF417:
        permitControls.Add(BarcodeEditControls.Width);

        permitControls.Add(BarcodeEditControls.Kind);
        permitControls.Add(BarcodeEditControls.ControlCode);

        permitControls.Add(BarcodeEditControls.Pdf417EccLevel);
        permitControls.Add(BarcodeEditControls.Pdf417EccLevelAuto);
        permitControls.Add(BarcodeEditControls.ColsAndRows);

        permitControls.Add(BarcodeEditControls.Connection);
        break;
      // RemoveCharacter makes the data-options group visible. QrCodeEccLevel, MbcsPageNumber and
      // QrCodeVersion are specific to this case. Connection and ConnectionAuto are both permitted.
      case BarcodeProtocol.QRCODE:
        permitControls.Add(BarcodeEditControls.Kind);
        permitControls.Add(BarcodeEditControls.ControlCode);
        permitControls.Add(BarcodeEditControls.RemoveCharacter);

        permitControls.Add(BarcodeEditControls.QrCodeEccLevel);
        permitControls.Add(BarcodeEditControls.MbcsPageNumber);
        permitControls.Add(BarcodeEditControls.CellSize);

        permitControls.Add(BarcodeEditControls.QrCodeVersion);


        permitControls.Add(BarcodeEditControls.Connection);
        permitControls.Add(BarcodeEditControls.ConnectionAuto);
        break;
      // RemoveCharacter and SpecificIndustrial are both data options, so IsDataOptionsVisible is
      // true. Macro is added only in this case.
      case BarcodeProtocol.DATAMATRIX:
        permitControls.Add(BarcodeEditControls.Kind);
        permitControls.Add(BarcodeEditControls.ControlCode);
        permitControls.Add(BarcodeEditControls.RemoveCharacter);

        permitControls.Add(BarcodeEditControls.SpecificIndustrial);
        permitControls.Add(BarcodeEditControls.CellSize);

        permitControls.Add(BarcodeEditControls.Connection);
        permitControls.Add(BarcodeEditControls.ConnectionAuto);

        permitControls.Add(BarcodeEditControls.Macro);
        break;
      // Permits Kind, ControlCode, Connection and MaxiCodeData. The digit, data-options and
      // appearance groups get no sources and stay hidden.
      case BarcodeProtocol.MAXICODE:
        permitControls.Add(BarcodeEditControls.Kind);
        permitControls.Add(BarcodeEditControls.MaxiCodeData);
        permitControls.Add(BarcodeEditControls.ControlCode);

        permitControls.Add(BarcodeEditControls.Connection);
        break;
      // The customer barcode permits only CheckDigit. That is still enough to make the digit
      // group visible.
      case BarcodeProtocol.NEWPOST:
        // CheckDigit is a source of IsNumberOfDigitsVisible, so this single entry turns that group
        // on. The other two groups stay off.
        permitControls.Add(BarcodeEditControls.CheckDigit);
        break;
      // The widest linear set: composite data, RemoveParenthese and Add01OnHead, GS1PDF417Ratio,
      // and horizontal symbol count. CheckDigit is not added, so the digit group is shown through
      // the text field.
      case BarcodeProtocol.GS1COMPOSITE:
        permitControls.Add(BarcodeEditControls.Kind);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsText);
        permitControls.Add(BarcodeEditControls.NumberOfDigitsAuto);
        permitControls.Add(BarcodeEditControls.ZeroFill);

        permitControls.Add(BarcodeEditControls.GS1CompositeData);

        permitControls.Add(BarcodeEditControls.ControlCode);
        permitControls.Add(BarcodeEditControls.RemoveParenthese);

        permitControls.Add(BarcodeEditControls.Add01OnHead);

        permitControls.Add(BarcodeEditControls.Width);
        permitControls.Add(BarcodeEditControls.GS1PDF417Ratio);
        permitControls.Add(BarcodeEditControls.NumberOfHorizontalSymbols);

        permitControls.Add(BarcodeEditControls.ShowCharacters);
        permitControls.Add(BarcodeEditControls.ShowCharactersAlignment);
        permitControls.Add(BarcodeEditControls.AddMargins);
        break;
      // The only case that adds SymbolSize and ConnectionMessage. RemoveCharacter makes the
      // data-options group visible, and AztecCodeEccLevel sets the error-correction level.
      case BarcodeProtocol.AZTECCODE:
        permitControls.Add(BarcodeEditControls.Kind);
        permitControls.Add(BarcodeEditControls.ControlCode);
        permitControls.Add(BarcodeEditControls.RemoveCharacter);

        permitControls.Add(BarcodeEditControls.AztecCodeEccLevel);
        permitControls.Add(BarcodeEditControls.CellSize);
        permitControls.Add(BarcodeEditControls.SymbolSize);

        permitControls.Add(BarcodeEditControls.Connection);
        permitControls.Add(BarcodeEditControls.ConnectionAuto);
        permitControls.Add(BarcodeEditControls.ConnectionMessage);
        break;
      // Unlisted protocols fall through with an empty set. ChangeProtocol then sets every flag
      // false, and all three groups turn false.
      default:
        break;
    }

    // The caller only tests membership, so returning the mutable set exposes no shared state.
    return permitControls;
  }
}
