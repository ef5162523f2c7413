
/*
 * Wraps one DateTimeAdditionPeriodSource value as a localized entry with a selectable flag. Every
 * source is selectable except DatabaseField, which is selectable only when the constructor is told
 * so.
 */
namespace PrinoRa.Wpf.Model
{
    /// <summary>
    /// <see cref="DateTimeAdditionPeriodSource"/>を表します。
    /// データベースフィールドを選んだ時、選択可能か定常値を使います。
    /// </summary>
    public class DateTimeObjectInputMethodInfo : LocalizedEnum<DateTimeAdditionPeriodSource>
    {
        /// <summary>
        /// 選択可能か示す値を取得または設定します。
        /// </summary>
        public bool IsSelectable
        {
            get { return _isSelectable; }
            set { SetProperty(ref _isSelectable, value); }
        }
        bool _isSelectable;

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="source">入力方式</param>
        /// <param name="isDBSelectable"><see cref="DateTimeAdditionPeriodSource"/>がデータベースフィールドの時、選択可能にするか。</param>
        public DateTimeObjectInputMethodInfo(DateTimeAdditionPeriodSource source, bool isDBSelectable = false) : base(source)
        {
            // The flag is set to true first, so Normal stays selectable whatever isDBSelectable
            // says. For example, (Normal, false) gives true, while (DatabaseField, false) gives
            // false.
            IsSelectable = true;
            if (source == DateTimeAdditionPeriodSource.DatabaseField)
            {
                IsSelectable = isDBSelectable;
            }
        }
    }
}
