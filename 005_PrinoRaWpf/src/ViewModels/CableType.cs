namespace PrinoRa.Wpf.ViewModels;
/// <summary>
/// Label style for a cable; Other is the default, meaning none.
/// </summary>
public enum CableType
{
    /// <summary>
    /// 無し
    /// </summary>
    Other,

    /// <summary>
    /// 巻きつけタイプ(自己融着ラベルタイプ)
    /// </summary>
    SelfLaminating,

    /// <summary>
    /// 巻きつけタイプ(ケーブルラップラベルタイプ)
    /// </summary>
    CableWrap,

    /// <summary>
    /// 貼り付けタイプ(フラグラベルタイプ)
    /// </summary>
    CableFlag,

    /// <summary>
    /// 貼り付けタイプ(ダイカットフラグラベルタイプ)
    /// </summary>
    DiecutFlag,
    /// <summary>
    /// Values without comments are named by the item they label.
    /// </summary>
    HeatShrinkTube,
    Faceplate,
    PatchPanel,
    PunchDownBlock,
    BreakerBox,
    TerminalBlock,
}
