/*
 * Wraps the engine's date-time object. Setting the properties stores them under "DateTime" and
 * also writes the formatted text the engine shows, so settings and text change together. Font and
 * text settings pass through the shared PtObj members. The remaining methods format sample strings
 * from the same date and time format tables.
 */
using System;
using System.Drawing;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  internal sealed class DateTimeObj : PtObj, IDateTimeObj
  {
    internal lbxcore.IDateTimeObj datetime;

    public DateTimeObj(lbxcore.IDateTimeObj dateTimeObj)
      : base(dateTimeObj)
    {
      datetime = dateTimeObj;
    }

    /// <summary>The engine shows the date or time the properties give, in their format.</summary>
    public void SetDateTimeProperty(DateTimeProperty properties)
    {
      datetime.Set("DateTime", properties);
      // Each part is clamped first: year at least 1, month 1–12, day 1–28, hour 0–23, minute 0–59.
      // An input such as month 0 or day 31 therefore becomes 1 or 28 instead of making the
      // DateTime constructor throw. With IsCurrentDateTimeWhenPrinting set, the text shows the
      // time of this call.
      var value = properties.IsCurrentDateTimeWhenPrinting ? DateTime.Now : new DateTime(Math.Max(1, properties.Year), Math.Clamp(properties.Month, 1, 12), Math.Clamp(properties.Day, 1, 28), Math.Clamp(properties.Hour, 0, 23), Math.Clamp(properties.Minute, 0, 59), 0);
      datetime.Text = liblbx.DateTimeFormats.Format(properties.Mode == DateTimeMode.Date, properties.Format, value);
      Modified();
    }

    public DateTimeProperty GetDateTimeProperty() => datetime.Get<DateTimeProperty>("DateTime");
    public void SetTextProperty(TextProperty properties) => TextProp = properties;
    public TextProperty GetTextProperty() => TextProp;
    public FontProperty GetFontProperty() => Font;
    public void SetFontProperty(FontProperty properties) => Font = properties;
    public void SetFontSize(int point) => ChangeFont(f => f.FontSize = point);
    public void SetFontName(string name) => ChangeFont(f => f.FontName = name);
    public void SetFontColor(Color color) => ChangeFont(f => f.Color = color);
    /// <summary>
    /// Bold and Italic are read from the style name, so "Bold Italic" sets both and "Regular" sets
    /// neither.
    /// </summary>
    public void SetFontStyle(string fontStyle) => ChangeFont(f => { f.FontStyle = fontStyle; f.Bold = fontStyle.Contains("Bold"); f.Italic = fontStyle.Contains("Italic"); });
    public void SetFontStyle(bool isBold, bool isItalic) => SetFontStyle(isBold && isItalic ? "Bold Italic" : isBold ? "Bold" : isItalic ? "Italic" : "Regular");
    public void SetFontEffect(FontEffect effect) => ChangeFont(f => f.Effect = effect);

    public string GetFormatString(DateTimeMode mode, int format) => liblbx.DateTimeFormats.Format(mode == DateTimeMode.Date, format, DateTime.Now);
    public int GetFormatCount(DateTimeMode mode) => (mode == DateTimeMode.Date ? liblbx.DateTimeFormats.Date : liblbx.DateTimeFormats.Time).Length;
    /// <summary>
    /// These values are not clamped: an impossible date such as month 13 throws from the DateTime
    /// constructor.
    /// </summary>
    public string GetDateString(int format, int year, int month, int day) => liblbx.DateTimeFormats.Format(true, format, new DateTime(year, month, day));
    /// <summary>
    /// The hours and minutes are added to midnight today, so hour 25 formats as 1:00 rather than
    /// failing.
    /// </summary>
    public string GetTimeString(int format, int hour, int minute) => liblbx.DateTimeFormats.Format(false, format, DateTime.Today.AddHours(hour).AddMinutes(minute));
  }
}
