using System.Collections.Generic;
using System;
using System.Drawing;
using System.Linq;

namespace LibLbx
{
    /******** TextObj **********/
    internal class TextObj : PtObj, ITextObj
    {
        internal lbxcore.ITextObj text;

        public TextObj(lbxcore.ITextObj textObj)
            : base(textObj)
        {
            text = textObj;
        }

        public override string Text
        {
            get => text.Text;
            set
            {
                text.Text = (value ?? "").Replace("\r\n", "\r");
                text.Caret = text.SelStart = text.SelEnd = text.Text.Length;
                FitText();
            }
        }

        public string SelectedText
        {
            get
            {
                int s = Math.Clamp(Math.Min(text.SelStart, text.SelEnd), 0, text.Text.Length);
                return text.Text.Substring(s, Math.Clamp(Math.Max(text.SelStart, text.SelEnd), 0, text.Text.Length) - s);
            }
        }

        public int SelectionStart
        {
            get => text.SelStart;
            set => text.SelStart = Math.Clamp(value, 0, text.Text.Length);
        }

        public int SelectionEnd
        {
            get => text.SelEnd;
            set => text.Caret = text.SelEnd = Math.Clamp(value, 0, text.Text.Length);
        }

        public bool IsVertical
        {
            get => TextProp.IsVertical;
            set { ChangeText(t => t.IsVertical = value); ResizeBlock(true, true, HandleNumber.Nowhere); }
        }

        public bool IsAutoLen => TextProp.Control == TextControl.AutoLen;
        public bool IsEditing
        {
            get => text.Editing;
            set => text.Editing = value;
        }
        /// <summary>A text placed at a free position stays unsettled until the editor settles it.</summary>
        public bool IsUnsettled
        {
            get => text.Unsettled;
            set => text.Unsettled = value;
        }
        public bool CanNumbering => SelectedText.Length > 0 && SelectedText.All(char.IsAsciiDigit);
        /// <summary>Setting true numbers the selected text, keeping its width; false takes numbering off the object.</summary>
        public bool IsNumberingWithinSelection
        {
            get => text.Props.TryGetValue("Numbering", out var n) && SelectedText.Contains(n.Trim('"'));
            set
            {
                if (value) { text.Set("Numbering", SelectedText); text.Set("NumberingWidth", SelectedText.Length); }
                else { text.Props.Remove("Numbering"); text.Props.Remove("NumberingWidth"); }
            }
        }
        public KumiPossibility CanKumimoji => text.Props.ContainsKey("Kumimoji") ? KumiPossibility.Set : SelectedText.Length >= 2 && SelectedText.Length <= 5 ? KumiPossibility.CanKumi : KumiPossibility.Unset;

        public string EditOnPrintFormat
        {
            get => text.Props.TryGetValue("EditOnPrintFormat", out var f) ? f : "";
            set => text.Props["EditOnPrintFormat"] = value ?? "";
        }

        public int EditOnPrintOrder
        {
            get => text.Props.TryGetValue("EditOnPrintOrder", out var o) ? int.Parse(o) : 0;
            set => text.Props["EditOnPrintOrder"] = value.ToString();
        }

        /// <summary>The text's body is no handle (0), so a press there sets the caret or starts editing.</summary>
        public override int HitTest(Point point, IPtCanvas canvas, Size handleSize)
        {
            int hit = base.HitTest(point, canvas, handleSize);
            if (hit != (int)HandleNumber.Center) return hit;
            var body = Position;
            body.Inflate(-handleSize.Width / 2, -handleSize.Height / 2);
            return body.Contains(point) ? 0 : hit;
        }

        public FontProperty GetFontProperty() => Font;
        public FontProperty GetFontStatus(int position) => Font;
        public TextProperty GetTextProperty() => TextProp;

        public void SetTextProperty(TextProperty properties)
        {
            TextProp = properties;
            FitText();
        }

        /// <summary>
        /// Makes the font at the caret the one GetFontProperty reports; the object keeps one font
        /// for all its text, so it already is.
        /// </summary>
        public void SetCurrentFont()
        {
            SetCurrentFont(true);
        }

        public void SetCurrentFont(bool isAll)
        {
        }

