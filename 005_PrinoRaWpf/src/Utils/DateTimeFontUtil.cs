/*
 * Tells whether a date or time format yields multi-byte characters by formatting a fixed sample
 * value and checking the result with FontUtil.
 */
using LibLbx;
using LbxViewBase.Wpf.Util;

namespace PrinoRa.Wpf.Utils;

public static class DateTimeFontUtil
{
    private static readonly DateTime SampleDate = new(2024, 1, 1);

    public static bool FormatContainsMultiByteCode(IDateTimeObj? dateTimeObj, DateTimeMode mode, int formatId)
    {
        if (dateTimeObj == null) { return false; }
        // The sample has zero hour and minute, so time formats are rendered for midnight; a null
        // object gives false.
        var s = mode == DateTimeMode.Date
            ? dateTimeObj.GetDateString(formatId, SampleDate.Year, SampleDate.Month, SampleDate.Day)
            : dateTimeObj.GetTimeString(formatId, SampleDate.Hour, SampleDate.Minute);
        return FontUtil.ContainsMultiByteCode(s);
    }

    public static bool CurrentFormatContainsMultiByteCode(IDateTimeObj? dateTimeObj)
    {
        if (dateTimeObj == null) { return false; }
        var prop = dateTimeObj.GetDateTimeProperty();
        return FormatContainsMultiByteCode(dateTimeObj, prop.Mode, prop.Format);
    }
}
