/*
 * Pairs a cutline's LpValue, as passed to the object handler, with its display value, unit and
 * unit name.
 */
namespace PrinoRa.Wpf.Model;

public class CutlineItem(int lpValue, double displayValue, DisplayUnit unit)
{
    public int LpValue { get; } = lpValue;
    public double DisplayValue { get; } = displayValue;
    public DisplayUnit Unit { get; } = unit;
    public string UnitString => Unit.ToString();
}
