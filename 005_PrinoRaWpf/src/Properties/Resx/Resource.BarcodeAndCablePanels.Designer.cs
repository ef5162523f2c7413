namespace PrinoRa.Wpf.Properties.Resx {
    public partial class Resource {
        
        public static string ELblObjPnlBrcdAztecAuto {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAztecAuto", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAztecCompact {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAztecCompact", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAztecFullRange {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAztecFullRange", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdBarRatio {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdBarRatio", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdBrcd {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdBrcd", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdCellSize {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdCellSize", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdChange {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdChange", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdChar {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdChar", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdChar2 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdChar2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdCheckDigit {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdCheckDigit", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdColumns {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdColumns", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdComma {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdComma", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdConnectInterval {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdConnectInterval", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdConnection {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdConnection", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdControlCodes {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdControlCodes", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdCount {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdCount", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdData {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdData", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdDataCustomBarcode {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdDataCustomBarcode", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdDataCustomBarcodeSettings {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdDataCustomBarcodeSettings", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdDataDatabaseField {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdDataDatabaseField", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdDataInput {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdDataInput", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdDataManual {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdDataManual", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdDbField {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdDbField", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdDirectionOfCnx {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdDirectionOfCnx", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdDModel1 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdDModel1", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdDModel2 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdDModel2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdECCLevel {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdECCLevel", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdEnableQRCdResz {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdEnableQRCdResz", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdEqualizeBarLengths {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdEqualizeBarLengths", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdExtraLarge {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdExtraLarge", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdFillWithZeroes {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdFillWithZeroes", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeDataComposite {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeDataComposite", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeDataLinear {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeDataLinear", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelEAN13CCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelEAN13CCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelEAN13CCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelEAN13CCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelEAN8CCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelEAN8CCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelEAN8CCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelEAN8CCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1128CCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1128CCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1128CCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1128CCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1128CCC {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1128CCC", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1ExpandedCCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1ExpandedCCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1ExpandedCCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1ExpandedCCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1ExpandedStackedCCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1ExpandedStackedCCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1ExpandedStackedCCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1ExpandedStackedCCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1LimitedCCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1LimitedCCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1LimitedCCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1LimitedCCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1OmniCCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1OmniCCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1OmniCCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1OmniCCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1StackedCCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1StackedCCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1StackedCCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1StackedCCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1StackedOmniCCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1StackedOmniCCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1StackedOmniCCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1StackedOmniCCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1TruncatedCCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1TruncatedCCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelGS1TruncatedCCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelGS1TruncatedCCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelUPCACCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelUPCACCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelUPCACCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelUPCACCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelUPCECCA {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelUPCECCA", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1CompositeModelUPCECCB {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1CompositeModelUPCECCB", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1DatabarModelExpanded {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1DatabarModelExpanded", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1DatabarModelExpandedStacked {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1DatabarModelExpandedStacked", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1DatabarModelLimited {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1DatabarModelLimited", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1DatabarModelOmnidirectional {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1DatabarModelOmnidirectional", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1DatabarModelStacked {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1DatabarModelStacked", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1DatabarModelStackedOmnidirectional {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1DatabarModelStackedOmnidirectional", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdGS1DatabarModelTruncated {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdGS1DatabarModelTruncated", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdHeightOfCompositeBarcode {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdHeightOfCompositeBarcode", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdHor {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdHor", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdHyphen {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdHyphen", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdLarge {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdLarge", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdLarge2 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdLarge2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMacro {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMacro", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdManual {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdManual", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMaxiCodeDataCountryCode {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMaxiCodeDataCountryCode", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMaxiCodeDataPostCode {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMaxiCodeDataPostCode", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMaxiCodeDataServiceClass {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMaxiCodeDataServiceClass", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMaxiCodeMode2 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMaxiCodeMode2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMaxiCodeMode3 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMaxiCodeMode3", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMaxiCodeMode4 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMaxiCodeMode4", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMaxiCodeMode5 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMaxiCodeMode5", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMedium {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMedium", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMedium2 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMedium2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMediumLarge {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMediumLarge", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMediumSmall {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMediumSmall", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMessageID {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMessageID", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMin {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMin", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdMsg {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdMsg", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdNone {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdNone", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdNote {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdNote", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdNum {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdNum", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdNumberofDigits {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdNumberofDigits", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdNumberOfHorSymbols {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdNumberOfHorSymbols", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdNumberOfLinearBarcode {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdNumberOfLinearBarcode", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdNumbersOfCnx {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdNumbersOfCnx", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdPDF417Micro {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdPDF417Micro", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdPDF417Standard {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdPDF417Standard", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdPDF417Truncate {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdPDF417Truncate", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdPeriod {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdPeriod", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdProt {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdProt", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdQrGS1 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdQrGS1", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdQrMicro {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdQrMicro", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdQrModel1 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdQrModel1", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdQrModel2 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdQrModel2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdRemoveChar {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdRemoveChar", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdRemvParentheses {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdRemvParentheses", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdReturn {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdReturn", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdRows {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdRows", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdShowChar {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdShowChar", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdShowChar2 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdShowChar2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdSmall {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdSmall", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdSmall2 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdSmall2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdSpace {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdSpace", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdSpecIndtProt {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdSpecIndtProt", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdStartStopCodes {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdStartStopCodes", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdSymbolSize {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdSymbolSize", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdUserDefined {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdUserDefined", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdVer {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdVer", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdVersion {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdVersion", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdWidth {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdWidth", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdZIPCodeCharacters {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdZIPCodeCharacters", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBox {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBox", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxBreakerSpacing {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxBreakerSpacing", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxChangeRatio {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxChangeRatio", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxDimension {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxDimension", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxNumOfBreakers {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxNumOfBreakers", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxOption {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxOption", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxOrientation {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxOrientation", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxReverse {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxReverse", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxSeparator {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxSeparator", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxSeparatorBold {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxSeparatorBold", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxSeparatorDash {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxSeparatorDash", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxSeparatorFrame {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxSeparatorFrame", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxSeparatorLine {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxSeparatorLine", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxSeparatorNone {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxSeparatorNone", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableBreakerBoxSeparatorTic {
            get {
                return ResourceManager.GetString("ELblObjPnlCableBreakerBoxSeparatorTic", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableFlag {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableFlag", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableFlagDiameter {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableFlagDiameter", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableFlagDimension {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableFlagDimension", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableFlagFlagLayout {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableFlagFlagLayout", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableFlagFlagLength {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableFlagFlagLength", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrap {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrap", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG0 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG0", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG00 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG00", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG000 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG000", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG0000 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG0000", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG1 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG1", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG10 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG10", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG12 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG12", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG14 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG14", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG2 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG3 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG3", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG4 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG4", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG6 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG6", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapAWG8 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapAWG8", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapDiameter {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapDiameter", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapDimension {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapDimension", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapFixLength {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapFixLength", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapHorizontal {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapHorizontal", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapLength {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapLength", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapOption {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapOption", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapOrientation {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapOrientation", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapRepeatText {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapRepeatText", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapUnit {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapUnit", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapUnitAwg {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapUnitAwg", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapUnitCat56 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapUnitCat56", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapUnitCat6a {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapUnitCat6a", resourceCulture);
            }
        }
    }
}
