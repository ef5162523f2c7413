/*
 * View preferences; Unit selects millimetre or inch measurement.
 */
namespace LbxViewBase.Wpf.Interface;

public enum LbxViewUnit
{
    Mm,
    Inch
}

public interface ILbxViewPreferences
{
    public LbxViewUnit Unit { get; }
}
