/*
 * Adds UI-side state to Frame: a selection flag, the element it is drawn into, and a category name
 * string derived from CategoryId.
 */
using LibLbx;

namespace PrinoRa.Wpf.Model.Serialize;

public partial class Frame
{
    #region プロパティ
    /// <summary>
    /// 選択状態を取得、設定します。
    /// </summary>
    public bool Selected
    {
        get;
        set
        {
            // Notifies only on a real change, so setting Selected to its current value raises
            // nothing.
            if (field != value)
            {
                field = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// オブジェクトの描画先要素を取得・設定します。
    /// </summary>
    public System.Windows.FrameworkElement? VisualTarget
    {
        get;
        set
        {
            // Notifies on every assignment, including assigning null or the same element again.
            field = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// カテゴリを指定するIDを変換して、名前を取得します。
    /// </summary>
    public string CategoryName
    {
        get
        {
            // Basic and any unlisted value, including an out-of-range number cast to
            // FrameCategoryId, fall to the discard arm and yield "Basic".
            return CategoryId switch
            {
                FrameCategoryId.Thin => "Thin",
                FrameCategoryId.Thick => "Thick",
                FrameCategoryId.Special => "Special",
                FrameCategoryId.Special2 => "Special2",
                FrameCategoryId.Special3 => "Special3",
                FrameCategoryId.Special4 => "Special4",
                FrameCategoryId.Special5 => "Special5",
                FrameCategoryId.Special6 => "Special6",
                _ => "Basic",
            };
        }
    }
    #endregion
}
