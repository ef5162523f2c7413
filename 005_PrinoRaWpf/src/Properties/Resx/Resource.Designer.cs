namespace PrinoRa.Wpf.Properties.Resx {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public partial class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PrinoRa.Wpf.Properties.Resx.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string CntxtMenuAddToFavorite {
            get {
                return ResourceManager.GetString("CntxtMenuAddToFavorite", resourceCulture);
            }
        }
        
        public static string CntxtMenuBringFwd {
            get {
                return ResourceManager.GetString("CntxtMenuBringFwd", resourceCulture);
            }
        }
        
        public static string CntxtMenuBringToFrt {
            get {
                return ResourceManager.GetString("CntxtMenuBringToFrt", resourceCulture);
            }
        }
        
        public static string CntxtMenuChangeDatabaseField {
            get {
                return ResourceManager.GetString("CntxtMenuChangeDatabaseField", resourceCulture);
            }
        }
        
        public static string CntxtMenuCopy {
            get {
                return ResourceManager.GetString("CntxtMenuCopy", resourceCulture);
            }
        }
        
        public static string CntxtMenuCut {
            get {
                return ResourceManager.GetString("CntxtMenuCut", resourceCulture);
            }
        }
        
        public static string CntxtMenuCutline {
            get {
                return ResourceManager.GetString("CntxtMenuCutline", resourceCulture);
            }
        }
        
        public static string CntxtMenuCutlineAdd {
            get {
                return ResourceManager.GetString("CntxtMenuCutlineAdd", resourceCulture);
            }
        }
        
        public static string CntxtMenuCutlineRemove {
            get {
                return ResourceManager.GetString("CntxtMenuCutlineRemove", resourceCulture);
            }
        }
        
        public static string CntxtMenuCutlineSettings {
            get {
                return ResourceManager.GetString("CntxtMenuCutlineSettings", resourceCulture);
            }
        }
        
        public static string CntxtMenuGroup {
            get {
                return ResourceManager.GetString("CntxtMenuGroup", resourceCulture);
            }
        }
        
        public static string CntxtMenuHide {
            get {
                return ResourceManager.GetString("CntxtMenuHide", resourceCulture);
            }
        }
        
        public static string CntxtMenuLinkObject {
            get {
                return ResourceManager.GetString("CntxtMenuLinkObject", resourceCulture);
            }
        }
        
        public static string CntxtMenuLinkObjectCreate {
            get {
                return ResourceManager.GetString("CntxtMenuLinkObjectCreate", resourceCulture);
            }
        }
        
        public static string CntxtMenuLinkObjectCreateBarcode {
            get {
                return ResourceManager.GetString("CntxtMenuLinkObjectCreateBarcode", resourceCulture);
            }
        }
        
        public static string CntxtMenuLinkObjectCreateText {
            get {
                return ResourceManager.GetString("CntxtMenuLinkObjectCreateText", resourceCulture);
            }
        }
        
        public static string CntxtMenuLinkObjectLink {
            get {
                return ResourceManager.GetString("CntxtMenuLinkObjectLink", resourceCulture);
            }
        }
        
        public static string CntxtMenuLinkObjectUnlink {
            get {
                return ResourceManager.GetString("CntxtMenuLinkObjectUnlink", resourceCulture);
            }
        }
        
        public static string CntxtMenuPaste {
            get {
                return ResourceManager.GetString("CntxtMenuPaste", resourceCulture);
            }
        }
        
        public static string CntxtMenuSendBackwd {
            get {
                return ResourceManager.GetString("CntxtMenuSendBackwd", resourceCulture);
            }
        }
        
        public static string CntxtMenuSendToBack {
            get {
                return ResourceManager.GetString("CntxtMenuSendToBack", resourceCulture);
            }
        }
        
        public static string CntxtMenuTableCellHeight {
            get {
                return ResourceManager.GetString("CntxtMenuTableCellHeight", resourceCulture);
            }
        }
        
        public static string CntxtMenuTableCellWidth {
            get {
                return ResourceManager.GetString("CntxtMenuTableCellWidth", resourceCulture);
            }
        }
        
        public static string CntxtMenuTableColumn {
            get {
                return ResourceManager.GetString("CntxtMenuTableColumn", resourceCulture);
            }
        }
        
        public static string CntxtMenuTableDelete {
            get {
                return ResourceManager.GetString("CntxtMenuTableDelete", resourceCulture);
            }
        }
        
        public static string CntxtMenuTableEqualize {
            get {
                return ResourceManager.GetString("CntxtMenuTableEqualize", resourceCulture);
            }
        }
        
        public static string CntxtMenuTableInsert {
            get {
                return ResourceManager.GetString("CntxtMenuTableInsert", resourceCulture);
            }
        }
        
        public static string CntxtMenuTableMerge {
            get {
                return ResourceManager.GetString("CntxtMenuTableMerge", resourceCulture);
            }
        }
        
        public static string CntxtMenuTableRow {
            get {
                return ResourceManager.GetString("CntxtMenuTableRow", resourceCulture);
            }
        }
        
        public static string CntxtMenuTableUnmerge {
            get {
                return ResourceManager.GetString("CntxtMenuTableUnmerge", resourceCulture);
            }
        }
        
        public static string CntxtMenuTextKumimoji {
            get {
                return ResourceManager.GetString("CntxtMenuTextKumimoji", resourceCulture);
            }
        }
        
        public static string CntxtMenuTextNumbering {
            get {
                return ResourceManager.GetString("CntxtMenuTextNumbering", resourceCulture);
            }
        }
        
        public static string CntxtMenuUngroup {
            get {
                return ResourceManager.GetString("CntxtMenuUngroup", resourceCulture);
            }
        }
        
        public static string Dialog_PaperAddProgressMessage {
            get {
                return ResourceManager.GetString("Dialog_PaperAddProgressMessage", resourceCulture);
            }
        }
        
        public static string DlgAboutEULA {
            get {
                return ResourceManager.GetString("DlgAboutEULA", resourceCulture);
            }
        }
        
        public static string DlgAboutLicense {
            get {
                return ResourceManager.GetString("DlgAboutLicense", resourceCulture);
            }
        }
        
        public static string DlgAboutOK {
            get {
                return ResourceManager.GetString("DlgAboutOK", resourceCulture);
            }
        }
        
        public static string DlgBrcd09 {
            get {
                return ResourceManager.GetString("DlgBrcd09", resourceCulture);
            }
        }
        
        public static string DlgBrcd09AD {
            get {
                return ResourceManager.GetString("DlgBrcd09AD", resourceCulture);
            }
        }
        
        public static string DlgBrcd09AZ {
            get {
                return ResourceManager.GetString("DlgBrcd09AZ", resourceCulture);
            }
        }
        
        public static string DlgBrcd09AZaz {
            get {
                return ResourceManager.GetString("DlgBrcd09AZaz", resourceCulture);
            }
        }
        
        public static string DlgBrcd111CheckDigit {
            get {
                return ResourceManager.GetString("DlgBrcd111CheckDigit", resourceCulture);
            }
        }
        
        public static string DlgBrcd1138 {
            get {
                return ResourceManager.GetString("DlgBrcd1138", resourceCulture);
            }
        }
        
        public static string DlgBrcd121CheckDigit {
            get {
                return ResourceManager.GetString("DlgBrcd121CheckDigit", resourceCulture);
            }
        }
        
        public static string DlgBrcd1250 {
            get {
                return ResourceManager.GetString("DlgBrcd1250", resourceCulture);
            }
        }
        
        public static string DlgBrcd12710 {
            get {
                return ResourceManager.GetString("DlgBrcd12710", resourceCulture);
            }
        }
        
        public static string DlgBrcd13116 {
            get {
                return ResourceManager.GetString("DlgBrcd13116", resourceCulture);
            }
        }
        
        public static string DlgBrcd135 {
            get {
                return ResourceManager.GetString("DlgBrcd135", resourceCulture);
            }
        }
        
        public static string DlgBrcd13832 {
            get {
                return ResourceManager.GetString("DlgBrcd13832", resourceCulture);
            }
        }
        
        public static string DlgBrcd141CheckDigit {
            get {
                return ResourceManager.GetString("DlgBrcd141CheckDigit", resourceCulture);
            }
        }
        
        public static string DlgBrcd17089 {
            get {
                return ResourceManager.GetString("DlgBrcd17089", resourceCulture);
            }
        }
        
        public static string DlgBrcd171CheckDigit {
            get {
                return ResourceManager.GetString("DlgBrcd171CheckDigit", resourceCulture);
            }
        }
        
        public static string DlgBrcd174 {
            get {
                return ResourceManager.GetString("DlgBrcd174", resourceCulture);
            }
        }
        
        public static string DlgBrcd2031 {
            get {
                return ResourceManager.GetString("DlgBrcd2031", resourceCulture);
            }
        }
        
        public static string DlgBrcd22960 {
            get {
                return ResourceManager.GetString("DlgBrcd22960", resourceCulture);
            }
        }
        
        public static string DlgBrcd3250 {
            get {
                return ResourceManager.GetString("DlgBrcd3250", resourceCulture);
            }
        }
        
        public static string DlgBrcd3579111315 {
            get {
                return ResourceManager.GetString("DlgBrcd3579111315", resourceCulture);
            }
        }
        
        public static string DlgBrcd5911 {
            get {
                return ResourceManager.GetString("DlgBrcd5911", resourceCulture);
            }
        }
        
        public static string DlgBrcd61CheckDigit {
            get {
                return ResourceManager.GetString("DlgBrcd61CheckDigit", resourceCulture);
            }
        }
        
        public static string DlgBrcd71CheckDigit {
            get {
                return ResourceManager.GetString("DlgBrcd71CheckDigit", resourceCulture);
            }
        }
        
        public static string DlgBrcd799 {
            get {
                return ResourceManager.GetString("DlgBrcd799", resourceCulture);
            }
        }
        
        public static string DlgBrcdAllASCIIChar {
            get {
                return ResourceManager.GetString("DlgBrcdAllASCIIChar", resourceCulture);
            }
        }
        
        public static string DlgBrcdAllChar {
            get {
                return ResourceManager.GetString("DlgBrcdAllChar", resourceCulture);
            }
        }
        
        public static string DlgBrcdAztecCode {
            get {
                return ResourceManager.GetString("DlgBrcdAztecCode", resourceCulture);
            }
        }
        
        public static string DlgBrcdBrcd {
            get {
                return ResourceManager.GetString("DlgBrcdBrcd", resourceCulture);
            }
        }
        
        public static string DlgBrcdCancel {
            get {
                return ResourceManager.GetString("DlgBrcdCancel", resourceCulture);
            }
        }
        
        public static string DlgBrcdChar {
            get {
                return ResourceManager.GetString("DlgBrcdChar", resourceCulture);
            }
        }
        
        public static string DlgBrcdCODABARNW7 {
            get {
                return ResourceManager.GetString("DlgBrcdCODABARNW7", resourceCulture);
            }
        }
        
        public static string DlgBrcdCODE128 {
            get {
                return ResourceManager.GetString("DlgBrcdCODE128", resourceCulture);
            }
        }
        
        public static string DlgBrcdCODE39 {
            get {
                return ResourceManager.GetString("DlgBrcdCODE39", resourceCulture);
            }
        }
        
        public static string DlgBrcdCustomerBrcd {
            get {
                return ResourceManager.GetString("DlgBrcdCustomerBrcd", resourceCulture);
            }
        }
        
        public static string DlgBrcdCustomerBrcdChars {
            get {
                return ResourceManager.GetString("DlgBrcdCustomerBrcdChars", resourceCulture);
            }
        }
        
        public static string DlgBrcdDataMatrix {
            get {
                return ResourceManager.GetString("DlgBrcdDataMatrix", resourceCulture);
            }
        }
        
        public static string DlgBrcdElectronics {
            get {
                return ResourceManager.GetString("DlgBrcdElectronics", resourceCulture);
            }
        }
        
        public static string DlgBrcdFormat {
            get {
                return ResourceManager.GetString("DlgBrcdFormat", resourceCulture);
            }
        }
        
        public static string DlgBrcdGeneral {
            get {
                return ResourceManager.GetString("DlgBrcdGeneral", resourceCulture);
            }
        }
        
        public static string DlgBrcdGS1Composite {
            get {
                return ResourceManager.GetString("DlgBrcdGS1Composite", resourceCulture);
            }
        }
        
        public static string DlgBrcdGS1DataBarRSS {
            get {
                return ResourceManager.GetString("DlgBrcdGS1DataBarRSS", resourceCulture);
            }
        }
        
        public static string DlgBrcdIndustrialField {
            get {
                return ResourceManager.GetString("DlgBrcdIndustrialField", resourceCulture);
            }
        }
        
        public static string DlgBrcdIntelligentMailBrcd {
            get {
                return ResourceManager.GetString("DlgBrcdIntelligentMailBrcd", resourceCulture);
            }
        }
        
        public static string DlgBrcdISBN2EAN13AddOn2 {
            get {
                return ResourceManager.GetString("DlgBrcdISBN2EAN13AddOn2", resourceCulture);
            }
        }
        
        public static string DlgBrcdISBN5EAN13AddOn5 {
            get {
                return ResourceManager.GetString("DlgBrcdISBN5EAN13AddOn5", resourceCulture);
            }
        }
        
        public static string DlgBrcdITFI25 {
            get {
                return ResourceManager.GetString("DlgBrcdITFI25", resourceCulture);
            }
        }
        
        public static string DlgBrcdJAN13EAN13 {
            get {
                return ResourceManager.GetString("DlgBrcdJAN13EAN13", resourceCulture);
            }
        }
        
        public static string DlgBrcdJAN8EAN8 {
            get {
                return ResourceManager.GetString("DlgBrcdJAN8EAN8", resourceCulture);
            }
        }
        
        public static string DlgBrcdLaserBrcd {
            get {
                return ResourceManager.GetString("DlgBrcdLaserBrcd", resourceCulture);
            }
        }
        
        public static string DlgBrcdLaserDiscPlayer {
            get {
                return ResourceManager.GetString("DlgBrcdLaserDiscPlayer", resourceCulture);
            }
        }
        
        public static string DlgBrcdLinearBrcd2DBrcdStacked {
            get {
                return ResourceManager.GetString("DlgBrcdLinearBrcd2DBrcdStacked", resourceCulture);
            }
        }
        
        public static string DlgBrcdMail {
            get {
                return ResourceManager.GetString("DlgBrcdMail", resourceCulture);
            }
        }
        
        public static string DlgBrcdMailandPubMngment {
            get {
                return ResourceManager.GetString("DlgBrcdMailandPubMngment", resourceCulture);
            }
        }
        
        public static string DlgBrcdMailUSPS {
            get {
                return ResourceManager.GetString("DlgBrcdMailUSPS", resourceCulture);
            }
        }
        
        public static string DlgBrcdMaxiCode {
            get {
                return ResourceManager.GetString("DlgBrcdMaxiCode", resourceCulture);
            }
        }
        
        public static string DlgBrcdMbcs65001 {
            get {
                return ResourceManager.GetString("DlgBrcdMbcs65001", resourceCulture);
            }
        }
        
        public static string DlgBrcdMbcs874 {
            get {
                return ResourceManager.GetString("DlgBrcdMbcs874", resourceCulture);
            }
        }
        
        public static string DlgBrcdMbcs932 {
            get {
                return ResourceManager.GetString("DlgBrcdMbcs932", resourceCulture);
            }
        }
        
        public static string DlgBrcdMbcs936 {
            get {
                return ResourceManager.GetString("DlgBrcdMbcs936", resourceCulture);
            }
        }
        
        public static string DlgBrcdMbcs949 {
            get {
                return ResourceManager.GetString("DlgBrcdMbcs949", resourceCulture);
            }
        }
        
        public static string DlgBrcdMbcs950 {
            get {
                return ResourceManager.GetString("DlgBrcdMbcs950", resourceCulture);
            }
        }
        
        public static string DlgBrcdMbcsCodePage {
            get {
                return ResourceManager.GetString("DlgBrcdMbcsCodePage", resourceCulture);
            }
        }
        
        public static string DlgBrcdMbcsOsSetting {
            get {
                return ResourceManager.GetString("DlgBrcdMbcsOsSetting", resourceCulture);
            }
        }
        
        public static string DlgBrcdMicroQRCode {
            get {
                return ResourceManager.GetString("DlgBrcdMicroQRCode", resourceCulture);
            }
        }
        
        public static string DlgBrcdNumberofDigits {
            get {
                return ResourceManager.GetString("DlgBrcdNumberofDigits", resourceCulture);
            }
        }
        
        public static string DlgBrcdOK {
            get {
                return ResourceManager.GetString("DlgBrcdOK", resourceCulture);
            }
        }
        
        public static string DlgBrcdOneDimn {
            get {
                return ResourceManager.GetString("DlgBrcdOneDimn", resourceCulture);
            }
        }
        
        public static string DlgBrcdPDF417 {
            get {
                return ResourceManager.GetString("DlgBrcdPDF417", resourceCulture);
            }
        }
        
        public static string DlgBrcdPOSTNET {
            get {
                return ResourceManager.GetString("DlgBrcdPOSTNET", resourceCulture);
            }
        }
        
        public static string DlgBrcdProtocol {
            get {
                return ResourceManager.GetString("DlgBrcdProtocol", resourceCulture);
            }
        }
        
        public static string DlgBrcdQRCode {
            get {
                return ResourceManager.GetString("DlgBrcdQRCode", resourceCulture);
            }
        }
        
        public static string DlgBrcdSample {
            get {
                return ResourceManager.GetString("DlgBrcdSample", resourceCulture);
            }
        }
        
        public static string DlgBrcdShippingandDist {
            get {
                return ResourceManager.GetString("DlgBrcdShippingandDist", resourceCulture);
            }
        }
        
        public static string DlgBrcdShippingDistAndMedical {
            get {
                return ResourceManager.GetString("DlgBrcdShippingDistAndMedical", resourceCulture);
            }
        }
        
        public static string DlgBrcdShippingDistAndPublication {
            get {
                return ResourceManager.GetString("DlgBrcdShippingDistAndPublication", resourceCulture);
            }
        }
        
        public static string DlgBrcdTwoDimnMatrix {
            get {
                return ResourceManager.GetString("DlgBrcdTwoDimnMatrix", resourceCulture);
            }
        }
        
        public static string DlgBrcdTwoDimnStacked {
            get {
                return ResourceManager.GetString("DlgBrcdTwoDimnStacked", resourceCulture);
            }
        }
        
        public static string DlgBrcdUCCEAN128GS1128 {
            get {
                return ResourceManager.GetString("DlgBrcdUCCEAN128GS1128", resourceCulture);
            }
        }
        
        public static string DlgBrcdUPCA {
            get {
                return ResourceManager.GetString("DlgBrcdUPCA", resourceCulture);
            }
        }
        
        public static string DlgBrcdUPCE {
            get {
                return ResourceManager.GetString("DlgBrcdUPCE", resourceCulture);
            }
        }
        
        public static string DlgBrcdUse {
            get {
                return ResourceManager.GetString("DlgBrcdUse", resourceCulture);
            }
        }
        
        public static string DlgChangeRatioTitle {
            get {
                return ResourceManager.GetString("DlgChangeRatioTitle", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatCancel {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatCancel", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatCancelMessage {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatCancelMessage", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatCheckDigit {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatCheckDigit", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatCheckDigitsMessage {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatCheckDigitsMessage", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatCreate {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatCreate", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatDuplicatedMessage {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatDuplicatedMessage", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatFieldName {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatFieldName", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatFieldSetting {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatFieldSetting", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatNumberOfDigits {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatNumberOfDigits", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatPrice {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatPrice", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatPriceCheckDigit {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatPriceCheckDigit", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatTitle {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatTitle", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatUseChechDigit {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatUseChechDigit", resourceCulture);
            }
        }
        
        public static string DlgCreateCustomBarcodeFormatUsePriceCheckDigit {
            get {
                return ResourceManager.GetString("DlgCreateCustomBarcodeFormatUsePriceCheckDigit", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeAuto {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeAuto", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeCancel {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeCancel", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeCancelMessage {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeCancelMessage", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeCheckFieldMessage {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeCheckFieldMessage", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeDatabaseField {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeDatabaseField", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeDigit {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeDigit", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeDigits {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeDigits", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeFormat {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeFormat", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeInputNumber {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeInputNumber", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeInvalidDataMessage {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeInvalidDataMessage", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeManageFormats {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeManageFormats", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeOk {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeOk", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeReferredObject {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeReferredObject", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeSelectOption {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeSelectOption", resourceCulture);
            }
        }
        
        public static string DlgCustomBarcodeTitle {
            get {
                return ResourceManager.GetString("DlgCustomBarcodeTitle", resourceCulture);
            }
        }
        
        public static string DlgCustomCommandEditMessage {
            get {
                return ResourceManager.GetString("DlgCustomCommandEditMessage", resourceCulture);
            }
        }
        
        public static string DlgCustomCommandEditMessageContent1 {
            get {
                return ResourceManager.GetString("DlgCustomCommandEditMessageContent1", resourceCulture);
            }
        }
        
        public static string DlgCustomCommandEditMessageContent2 {
            get {
                return ResourceManager.GetString("DlgCustomCommandEditMessageContent2", resourceCulture);
            }
        }
        
        public static string DlgCutlineSettingsAdd {
            get {
                return ResourceManager.GetString("DlgCutlineSettingsAdd", resourceCulture);
            }
        }
        
        public static string DlgCutlineSettingsCustomCuts {
            get {
                return ResourceManager.GetString("DlgCutlineSettingsCustomCuts", resourceCulture);
            }
        }
        
        public static string DlgCutlineSettingsInterval {
            get {
                return ResourceManager.GetString("DlgCutlineSettingsInterval", resourceCulture);
            }
        }
        
        public static string DlgCutlineSettingsList {
            get {
                return ResourceManager.GetString("DlgCutlineSettingsList", resourceCulture);
            }
        }
        
        public static string DlgCutlineSettingsPosition {
            get {
                return ResourceManager.GetString("DlgCutlineSettingsPosition", resourceCulture);
            }
        }
        
        public static string DlgCutlineSettingsRegularCuts {
            get {
                return ResourceManager.GetString("DlgCutlineSettingsRegularCuts", resourceCulture);
            }
        }
        
        public static string DlgCutlineSettingsRemove {
            get {
                return ResourceManager.GetString("DlgCutlineSettingsRemove", resourceCulture);
            }
        }
        
        public static string DlgCutlineSettingsSelectAll {
            get {
                return ResourceManager.GetString("DlgCutlineSettingsSelectAll", resourceCulture);
            }
        }
        
        public static string DlgCutlineSettingsTitle {
            get {
                return ResourceManager.GetString("DlgCutlineSettingsTitle", resourceCulture);
            }
        }
        
        public static string DlgDataAcrossBordersContentChs {
            get {
                return ResourceManager.GetString("DlgDataAcrossBordersContentChs", resourceCulture);
            }
        }
        
        public static string DlgDataAcrossBordersTitleChs {
            get {
                return ResourceManager.GetString("DlgDataAcrossBordersTitleChs", resourceCulture);
            }
        }
        
        public static string DlgDatabaseEditDscription {
            get {
                return ResourceManager.GetString("DlgDatabaseEditDscription", resourceCulture);
            }
        }
        
        public static string DlgDatabaseEditSerialize {
            get {
                return ResourceManager.GetString("DlgDatabaseEditSerialize", resourceCulture);
            }
        }
        
        public static string DlgDatabaseEditTitle {
            get {
                return ResourceManager.GetString("DlgDatabaseEditTitle", resourceCulture);
            }
        }
        
        public static string DlgDbCnctBrowse {
            get {
                return ResourceManager.GetString("DlgDbCnctBrowse", resourceCulture);
            }
        }
        
        public static string DlgDbCnctCancel {
            get {
                return ResourceManager.GetString("DlgDbCnctCancel", resourceCulture);
            }
        }
        
        public static string DlgDbCnctComma {
            get {
                return ResourceManager.GetString("DlgDbCnctComma", resourceCulture);
            }
        }
        
        public static string DlgDbCnctCreateLblWithText {
            get {
                return ResourceManager.GetString("DlgDbCnctCreateLblWithText", resourceCulture);
            }
        }
        
        public static string DlgDbCnctExtension {
            get {
                return ResourceManager.GetString("DlgDbCnctExtension", resourceCulture);
            }
        }
        
        public static string DlgDbCnctFile {
            get {
                return ResourceManager.GetString("DlgDbCnctFile", resourceCulture);
            }
        }
        
        public static string DlgDbCnctHeaderRowCntFldNames {
            get {
                return ResourceManager.GetString("DlgDbCnctHeaderRowCntFldNames", resourceCulture);
            }
        }
        
        public static string DlgDbCnctNext {
            get {
                return ResourceManager.GetString("DlgDbCnctNext", resourceCulture);
            }
        }
        
        public static string DlgDbCnctOK {
            get {
                return ResourceManager.GetString("DlgDbCnctOK", resourceCulture);
            }
        }
        
        public static string DlgDbCnctOpenDb {
            get {
                return ResourceManager.GetString("DlgDbCnctOpenDb", resourceCulture);
            }
        }
        
        public static string DlgDbCnctOriginalFileCnvDelimiter {
            get {
                return ResourceManager.GetString("DlgDbCnctOriginalFileCnvDelimiter", resourceCulture);
            }
        }
        
        public static string DlgDbCnctPreview {
            get {
                return ResourceManager.GetString("DlgDbCnctPreview", resourceCulture);
            }
        }
        
        public static string DlgDbCnctSemicolon {
            get {
                return ResourceManager.GetString("DlgDbCnctSemicolon", resourceCulture);
            }
        }
        
        public static string DlgDbCnctSpace {
            get {
                return ResourceManager.GetString("DlgDbCnctSpace", resourceCulture);
            }
        }
        
        public static string DlgDbCnctTab {
            get {
                return ResourceManager.GetString("DlgDbCnctTab", resourceCulture);
            }
        }
        
        public static string DlgDbMergeBack {
            get {
                return ResourceManager.GetString("DlgDbMergeBack", resourceCulture);
            }
        }
        
        public static string DlgDbMergeFldAsgn {
            get {
                return ResourceManager.GetString("DlgDbMergeFldAsgn", resourceCulture);
            }
        }
        
        public static string DlgDbMergeFldAsgnDbFldToLyt {
            get {
                return ResourceManager.GetString("DlgDbMergeFldAsgnDbFldToLyt", resourceCulture);
            }
        }
        
        public static string DlgDbMergeFldCancel {
            get {
                return ResourceManager.GetString("DlgDbMergeFldCancel", resourceCulture);
            }
        }
        
        public static string DlgDbMergeFldDbField {
            get {
                return ResourceManager.GetString("DlgDbMergeFldDbField", resourceCulture);
            }
        }
        
        public static string DlgDbMergeFldObj {
            get {
                return ResourceManager.GetString("DlgDbMergeFldObj", resourceCulture);
            }
        }
        
        public static string DlgDbMergeFldOK {
            get {
                return ResourceManager.GetString("DlgDbMergeFldOK", resourceCulture);
            }
        }
        
        public static string DlgDbMergeNone {
            get {
                return ResourceManager.GetString("DlgDbMergeNone", resourceCulture);
            }
        }
        
        public static string DlgDbMergePreview {
            get {
                return ResourceManager.GetString("DlgDbMergePreview", resourceCulture);
            }
        }
        
        public static string DlgDeletePrgsDeleting {
            get {
                return ResourceManager.GetString("DlgDeletePrgsDeleting", resourceCulture);
            }
        }
        
        public static string DlgEnterPasswordMain {
            get {
                return ResourceManager.GetString("DlgEnterPasswordMain", resourceCulture);
            }
        }
        
        public static string DlgEnterPasswordMessage1 {
            get {
                return ResourceManager.GetString("DlgEnterPasswordMessage1", resourceCulture);
            }
        }
        
        public static string DlgEnterPasswordMessage2 {
            get {
                return ResourceManager.GetString("DlgEnterPasswordMessage2", resourceCulture);
            }
        }
        
        public static string DlgEnterPasswordPassword {
            get {
                return ResourceManager.GetString("DlgEnterPasswordPassword", resourceCulture);
            }
        }
    }
}
