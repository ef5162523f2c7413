/*
 * Converts the app's date-time enums to the LibLbx enums and back, using three static one-to-one
 * tables for both directions. Forward conversions look the key up and fall back to a fixed
 * default. Reverse conversions scan the table's values and return the matching key, or the same
 * default when the value is absent. A member added to either enum needs a matching pair in its
 * table, or it silently converts to the default.
 */
using PrinoRa.Wpf.Utils;
using System.Collections.Generic;
using System.Linq;

namespace PrinoRa.Wpf.Model
{
    /// <summary>
    /// 日時型列挙型のユーティリティを表します。
    /// </summary>
    internal static class DateTimeTypeEnumUtil
    {
        /// <summary>
        /// Only Date and Time are mapped. Each value appears once, so the reverse lookup in
        /// ToDateTimeType finds a single key.
        /// </summary>
        static readonly Dictionary<DateTimeType, LibLbx.DateTimeMode> _dateTimeTypeDictionary =
            new Dictionary<DateTimeType, LibLbx.DateTimeMode>
            {
                [DateTimeType.Date] = LibLbx.DateTimeMode.Date,
                [DateTimeType.Time] = LibLbx.DateTimeMode.Time,
            };

        /// <summary>
        /// Six units are paired one to one; a unit not listed here converts to Day in both
        /// directions.
        /// </summary>
        static readonly Dictionary<DateTimeUnitType, LibLbx.DateTimeUnit> _dateTimeUnitTypeDictionary =
            new Dictionary<DateTimeUnitType, LibLbx.DateTimeUnit>
            {
                [DateTimeUnitType.Minute] = LibLbx.DateTimeUnit.Minute,
                [DateTimeUnitType.Hour] = LibLbx.DateTimeUnit.Hour,
                [DateTimeUnitType.Day] = LibLbx.DateTimeUnit.Day,
                [DateTimeUnitType.Week] = LibLbx.DateTimeUnit.Week,
                [DateTimeUnitType.Month] = LibLbx.DateTimeUnit.Month,
                [DateTimeUnitType.Year] = LibLbx.DateTimeUnit.Year,
            };

        /// <summary>
        /// Two sources are paired one to one; anything else converts to Normal in both directions.
        /// </summary>
        static readonly Dictionary<DateTimeAdditionPeriodSource, LibLbx.DateTimeAdditionPeriodSourceType> _dateTimeAdditionPeriodSourceTypeDictionary =
            new Dictionary<DateTimeAdditionPeriodSource, LibLbx.DateTimeAdditionPeriodSourceType>
            {
                [DateTimeAdditionPeriodSource.Normal] = LibLbx.DateTimeAdditionPeriodSourceType.Normal,
                [DateTimeAdditionPeriodSource.DatabaseField] = LibLbx.DateTimeAdditionPeriodSourceType.DatabaseField,
            };

        /// <summary>
        /// <see cref="DateTimeType"/>をpTouch Editor 6の<see cref="LibLbx.DateTimeMode"/>に変換します。
        /// </summary>
        /// <param name="type"><see cref="LibLbx.DateTimeMode"/>に変換する<see cref="DateTimeType"/></param>
        /// <returns>変換された<see cref="LibLbx.DateTimeMode"/>を返します。</returns>
        public static LibLbx.DateTimeMode ToPtDateTimeMode(this DateTimeType type)
        {
            // Date is passed to the Get helper as the fallback for a type that has no entry in the
            // table.
            return _dateTimeTypeDictionary.Get(type, LibLbx.DateTimeMode.Date);
        }

        /// <summary>
        /// <see cref="LibLbx.DateTimeMode"/>を<see cref="DateTimeType"/>に変換します。
        /// </summary>
        /// <param name="mode"><see cref="DateTimeType"/>に変換する<see cref="LibLbx.DateTimeMode"/></param>
        /// <returns>変換に成功した場合変換した<see cref="DateTimeType"/>を返し、
        /// 失敗した場合は日付モードを返します。</returns>
        public static DateTimeType ToDateTimeType(this LibLbx.DateTimeMode mode)
        {
            // ContainsValue scans all entries; checking it first keeps First below from throwing
            // InvalidOperationException on an unmapped mode, which yields Date instead.
            if (!_dateTimeTypeDictionary.ContainsValue(mode))
            {
                return DateTimeType.Date;
            }
            // This is a reverse lookup by value: for example, DateTimeMode.Time matches the pair
            // [Time] = Time and returns DateTimeType.Time.
            return _dateTimeTypeDictionary.First(x => x.Value == mode).Key;
        }