        public void SetFontName(string name) { ChangeFont(f => f.FontName = name); FitText(); }
        public void SetFontSize(int point) { ChangeFont(f => f.FontSize = point); FitText(); }
        public void SetFontColor(Color color) { ChangeFont(f => f.Color = color); text.BrushColor = color.ToArgb(); }
        public void SetFontStyle(string fontStyle) => ChangeFont(f => { f.FontStyle = fontStyle; f.Bold = fontStyle.Contains("Bold"); f.Italic = fontStyle.Contains("Italic"); });
        public void SetFontStyle(bool isBold, bool isItalic) => SetFontStyle(isBold && isItalic ? "Bold Italic" : isBold ? "Bold" : isItalic ? "Italic" : "Regular");
        public void SetFontEffect(FontEffect effect) => ChangeFont(f => f.Effect = effect);
        public void SetTextControl(TextControl control) { ChangeText(t => t.Control = control); FitText(); }
        public void SetTextHAlign(TextHAlign hAlign) => ChangeText(t => t.HAlign = hAlign);
        public void SetTextVAlign(TextVAlign vAlign) => ChangeText(t => t.VAlign = vAlign);
        public void SetTextCharSpace(int charSpace) => ChangeText(t => t.CharSpaceInt = charSpace);
        public void SetTextLineSpace(int lineSpace) => ChangeText(t => t.LineSpaceInt = lineSpace);
        public void SetTextUnderLine(int style) => ChangeFont(f => f.Underline = style);
        public void SetTextStrikeout(int style) => ChangeFont(f => f.Strikeout = style);
        public void SetInitOption(TextInitOption option) => text.Props["InitOption"] = ((int)option).ToString();
        public void SetResizebyInput(bool isResize) => text.Props["ResizeByInput"] = isResize.ToString();

        /// <summary>Combines the selected characters, or takes the combining off where it is set.</summary>
        public bool SetKumimoji(IPtCanvas canvas)
        {
            if (CanKumimoji == KumiPossibility.Unset) return false;
            if (!text.Props.Remove("Kumimoji")) text.Props["Kumimoji"] = SelectedText;
            Modified();
            return true;
        }

        public int GetCaretPos() => text.Caret;

        /// <summary>The character position nearest the point, from the line and the character width.</summary>
        public int GetCaretPos(IPtCanvas canvas, Point point)
        {
            var lines = text.Text.Split('\r');
            var (along, across) = Flow;
            var start = At(0, 0);
            int x = point.X - start.X, y = point.Y - start.Y, charWidth = Math.Max(1, CharWidth);
            int line = Math.Clamp((x * across.X + y * across.Y) / Math.Max(1, LineHeight), 0, lines.Length - 1);
            int column = Math.Clamp((x * along.X + y * along.Y + charWidth / 2) / charWidth, 0, lines[line].Length);
            return lines.Take(line).Sum(l => l.Length + 1) + column;
        }

        public void SetCaretPos(IPtCanvas canvas, int position)
        {
            text.Caret = text.SelStart = text.SelEnd = Math.Clamp(position, 0, text.Text.Length);
        }

        public void MoveCaret(IPtCanvas canvas, InputKey key, bool shift, bool ctrl)
        {
            int lineStart = text.Text.LastIndexOf('\r', Math.Max(0, text.Caret - 1)) + 1;
            if (text.Caret == 0) lineStart = 0;
            int lineEnd = text.Text.IndexOf('\r', text.Caret) is int e && e >= 0 ? e : text.Text.Length;
            int column = text.Caret - lineStart;
            // An arrow key steps along the text's own direction: a character along a line, a line across.
            var (along, across) = Flow;
            var arrow = key switch { InputKey.Left => new Point(-1, 0), InputKey.Right => new Point(1, 0), InputKey.Up => new Point(0, -1), InputKey.Down => new Point(0, 1), _ => Point.Empty };
            int step = arrow.X * along.X + arrow.Y * along.Y, lineStep = arrow.X * across.X + arrow.Y * across.Y;
            int caret = key switch
            {
                InputKey.Home => ctrl ? 0 : lineStart,
                InputKey.End => ctrl ? text.Text.Length : lineEnd,
                _ when lineStep < 0 => lineStart == 0 ? text.Caret : Math.Min(text.Text.LastIndexOf('\r', Math.Max(0, lineStart - 2)) + 1 + column, lineStart - 1),
                _ when lineStep > 0 => lineEnd == text.Text.Length ? text.Caret : Math.Min(lineEnd + 1 + column, text.Text.IndexOf('\r', lineEnd + 1) is int n && n >= 0 ? n : text.Text.Length),
                _ => text.Caret + step,
            };
            text.Caret = text.SelEnd = Math.Clamp(caret, 0, text.Text.Length);
            if (!shift) text.SelStart = text.Caret;
        }

        public void ShowCaret(IPtCanvas canvas)
        {
            var lines = text.Text.Substring(0, Math.Clamp(text.Caret, 0, text.Text.Length)).Split('\r');
            int along = lines[^1].Length * CharWidth, across = (lines.Length - 1) * LineHeight;
            text.Editing = true;
            PtCanvas.Native(canvas).Caret = Rectangle.Union(new Rectangle(At(along, across), Size.Empty), new Rectangle(At(along + 10, across + LineHeight), Size.Empty));
        }

