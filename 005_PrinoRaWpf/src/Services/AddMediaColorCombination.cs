/*
 * Plain data holder for one added color combination, with colors stored as strings and a display
 * name.
 */
namespace PrinoRa.Wpf.Services;

public class AddMediaColorCombination
{
	/// <summary>追加・変更する色名</summary>
	public string? NewInkColor { get; set; }
	/// <summary>追加・変更する色名(重ね塗り用)</summary>
	public string? NewMultiColor { get; set; }
	/// <summary>追加・変更する色(地色)</summary>
	public string? NewPaperColor { get; set; }
	/// <summary>表示する名称</summary>
	public string? DisplayName { get; set; }
}
