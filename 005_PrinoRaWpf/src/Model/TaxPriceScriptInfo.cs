/*
 * Carries the settings for computing a tax-inclusive price inside a 2D barcode: the referenced
 * object, rounding type and precision, tax rate and flags. All six values are fixed at
 * construction, so a change requires a new instance.
 */
namespace PrinoRa.Wpf.Model;

// 2次元バーコードにおける税込金額計算用の情報
public class TaxPriceScriptInfo(
    string referenceObject, bool isTaxIncluded, int roundingType, int roundingPrecision, uint taxRate, bool isChangeTaxRate)
{
    public string ReferenceObject { get; } = referenceObject;
    public bool IsTaxIncluded { get; } = isTaxIncluded;
    public int RoundingType { get; } = roundingType;
    public int RoundingPrecision { get; } = roundingPrecision;
    public uint TaxRate { get; } = taxRate;
    public bool IsChangeTaxRate { get; } = isChangeTaxRate;
}