        public void AddText(string input)
        {
            text.Insert((input ?? "").Replace("\r\n", "\r"));
            FitText();
        }

        public bool DeleteText(int count)
        {
            return DeleteText(count, false);
        }

        /// <summary>With isCheck it only answers whether there is a selection or a character to delete.</summary>
        public bool DeleteText(int count, bool isCheck)
        {
            if (isCheck) return SelectedText.Length > 0 || Math.Clamp(text.Caret + count, 0, text.Text.Length) != Math.Clamp(text.Caret, 0, text.Text.Length);
            bool deleted = text.DeleteSelection() || text.Delete(count);
            if (deleted) FitText();
            return deleted;
        }

        public void ResetSelect()
        {
            text.SelStart = text.SelEnd = text.Caret;
        }

        public void DrawSelect(IPtCanvas canvas)
        {
            int s = Math.Min(text.SelStart, text.SelEnd), e = Math.Max(text.SelStart, text.SelEnd);
            if (e > s) PtCanvas.Native(canvas).Fill(new Rectangle(Position.X + s * CharWidth, Position.Y, (e - s) * CharWidth, Position.Height), unchecked((int)0x800078D7));
        }

        public void DrawRubberBand(IPtCanvas canvas)
        {
            PtCanvas.Native(canvas).Frame(Position, unchecked((int)0xFF808080));
        }

        /// <summary>
        /// The box takes the text's size where its style lets it, as 005's TextEffectEnumUtil maps the
        /// styles: free size both ways, auto length the length along the text, long text the size across
        /// it (the width and the height upright, the other way round where the text runs down); fixed
        /// frames keep it.
        /// </summary>
        public void ResizeBlock(bool isWidth, bool isHeight, HandleNumber handle)
        {
            var need = TextSize;
            var r = Position;
            var control = TextProp.Control;
            bool down = Flow.Along.X == 0;
            isWidth &= control == TextControl.TextWithFreePosition || control == (down ? TextControl.AutoFixed : TextControl.AutoLen);
            isHeight &= control == TextControl.TextWithFreePosition || control == (down ? TextControl.AutoLen : TextControl.AutoFixed);
            ptobj.MoveTo(new Rectangle(r.X, r.Y, isWidth ? need.Width : r.Width, isHeight ? need.Height : r.Height));
            Modified();
        }

        public void ShrinkObjectSize()
        {
            var need = TextSize;
            var r = Position;
            ptobj.MoveTo(new Rectangle(r.X, r.Y, Math.Min(r.Width, need.Width), Math.Min(r.Height, need.Height)));
            Modified();
        }

        /// <summary>Text objects hold no inner objects in this engine.</summary>
        public IPtObj[] GetInnerObjects() => new IPtObj[0];

        // A character is taken as 0.6 of the font size wide and a line as 1.2 high; the font size is
        // in tenths of a point and LBX units are ten to the point, so one font unit is one LBX unit.
        int CharWidth => Font.FontSize * 6 / 10 + TextProp.CharSpaceInt;
        int LineHeight => Font.FontSize * 12 / 10 + TextProp.LineSpaceInt;

        /// <summary>
        /// The directions of the characters along a line and of the lines across: vertical text runs
        /// down with its lines from right to left, and each quarter of the angle turns both to the left.
        /// </summary>
        (Point Along, Point Across) Flow
        {
            get
            {
                var flow = TextProp.IsVertical ? (Along: new Point(0, 1), Across: new Point(-1, 0)) : (Along: new Point(1, 0), Across: new Point(0, 1));
                for (int turn = ptobj.Angle / 90 % 4; turn > 0; turn--) flow = (new Point(flow.Along.Y, -flow.Along.X), new Point(flow.Across.Y, -flow.Across.X));
                return flow;
            }
        }

        /// <summary>The point so far along the first line and so far across the lines, from the corner where the text starts.</summary>
        Point At(int along, int across)
        {
            var (a, c) = Flow;
            var r = Position;
            return new Point((a.X + c.X < 0 ? r.Right : r.Left) + along * a.X + across * c.X, (a.Y + c.Y < 0 ? r.Bottom : r.Top) + along * a.Y + across * c.Y);
        }

        Size TextSize
        {
            get
            {
                var lines = text.Text.Split('\r');
                var size = new Size(Math.Max(Font.FontSize * 6 / 10, lines.Max(l => l.Length) * CharWidth), lines.Length * LineHeight);
                return Flow.Along.X != 0 ? size : new Size(size.Height, size.Width);
            }
        }

        /// <summary>With auto length the box takes the length of the text.</summary>
        protected void FitText()
        {
            if (IsAutoLen) ResizeBlock(true, true, HandleNumber.BottomRight);
            Modified();
        }
    }
}
