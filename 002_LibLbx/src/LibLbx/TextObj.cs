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
                text.Text = value ?? "";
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
            set => ChangeText(t => t.IsVertical = value);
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
        /// <summary>Setting true numbers the selected text; false takes numbering off the object.</summary>
        public bool IsNumberingWithinSelection
        {
            get => text.Props.TryGetValue("Numbering", out var n) && SelectedText.Contains(n.Trim('"'));
            set
            {
                if (value) text.Set("Numbering", SelectedText);
                else text.Props.Remove("Numbering");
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

        /// <summary>While the text is edited, its body is no handle (0), so a press there sets the caret.</summary>
        public override int HitTest(Point point, IPtCanvas canvas, Size handleSize)
        {
            int hit = base.HitTest(point, canvas, handleSize);
            if (hit != (int)HandleNumber.Center || !text.Editing) return hit;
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
            int lineHeight = Math.Max(1, Position.Height / lines.Length), charWidth = Math.Max(1, CharWidth);
            int line = Math.Clamp((point.Y - Position.Y) / lineHeight, 0, lines.Length - 1);
            int column = Math.Clamp((point.X - Position.X + charWidth / 2) / charWidth, 0, lines[line].Length);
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
            int caret = key switch
            {
                InputKey.Left => text.Caret - 1,
                InputKey.Right => text.Caret + 1,
                InputKey.Home => ctrl ? 0 : lineStart,
                InputKey.End => ctrl ? text.Text.Length : lineEnd,
                InputKey.Up => lineStart == 0 ? text.Caret : Math.Min(text.Text.LastIndexOf('\r', Math.Max(0, lineStart - 2)) + 1 + column, lineStart - 1),
                InputKey.Down => lineEnd == text.Text.Length ? text.Caret : Math.Min(lineEnd + 1 + column, text.Text.IndexOf('\r', lineEnd + 1) is int n && n >= 0 ? n : text.Text.Length),
                _ => text.Caret,
            };
            text.Caret = text.SelEnd = Math.Clamp(caret, 0, text.Text.Length);
            if (!shift) text.SelStart = text.Caret;
        }

        public void ShowCaret(IPtCanvas canvas)
        {
            var lines = text.Text.Substring(0, Math.Clamp(text.Caret, 0, text.Text.Length)).Split('\r');
            int lineHeight = Math.Max(1, Position.Height / Math.Max(1, text.Text.Split('\r').Length));
            text.Editing = true;
            PtCanvas.Native(canvas).Caret = new Rectangle(Position.X + lines[^1].Length * CharWidth, Position.Y + (lines.Length - 1) * lineHeight, 10, lineHeight);
        }

        public void AddText(string input)
        {
            text.Insert(input ?? "");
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

        public void ResizeBlock(bool isWidth, bool isHeight, HandleNumber handle)
        {
            var need = TextSize;
            var r = Position;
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

        // A character is taken as 0.6 of the font size wide and a line as 1.2 high; LBX units are
        // ten to the point.
        int CharWidth => Font.FontSize * 6 + TextProp.CharSpaceInt;

        Size TextSize
        {
            get
            {
                var lines = text.Text.Split('\r');
                int size = Font.FontSize;
                return new Size(Math.Max(size * 6, lines.Max(l => l.Length) * CharWidth), lines.Length * (size * 12 + TextProp.LineSpaceInt));
            }
        }

        /// <summary>With auto length the box takes the size of the text.</summary>
        protected void FitText()
        {
            if (IsAutoLen) ResizeBlock(true, true, HandleNumber.BottomRight);
            Modified();
        }
    }
}
