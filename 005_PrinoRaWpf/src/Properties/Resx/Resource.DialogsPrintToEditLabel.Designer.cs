namespace PrinoRa.Wpf.Properties.Resx {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resource {
        
        public static string DlgPrint300x300dpi {
            get {
                return ResourceManager.GetString("DlgPrint300x300dpi", resourceCulture);
            }
        }
        
        public static string DlgPrint300x600dpi {
            get {
                return ResourceManager.GetString("DlgPrint300x600dpi", resourceCulture);
            }
        }
        
        public static string DlgPrintAllPages {
            get {
                return ResourceManager.GetString("DlgPrintAllPages", resourceCulture);
            }
        }
        
        public static string DlgPrintAllRecords {
            get {
                return ResourceManager.GetString("DlgPrintAllRecords", resourceCulture);
            }
        }
        
        public static string DlgPrintAutoCut {
            get {
                return ResourceManager.GetString("DlgPrintAutoCut", resourceCulture);
            }
        }
        
        public static string DlgPrintCancel {
            get {
                return ResourceManager.GetString("DlgPrintCancel", resourceCulture);
            }
        }
        
        public static string DlgPrintChainPrint {
            get {
                return ResourceManager.GetString("DlgPrintChainPrint", resourceCulture);
            }
        }
        
        public static string DlgPrintCollate {
            get {
                return ResourceManager.GetString("DlgPrintCollate", resourceCulture);
            }
        }
        
        public static string DlgPrintCopies {
            get {
                return ResourceManager.GetString("DlgPrintCopies", resourceCulture);
            }
        }
        
        public static string DlgPrintCopiesPerRecord {
            get {
                return ResourceManager.GetString("DlgPrintCopiesPerRecord", resourceCulture);
            }
        }
        
        public static string DlgPrintCount {
            get {
                return ResourceManager.GetString("DlgPrintCount", resourceCulture);
            }
        }
        
        public static string DlgPrintCutatEnd {
            get {
                return ResourceManager.GetString("DlgPrintCutatEnd", resourceCulture);
            }
        }
        
        public static string DlgPrintCutMark {
            get {
                return ResourceManager.GetString("DlgPrintCutMark", resourceCulture);
            }
        }
        
        public static string DlgPrintCuttingPage {
            get {
                return ResourceManager.GetString("DlgPrintCuttingPage", resourceCulture);
            }
        }
        
        public static string DlgPrintDb {
            get {
                return ResourceManager.GetString("DlgPrintDb", resourceCulture);
            }
        }
        
        public static string DlgPrintDbCurrentRecord {
            get {
                return ResourceManager.GetString("DlgPrintDbCurrentRecord", resourceCulture);
            }
        }
        
        public static string DlgPrintDbIncludeHidden {
            get {
                return ResourceManager.GetString("DlgPrintDbIncludeHidden", resourceCulture);
            }
        }
        
        public static string DlgPrintDbMarkedRecords {
            get {
                return ResourceManager.GetString("DlgPrintDbMarkedRecords", resourceCulture);
            }
        }
        
        public static string DlgPrintDetailedSettings {
            get {
                return ResourceManager.GetString("DlgPrintDetailedSettings", resourceCulture);
            }
        }
        
        public static string DlgPrintHalfCut {
            get {
                return ResourceManager.GetString("DlgPrintHalfCut", resourceCulture);
            }
        }
        
        public static string DlgPrintHighResoHGeOnly {
            get {
                return ResourceManager.GetString("DlgPrintHighResoHGeOnly", resourceCulture);
            }
        }
        
        public static string DlgPrintHighResolution {
            get {
                return ResourceManager.GetString("DlgPrintHighResolution", resourceCulture);
            }
        }
        
        public static string DlgPrintHighSpeed {
            get {
                return ResourceManager.GetString("DlgPrintHighSpeed", resourceCulture);
            }
        }
        
        public static string DlgPrintHighSpeedHGeOnly {
            get {
                return ResourceManager.GetString("DlgPrintHighSpeedHGeOnly", resourceCulture);
            }
        }
        
        public static string DlgPrintHS2to1AlertMsg {
            get {
                return ResourceManager.GetString("DlgPrintHS2to1AlertMsg", resourceCulture);
            }
        }
        
        public static string DlgPrintMirrorPrint {
            get {
                return ResourceManager.GetString("DlgPrintMirrorPrint", resourceCulture);
            }
        }
        
        public static string DlgPrintNumbering {
            get {
                return ResourceManager.GetString("DlgPrintNumbering", resourceCulture);
            }
        }
        
        public static string DlgPrintNumberOfLabelsAndMax {
            get {
                return ResourceManager.GetString("DlgPrintNumberOfLabelsAndMax", resourceCulture);
            }
        }
        
        public static string DlgPrintNumberOfLabelsMax {
            get {
                return ResourceManager.GetString("DlgPrintNumberOfLabelsMax", resourceCulture);
            }
        }
        
        public static string DlgPrintOpt {
            get {
                return ResourceManager.GetString("DlgPrintOpt", resourceCulture);
            }
        }
        
        public static string DlgPrintPageArea {
            get {
                return ResourceManager.GetString("DlgPrintPageArea", resourceCulture);
            }
        }
        
        public static string DlgPrintPausetoCut {
            get {
                return ResourceManager.GetString("DlgPrintPausetoCut", resourceCulture);
            }
        }
        
        public static string DlgPrintPrgsCancel {
            get {
                return ResourceManager.GetString("DlgPrintPrgsCancel", resourceCulture);
            }
        }
        
        public static string DlgPrintPrgsOnPort {
            get {
                return ResourceManager.GetString("DlgPrintPrgsOnPort", resourceCulture);
            }
        }
        
        public static string DlgPrintPrgsOnThe {
            get {
                return ResourceManager.GetString("DlgPrintPrgsOnThe", resourceCulture);
            }
        }
        
        public static string DlgPrintPrgsPrinting {
            get {
                return ResourceManager.GetString("DlgPrintPrgsPrinting", resourceCulture);
            }
        }
        
        public static string DlgPrintPrgsPrintingDoc {
            get {
                return ResourceManager.GetString("DlgPrintPrgsPrintingDoc", resourceCulture);
            }
        }
        
        public static string DlgPrintPrgsPrintPrgs {
            get {
                return ResourceManager.GetString("DlgPrintPrgsPrintPrgs", resourceCulture);
            }
        }
        
        public static string DlgPrintPrint {
            get {
                return ResourceManager.GetString("DlgPrintPrint", resourceCulture);
            }
        }
        
        public static string DlgPrintPrint2 {
            get {
                return ResourceManager.GetString("DlgPrintPrint2", resourceCulture);
            }
        }
        
        public static string DlgPrintPrinter {
            get {
                return ResourceManager.GetString("DlgPrintPrinter", resourceCulture);
            }
        }
        
        public static string DlgPrintPrioritytoPrintQuality {
            get {
                return ResourceManager.GetString("DlgPrintPrioritytoPrintQuality", resourceCulture);
            }
        }
        
        public static string DlgPrintQuality {
            get {
                return ResourceManager.GetString("DlgPrintQuality", resourceCulture);
            }
        }
        
        public static string DlgPrintRecordRange {
            get {
                return ResourceManager.GetString("DlgPrintRecordRange", resourceCulture);
            }
        }
        
        public static string DlgPrintResetfromEachRecord {
            get {
                return ResourceManager.GetString("DlgPrintResetfromEachRecord", resourceCulture);
            }
        }
        
        public static string DlgPrintResolution {
            get {
                return ResourceManager.GetString("DlgPrintResolution", resourceCulture);
            }
        }
        
        public static string DlgPrintReverseOrder {
            get {
                return ResourceManager.GetString("DlgPrintReverseOrder", resourceCulture);
            }
        }
        
        public static string DlgPrintRstToOrigValuesAfterPrt {
            get {
                return ResourceManager.GetString("DlgPrintRstToOrigValuesAfterPrt", resourceCulture);
            }
        }
        
        public static string DlgPrintSpecialTapeNoCut {
            get {
                return ResourceManager.GetString("DlgPrintSpecialTapeNoCut", resourceCulture);
            }
        }
        
        public static string DlgPrintStandard {
            get {
                return ResourceManager.GetString("DlgPrintStandard", resourceCulture);
            }
        }
        
        public static string DlgPrivacyPolicyContentChs {
            get {
                return ResourceManager.GetString("DlgPrivacyPolicyContentChs", resourceCulture);
            }
        }
        
        public static string DlgPrivacyPolicyTitleChs {
            get {
                return ResourceManager.GetString("DlgPrivacyPolicyTitleChs", resourceCulture);
            }
        }
        
        public static string DlgPtCollectEula1 {
            get {
                return ResourceManager.GetString("DlgPtCollectEula1", resourceCulture);
            }
        }
        
        public static string DlgPtCollectEula2 {
            get {
                return ResourceManager.GetString("DlgPtCollectEula2", resourceCulture);
            }
        }
        
        public static string DlgPtCollectEula3 {
            get {
                return ResourceManager.GetString("DlgPtCollectEula3", resourceCulture);
            }
        }
        
        public static string DlgPtCollectMsg1 {
            get {
                return ResourceManager.GetString("DlgPtCollectMsg1", resourceCulture);
            }
        }
        
        public static string DlgPtCollectMsg2 {
            get {
                return ResourceManager.GetString("DlgPtCollectMsg2", resourceCulture);
            }
        }
        
        public static string DlgPtCollectMsg3 {
            get {
                return ResourceManager.GetString("DlgPtCollectMsg3", resourceCulture);
            }
        }
        
        public static string DlgPtCollectMsg4 {
            get {
                return ResourceManager.GetString("DlgPtCollectMsg4", resourceCulture);
            }
        }
        
        public static string DlgPtCollectRetrieveInfo {
            get {
                return ResourceManager.GetString("DlgPtCollectRetrieveInfo", resourceCulture);
            }
        }
        
        public static string DlgPtCollectSave {
            get {
                return ResourceManager.GetString("DlgPtCollectSave", resourceCulture);
            }
        }
        
        public static string DlgPtCollectTitle {
            get {
                return ResourceManager.GetString("DlgPtCollectTitle", resourceCulture);
            }
        }
        
        public static string DlgSaveAsFilter {
            get {
                return ResourceManager.GetString("DlgSaveAsFilter", resourceCulture);
            }
        }
        
        public static string DlgSaveAsFilter2 {
            get {
                return ResourceManager.GetString("DlgSaveAsFilter2", resourceCulture);
            }
        }
        
        public static string DlgSaveAsFilterAll {
            get {
                return ResourceManager.GetString("DlgSaveAsFilterAll", resourceCulture);
            }
        }
        
        public static string DlgSaveAsTitle {
            get {
                return ResourceManager.GetString("DlgSaveAsTitle", resourceCulture);
            }
        }
        
        public static string DlgSelectTransferFileFilterAll {
            get {
                return ResourceManager.GetString("DlgSelectTransferFileFilterAll", resourceCulture);
            }
        }
        
        public static string DlgSerializeAdvancedSerialize {
            get {
                return ResourceManager.GetString("DlgSerializeAdvancedSerialize", resourceCulture);
            }
        }
        
        public static string DlgSerializeChangeRange {
            get {
                return ResourceManager.GetString("DlgSerializeChangeRange", resourceCulture);
            }
        }
        
        public static string DlgSerializeCount {
            get {
                return ResourceManager.GetString("DlgSerializeCount", resourceCulture);
            }
        }
        
        public static string DlgSerializeCountSimultanceous {
            get {
                return ResourceManager.GetString("DlgSerializeCountSimultanceous", resourceCulture);
            }
        }
        
        public static string DlgSerializeDirection {
            get {
                return ResourceManager.GetString("DlgSerializeDirection", resourceCulture);
            }
        }
        
        public static string DlgSerializeDirectionHorizontal {
            get {
                return ResourceManager.GetString("DlgSerializeDirectionHorizontal", resourceCulture);
            }
        }
        
        public static string DlgSerializeDirectionVertical {
            get {
                return ResourceManager.GetString("DlgSerializeDirectionVertical", resourceCulture);
            }
        }
        
        public static string DlgSerializeIncrementBy {
            get {
                return ResourceManager.GetString("DlgSerializeIncrementBy", resourceCulture);
            }
        }
        
        public static string DlgSerializeRange {
            get {
                return ResourceManager.GetString("DlgSerializeRange", resourceCulture);
            }
        }
        
        public static string DlgSerializeTitle {
            get {
                return ResourceManager.GetString("DlgSerializeTitle", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsApply {
            get {
                return ResourceManager.GetString("DlgTaxSettingsApply", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsCalculation {
            get {
                return ResourceManager.GetString("DlgTaxSettingsCalculation", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsCancel {
            get {
                return ResourceManager.GetString("DlgTaxSettingsCancel", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsCancelMessage {
            get {
                return ResourceManager.GetString("DlgTaxSettingsCancelMessage", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsChangeObjectNameMessage {
            get {
                return ResourceManager.GetString("DlgTaxSettingsChangeObjectNameMessage", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsNumberOfDecimal {
            get {
                return ResourceManager.GetString("DlgTaxSettingsNumberOfDecimal", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsNumberOfDecimalTwo {
            get {
                return ResourceManager.GetString("DlgTaxSettingsNumberOfDecimalTwo", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsNumberOfDecimalZero {
            get {
                return ResourceManager.GetString("DlgTaxSettingsNumberOfDecimalZero", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsOk {
            get {
                return ResourceManager.GetString("DlgTaxSettingsOk", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsOriginalPriceObject {
            get {
                return ResourceManager.GetString("DlgTaxSettingsOriginalPriceObject", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsRoundDown {
            get {
                return ResourceManager.GetString("DlgTaxSettingsRoundDown", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsRounding {
            get {
                return ResourceManager.GetString("DlgTaxSettingsRounding", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsRoundingOff {
            get {
                return ResourceManager.GetString("DlgTaxSettingsRoundingOff", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsRoundUp {
            get {
                return ResourceManager.GetString("DlgTaxSettingsRoundUp", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsTaxExcluded {
            get {
                return ResourceManager.GetString("DlgTaxSettingsTaxExcluded", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsTaxIncluded {
            get {
                return ResourceManager.GetString("DlgTaxSettingsTaxIncluded", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsTaxRate {
            get {
                return ResourceManager.GetString("DlgTaxSettingsTaxRate", resourceCulture);
            }
        }
        
        public static string DlgTaxSettingsTitle {
            get {
                return ResourceManager.GetString("DlgTaxSettingsTitle", resourceCulture);
            }
        }
        
        public static string DlgTransferBrowse {
            get {
                return ResourceManager.GetString("DlgTransferBrowse", resourceCulture);
            }
        }
        
        public static string DlgTransferCancel {
            get {
                return ResourceManager.GetString("DlgTransferCancel", resourceCulture);
            }
        }
        
        public static string DlgTransferCntxtMenuRemove {
            get {
                return ResourceManager.GetString("DlgTransferCntxtMenuRemove", resourceCulture);
            }
        }
        
        public static string DlgTransferDatabaseName {
            get {
                return ResourceManager.GetString("DlgTransferDatabaseName", resourceCulture);
            }
        }
        
        public static string DlgTransferDate {
            get {
                return ResourceManager.GetString("DlgTransferDate", resourceCulture);
            }
        }
        
        public static string DlgTransferErrorAlreadyMappedMsg {
            get {
                return ResourceManager.GetString("DlgTransferErrorAlreadyMappedMsg", resourceCulture);
            }
        }
        
        public static string DlgTransferErrorBarcodeExceedingMsg {
            get {
                return ResourceManager.GetString("DlgTransferErrorBarcodeExceedingMsg", resourceCulture);
            }
        }
        
        public static string DlgTransferErrorCommonMsg {
            get {
                return ResourceManager.GetString("DlgTransferErrorCommonMsg", resourceCulture);
            }
        }
        
        public static string DlgTransferErrorConnectionErrorMsg {
            get {
                return ResourceManager.GetString("DlgTransferErrorConnectionErrorMsg", resourceCulture);
            }
        }
        
        public static string DlgTransferErrorKeyNotSetMsg {
            get {
                return ResourceManager.GetString("DlgTransferErrorKeyNotSetMsg", resourceCulture);
            }
        }
        
        public static string DlgTransferExport {
            get {
                return ResourceManager.GetString("DlgTransferExport", resourceCulture);
            }
        }
        
        public static string DlgTransferFileName {
            get {
                return ResourceManager.GetString("DlgTransferFileName", resourceCulture);
            }
        }
        
        public static string DlgTransferFilePath {
            get {
                return ResourceManager.GetString("DlgTransferFilePath", resourceCulture);
            }
        }
        
        public static string DlgTransferFiles {
            get {
                return ResourceManager.GetString("DlgTransferFiles", resourceCulture);
            }
        }
        
        public static string DlgTransferFilesAlreadyTranserred {
            get {
                return ResourceManager.GetString("DlgTransferFilesAlreadyTranserred", resourceCulture);
            }
        }
        
        public static string DlgTransferFilesToBeTranserred {
            get {
                return ResourceManager.GetString("DlgTransferFilesToBeTranserred", resourceCulture);
            }
        }
        
        public static string DlgTransferKey {
            get {
                return ResourceManager.GetString("DlgTransferKey", resourceCulture);
            }
        }
        
        public static string DlgTransferNumOfFiles {
            get {
                return ResourceManager.GetString("DlgTransferNumOfFiles", resourceCulture);
            }
        }
        
        public static string DlgTransferOptionCustomCommand {
            get {
                return ResourceManager.GetString("DlgTransferOptionCustomCommand", resourceCulture);
            }
        }
        
        public static string DlgTransferOptionCustomCommandEdit {
            get {
                return ResourceManager.GetString("DlgTransferOptionCustomCommandEdit", resourceCulture);
            }
        }
        
        public static string DlgTransferOptionInputOrder {
            get {
                return ResourceManager.GetString("DlgTransferOptionInputOrder", resourceCulture);
            }
        }
        
        public static string DlgTransferOptionInputOrderMessage {
            get {
                return ResourceManager.GetString("DlgTransferOptionInputOrderMessage", resourceCulture);
            }
        }
        
        public static string DlgTransferOptionTitle {
            get {
                return ResourceManager.GetString("DlgTransferOptionTitle", resourceCulture);
            }
        }
        
        public static string DlgTransferPartialSuccessMsg {
            get {
                return ResourceManager.GetString("DlgTransferPartialSuccessMsg", resourceCulture);
            }
        }
        
        public static string DlgTransferPreviewMessage {
            get {
                return ResourceManager.GetString("DlgTransferPreviewMessage", resourceCulture);
            }
        }
        
        public static string DlgTransferPrinter {
            get {
                return ResourceManager.GetString("DlgTransferPrinter", resourceCulture);
            }
        }
        
        public static string DlgTransferProcessTransferring {
            get {
                return ResourceManager.GetString("DlgTransferProcessTransferring", resourceCulture);
            }
        }
        
        public static string DlgTransferRefresh {
            get {
                return ResourceManager.GetString("DlgTransferRefresh", resourceCulture);
            }
        }
        
        public static string DlgTransferSize {
            get {
                return ResourceManager.GetString("DlgTransferSize", resourceCulture);
            }
        }
        
        public static string DlgTransferSuccessMsg {
            get {
                return ResourceManager.GetString("DlgTransferSuccessMsg", resourceCulture);
            }
        }
        
        public static string DlgTransferTitle {
            get {
                return ResourceManager.GetString("DlgTransferTitle", resourceCulture);
            }
        }
        
        public static string DlgTransferTitleTemplate {
            get {
                return ResourceManager.GetString("DlgTransferTitleTemplate", resourceCulture);
            }
        }
        
        public static string DlgTransferTransfer {
            get {
                return ResourceManager.GetString("DlgTransferTransfer", resourceCulture);
            }
        }
        
        public static string DlgTransferTransferName {
            get {
                return ResourceManager.GetString("DlgTransferTransferName", resourceCulture);
            }
        }
        
        public static string DlgTransferType {
            get {
                return ResourceManager.GetString("DlgTransferType", resourceCulture);
            }
        }
        
        public static string DlgTransferTypeDatabase {
            get {
                return ResourceManager.GetString("DlgTransferTypeDatabase", resourceCulture);
            }
        }
        
        public static string DlgTransferTypeImage {
            get {
                return ResourceManager.GetString("DlgTransferTypeImage", resourceCulture);
            }
        }
        
        public static string DlgTransferTypeLayout {
            get {
                return ResourceManager.GetString("DlgTransferTypeLayout", resourceCulture);
            }
        }
        
        public static string DlgTransferWarningMessage {
            get {
                return ResourceManager.GetString("DlgTransferWarningMessage", resourceCulture);
            }
        }
        
        public static string DlgTransferWarningMessageAddSub {
            get {
                return ResourceManager.GetString("DlgTransferWarningMessageAddSub", resourceCulture);
            }
        }
        
        public static string DlgTransferWarningMessageDateTimeDBAddSub {
            get {
                return ResourceManager.GetString("DlgTransferWarningMessageDateTimeDBAddSub", resourceCulture);
            }
        }
        
        public static string DlgTransferWarningMessageDateTimeHalfWidthNum {
            get {
                return ResourceManager.GetString("DlgTransferWarningMessageDateTimeHalfWidthNum", resourceCulture);
            }
        }
        
        public static string DlgTransferWarningMessageJointField {
            get {
                return ResourceManager.GetString("DlgTransferWarningMessageJointField", resourceCulture);
            }
        }
        
        public static string DlgUpdateDefaultColItem {
            get {
                return ResourceManager.GetString("DlgUpdateDefaultColItem", resourceCulture);
            }
        }
        
        public static string DlgUpdateDefaultColValue {
            get {
                return ResourceManager.GetString("DlgUpdateDefaultColValue", resourceCulture);
            }
        }
        
        public static string DlgUpdateDefaultColValueOff {
            get {
                return ResourceManager.GetString("DlgUpdateDefaultColValueOff", resourceCulture);
            }
        }
        
        public static string DlgUpdateDefaultColValueOn {
            get {
                return ResourceManager.GetString("DlgUpdateDefaultColValueOn", resourceCulture);
            }
        }
        
        public static string DlgUpdateDefaultMessage {
            get {
                return ResourceManager.GetString("DlgUpdateDefaultMessage", resourceCulture);
            }
        }
        
        public static string DlgUpdateDefaultTitle {
            get {
                return ResourceManager.GetString("DlgUpdateDefaultTitle", resourceCulture);
            }
        }
        
        public static string ELblDbAreaHlpDragAndDropFldHdr {
            get {
                return ResourceManager.GetString("ELblDbAreaHlpDragAndDropFldHdr", resourceCulture);
            }
        }
        
        public static string ELblDbAreaHlpHowToAssignData {
            get {
                return ResourceManager.GetString("ELblDbAreaHlpHowToAssignData", resourceCulture);
            }
        }
        
        public static string ELblDbAreaMenuAssign {
            get {
                return ResourceManager.GetString("ELblDbAreaMenuAssign", resourceCulture);
            }
        }
        
        public static string ELblDbAreaMenuClose {
            get {
                return ResourceManager.GetString("ELblDbAreaMenuClose", resourceCulture);
            }
        }
        
        public static string ELblDbAreaMenuEdit {
            get {
                return ResourceManager.GetString("ELblDbAreaMenuEdit", resourceCulture);
            }
        }
        
        public static string ELblDbAreaMenuFields {
            get {
                return ResourceManager.GetString("ELblDbAreaMenuFields", resourceCulture);
            }
        }
        
        public static string ELblDbAreaMenuJoinedFields {
            get {
                return ResourceManager.GetString("ELblDbAreaMenuJoinedFields", resourceCulture);
            }
        }
        
        public static string ELblDbAreaMenuMarkOff {
            get {
                return ResourceManager.GetString("ELblDbAreaMenuMarkOff", resourceCulture);
            }
        }
        
        public static string ELblDbAreaMenuMarkOn {
            get {
                return ResourceManager.GetString("ELblDbAreaMenuMarkOn", resourceCulture);
            }
        }
        
        public static string ELblDbAreaMenuNew {
            get {
                return ResourceManager.GetString("ELblDbAreaMenuNew", resourceCulture);
            }
        }
        
        public static string ELblDbAreaMenuOpenAnother {
            get {
                return ResourceManager.GetString("ELblDbAreaMenuOpenAnother", resourceCulture);
            }
        }
        
        public static string ELblDbAreaSearch {
            get {
                return ResourceManager.GetString("ELblDbAreaSearch", resourceCulture);
            }
        }
        
        public static string ELblDbAreaSearchExactField {
            get {
                return ResourceManager.GetString("ELblDbAreaSearchExactField", resourceCulture);
            }
        }
        
        public static string ELblDbAreaSearchMatchCase {
            get {
                return ResourceManager.GetString("ELblDbAreaSearchMatchCase", resourceCulture);
            }
        }
        
        public static string ELblLblPnlCheckMedia {
            get {
                return ResourceManager.GetString("ELblLblPnlCheckMedia", resourceCulture);
            }
        }
        
        public static string ELblLblPnlColor {
            get {
                return ResourceManager.GetString("ELblLblPnlColor", resourceCulture);
            }
        }
        
        public static string ELblLblPnlCustomCuts {
            get {
                return ResourceManager.GetString("ELblLblPnlCustomCuts", resourceCulture);
            }
        }
        
        public static string ELblLblPnlCutline {
            get {
                return ResourceManager.GetString("ELblLblPnlCutline", resourceCulture);
            }
        }
        
        public static string ELblLblPnlDescriptionOfCustomCuts {
            get {
                return ResourceManager.GetString("ELblLblPnlDescriptionOfCustomCuts", resourceCulture);
            }
        }
        
        public static string ELblLblPnlDescriptionOfCutline {
            get {
                return ResourceManager.GetString("ELblLblPnlDescriptionOfCutline", resourceCulture);
            }
        }
        
        public static string ELblLblPnlDescriptionOfRegularCuts {
            get {
                return ResourceManager.GetString("ELblLblPnlDescriptionOfRegularCuts", resourceCulture);
            }
        }
        
        public static string ELblLblPnlFixLength {
            get {
                return ResourceManager.GetString("ELblLblPnlFixLength", resourceCulture);
            }
        }
        
        public static string ELblLblPnlIndivisualMarginBottom {
            get {
                return ResourceManager.GetString("ELblLblPnlIndivisualMarginBottom", resourceCulture);
            }
        }
        
        public static string ELblLblPnlIndivisualMarginLeft {
            get {
                return ResourceManager.GetString("ELblLblPnlIndivisualMarginLeft", resourceCulture);
            }
        }
        
        public static string ELblLblPnlIndivisualMarginRight {
            get {
                return ResourceManager.GetString("ELblLblPnlIndivisualMarginRight", resourceCulture);
            }
        }
        
        public static string ELblLblPnlIndivisualMarginTop {
            get {
                return ResourceManager.GetString("ELblLblPnlIndivisualMarginTop", resourceCulture);
            }
        }
        
        public static string ELblLblPnlLandscape {
            get {
                return ResourceManager.GetString("ELblLblPnlLandscape", resourceCulture);
            }
        }
        
        public static string ELblLblPnlLength {
            get {
                return ResourceManager.GetString("ELblLblPnlLength", resourceCulture);
            }
        }
        
        public static string ELblLblPnlMargin {
            get {
                return ResourceManager.GetString("ELblLblPnlMargin", resourceCulture);
            }
        }
        
        public static string ELblLblPnlMediaInfoDiff {
            get {
                return ResourceManager.GetString("ELblLblPnlMediaInfoDiff", resourceCulture);
            }
        }
        
        public static string ELblLblPnlMediaStatusAlmostEmpty {
            get {
                return ResourceManager.GetString("ELblLblPnlMediaStatusAlmostEmpty", resourceCulture);
            }
        }
        
        public static string ELblLblPnlMediaStatusEmpty {
            get {
                return ResourceManager.GetString("ELblLblPnlMediaStatusEmpty", resourceCulture);
            }
        }
        
        public static string ELblLblPnlMediaStatusFull {
            get {
                return ResourceManager.GetString("ELblLblPnlMediaStatusFull", resourceCulture);
            }
        }
        
        public static string ELblLblPnlMediaStatusHalfEmpty {
            get {
                return ResourceManager.GetString("ELblLblPnlMediaStatusHalfEmpty", resourceCulture);
            }
        }
        
        public static string ELblLblPnlMediaStatusLow {
            get {
                return ResourceManager.GetString("ELblLblPnlMediaStatusLow", resourceCulture);
            }
        }
        
        public static string ELblLblPnlOrientation {
            get {
                return ResourceManager.GetString("ELblLblPnlOrientation", resourceCulture);
            }
        }
        
        public static string ELblLblPnlPortrait {
            get {
                return ResourceManager.GetString("ELblLblPnlPortrait", resourceCulture);
            }
        }
        
        public static string ELblLblPnlPrinter {
            get {
                return ResourceManager.GetString("ELblLblPnlPrinter", resourceCulture);
            }
        }
        
        public static string ELblLblPnlPrintMedia {
            get {
                return ResourceManager.GetString("ELblLblPnlPrintMedia", resourceCulture);
            }
        }
        
        public static string ELblLblPnlRegularCuts {
            get {
                return ResourceManager.GetString("ELblLblPnlRegularCuts", resourceCulture);
            }
        }
        
        public static string ELblLblPnlSettings {
            get {
                return ResourceManager.GetString("ELblLblPnlSettings", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcd09AZ {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcd09AZ", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcd21 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcd21", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcd251 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcd251", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcd31 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcd31", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAdd01ToBegOfData {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAdd01ToBegOfData", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAddBearerBars {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAddBearerBars", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAddMargins {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAddMargins", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAuto {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAuto", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAuto2 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAuto2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAuto3 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAuto3", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAuto4 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAuto4", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAuto5 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAuto5", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAuto6 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAuto6", resourceCulture);
            }
        }
        
        public static string ELblObjPnlBrcdAuto7 {
            get {
                return ResourceManager.GetString("ELblObjPnlBrcdAuto7", resourceCulture);
            }
        }
    }
}
