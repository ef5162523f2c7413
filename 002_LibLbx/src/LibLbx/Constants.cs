/*
 * Declares the library's constant sets as plain enums, each numbered from zero in declaration
 * order except where TextHitPosition sets a value explicitly.
 */
namespace LibLbx
{
    public enum TextHAlign
    {
        Left,
        Center,
        Right,
        Justify,
        Equal
    }

    public enum TextHitPosition
    {
        OutSide,
        /// <summary>
        /// The explicit 9 leaves 1 through 8 unnamed, so Inside, Select and LineTop follow as 10,
        /// 11 and 12 while OutSide stays 0.
        /// </summary>
        Rubber = 9,
        Inside,
        Select,
        LineTop
    }

    public enum TextInLineAlign
    {
        BaseLine,
        Top,
        Center,
        Bottom
    }

    public enum TextInitOption
    {
        None,
        Normal,
        DragAndDrop,
        NewLayout,
        TextWidth
    }

    public enum TextVAlign
    {
        Top,
        Center,
        Bottom
    }

    public enum UomType
    {
        Dia,
        LEN,
        CAT5_6,
        CAT6e,
        COAX,
        AWG
    }

    public enum UpdateCellMode
    {
        Normal,
        MoveOnly,
        Html
    }
}