        /// <summary>
        /// <see cref="DateTimeUnitType"/>をpTouch Editor 6の<see cref="LibLbx.DateTimeUnit"/>に変換します。
        /// </summary>
        /// <param name="unit"><see cref="LibLbx.DateTimeUnit"/>に変換する<see cref="DateTimeUnitType"/>
        /// </param>
        /// <returns>変換された<see cref="LibLbx.DateTimeUnit"/>を返します。</returns>
        public static LibLbx.DateTimeUnit ToPtDateTimeUnit(this DateTimeUnitType unit)
        {
            // Day is the fallback for a unit with no entry, the same default the reverse
            // conversion uses.
            return _dateTimeUnitTypeDictionary.Get(unit, LibLbx.DateTimeUnit.Day);
        }

        /// <summary>
        /// <see cref="LibLbx.DateTimeUnit"/>を<see cref="DateTimeUnitType"/>に変換します。
        /// </summary>
        /// <param name="unit"><see cref="DateTimeUnitType"/>に変換する<see cref="LibLbx.DateTimeUnit"/></param>
        /// <returns>変換に成功した場合変換した<see cref="DateTimeUnitType"/>を返し、
        /// 失敗した場合は日単位を返します。</returns>
        public static DateTimeUnitType ToDateTimeUnitType(this LibLbx.DateTimeUnit unit)
        {
            // This guards First below, so an unmapped LibLbx unit returns Day rather than
            // throwing.
            if (!_dateTimeUnitTypeDictionary.ContainsValue(unit))
            {
                return DateTimeUnitType.Day;
            }
            // For example, LibLbx.DateTimeUnit.Week is found in the [Week] pair and returns
            // DateTimeUnitType.Week.
            return _dateTimeUnitTypeDictionary.First(x => x.Value == unit).Key;
        }

        /// <summary>
        /// <see cref="DateTimeAdditionPeriodSource"/>をpTouch Editor 6の
        /// <see cref="LibLbx.DateTimeAdditionPeriodSourceType"/>に変換します。
        /// </summary>
        /// <param name="type">変換する<see cref="DateTimeAdditionPeriodSource"/></param>
        /// <returns>変換された<see cref="LibLbx.DateTimeAdditionPeriodSourceType"/>を返します。</returns>
        public static LibLbx.DateTimeAdditionPeriodSourceType ToPtDateTimeAdditionPeriodSource(this DateTimeAdditionPeriodSource type)
        {
            // Normal is the fallback, the same value the reverse conversion returns on a miss.
            return _dateTimeAdditionPeriodSourceTypeDictionary.Get(type, LibLbx.DateTimeAdditionPeriodSourceType.Normal);
        }

        /// <summary>
        /// <see cref="LibLbx.DateTimeAdditionPeriodSourceType"/>を<see cref="DateTimeAdditionPeriodSource"/>に変換します。
        /// </summary>
        /// <param name="mode">変換する<see cref="LibLbx.DateTimeAdditionPeriodSourceType"/></param>
        /// <returns>変換に成功した場合変換した<see cref="DateTimeAdditionPeriodSource"/>を返し、
        /// 失敗した場合は定常値を返します。</returns>
        public static DateTimeAdditionPeriodSource ToDateTimeAdditionPeriodSourceType(this LibLbx.DateTimeAdditionPeriodSourceType mode)
        {
            // This is the same guard as in the other reverse conversions; without it, First would
            // throw for an unmapped source type.
            if (!_dateTimeAdditionPeriodSourceTypeDictionary.ContainsValue(mode))
            {
                return DateTimeAdditionPeriodSource.Normal;
            }
            return _dateTimeAdditionPeriodSourceTypeDictionary.First(x => x.Value == mode).Key;

        }
    }
}
