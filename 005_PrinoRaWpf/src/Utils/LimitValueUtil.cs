/*
 * Clamps a nullable value between minVal and maxVal. A null value comes back unchanged, since
 * lifted comparisons with null are false.
 */
namespace PrinoRa.Wpf.Utils;

public static class LimitValueUtil
{
    public static double? LimitValue(double? val, double maxVal, double minVal)
    {
        if (val > maxVal)
            val = maxVal;
        else if (val < minVal)
            val = minVal;
        return val;
    }
}
