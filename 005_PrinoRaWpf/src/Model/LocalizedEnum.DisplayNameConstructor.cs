/*
 * Sets the value and its shown name directly from the arguments.
 */
namespace PrinoRa.Wpf.Model;

public partial class LocalizedEnum<T>
{
    public LocalizedEnum(T modelValue, string displayName)
    {
        ModelValue = modelValue;
        DisplayName = displayName;
    }
}
