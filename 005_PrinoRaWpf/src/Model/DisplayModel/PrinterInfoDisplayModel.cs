/*
 * Wraps a printer for list display, shows its name, and converts back to the printer implicitly
 * wherever a PrinterInfo is expected.
 */
using LibLbx;

namespace PrinoRa.Wpf.Model.DisplayModel
{
    public class PrinterInfoDisplayModel
    {
        internal PrinterInfo Value { get; }

        public PrinterInfoDisplayModel(PrinterInfo info)
        {
            Value = info;
        }

        public override string ToString()
        {
            return Value.Name;
        }

        public static implicit operator PrinterInfo(PrinterInfoDisplayModel obj)
        {
            return obj.Value;
        }
    }
}
