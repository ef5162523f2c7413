/*
 * Three resolution choices with implicit values 0 to 2, HighSpeed first.
 */
namespace PrinoRa.Wpf.Model.DisplayModel;

public enum ResolutionType
{
    HighSpeed,
    Standard,
    HighResolution,
}
