namespace PrinoRa.Wpf.Properties.Resx {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resource {
        
        public static string ELblObjPnlCableCableWrapUnitCircumference {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapUnitCircumference", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapUnitCoax {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapUnitCoax", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapUnitDiameter {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapUnitDiameter", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableCableWrapVertical {
            get {
                return ResourceManager.GetString("ELblObjPnlCableCableWrapVertical", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableDiecut {
            get {
                return ResourceManager.GetString("ELblObjPnlCableDiecut", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableDiecutFormat {
            get {
                return ResourceManager.GetString("ELblObjPnlCableDiecutFormat", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableFaceplate {
            get {
                return ResourceManager.GetString("ELblObjPnlCableFaceplate", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableFaceplateHorizontal {
            get {
                return ResourceManager.GetString("ELblObjPnlCableFaceplateHorizontal", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableFaceplateNumOfBlocks {
            get {
                return ResourceManager.GetString("ELblObjPnlCableFaceplateNumOfBlocks", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableFaceplateOrientation {
            get {
                return ResourceManager.GetString("ELblObjPnlCableFaceplateOrientation", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableFaceplateVertical {
            get {
                return ResourceManager.GetString("ELblObjPnlCableFaceplateVertical", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableHeatShrink {
            get {
                return ResourceManager.GetString("ELblObjPnlCableHeatShrink", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableHeatShrinkCableType {
            get {
                return ResourceManager.GetString("ELblObjPnlCableHeatShrinkCableType", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableHeatShrinkCustom {
            get {
                return ResourceManager.GetString("ELblObjPnlCableHeatShrinkCustom", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanel {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanel", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelChangeRatio {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelChangeRatio", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelDimension {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelDimension", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelHorizontal {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelHorizontal", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelNumOfPorts {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelNumOfPorts", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelOption {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelOption", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelOrientation {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelOrientation", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelPortLength {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelPortLength", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelReverse {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelReverse", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelSeparator {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelSeparator", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelSeparatorBold {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelSeparatorBold", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelSeparatorDash {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelSeparatorDash", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelSeparatorFrame {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelSeparatorFrame", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelSeparatorLine {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelSeparatorLine", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelSeparatorNone {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelSeparatorNone", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelSeparatorTic {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelSeparatorTic", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePatchPanelVertical {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePatchPanelVertical", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlock {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlock", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockBlockType {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockBlockType", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockBlockType2Pair {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockBlockType2Pair", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockBlockType3Pair {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockBlockType3Pair", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockBlockType4Pair {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockBlockType4Pair", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockBlockType5Pair {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockBlockType5Pair", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockBlockTypeBlank {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockBlockTypeBlank", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockDimension {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockDimension", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockModuleWidth {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockModuleWidth", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockSequenceType {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockSequenceType", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockSequenceTypeBackbone {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockSequenceTypeBackbone", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockSequenceTypeHorizontal {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockSequenceTypeHorizontal", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockSequenceTypeNone {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockSequenceTypeNone", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCablePunchDownBlockStartValue {
            get {
                return ResourceManager.GetString("ELblObjPnlCablePunchDownBlockStartValue", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableSelfLaminating {
            get {
                return ResourceManager.GetString("ELblObjPnlCableSelfLaminating", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableSelfLaminatingCableType {
            get {
                return ResourceManager.GetString("ELblObjPnlCableSelfLaminatingCableType", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableSelfLaminatingCustom {
            get {
                return ResourceManager.GetString("ELblObjPnlCableSelfLaminatingCustom", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableSelfLaminatingDescInch18 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableSelfLaminatingDescInch18", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableSelfLaminatingDescInch24 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableSelfLaminatingDescInch24", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableSelfLaminatingDescInch36 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableSelfLaminatingDescInch36", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableSelfLaminatingDescMm18 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableSelfLaminatingDescMm18", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableSelfLaminatingDescMm24 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableSelfLaminatingDescMm24", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableSelfLaminatingDescMm36 {
            get {
                return ResourceManager.GetString("ELblObjPnlCableSelfLaminatingDescMm36", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlock {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlock", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockBlockSpacing {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockBlockSpacing", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockChangeRatio {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockChangeRatio", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockDimension {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockDimension", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockNumOfBlocks {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockNumOfBlocks", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockOption {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockOption", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockOrientation {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockOrientation", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockReverse {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockReverse", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockSeparator {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockSeparator", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockSeparatorBold {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockSeparatorBold", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockSeparatorDash {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockSeparatorDash", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockSeparatorFrame {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockSeparatorFrame", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockSeparatorLine {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockSeparatorLine", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockSeparatorNone {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockSeparatorNone", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCableTerminalBlockSeparatorTic {
            get {
                return ResourceManager.GetString("ELblObjPnlCableTerminalBlockSeparatorTic", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCellAttribute {
            get {
                return ResourceManager.GetString("ELblObjPnlCellAttribute", resourceCulture);
            }
        }
        
        public static string ELblObjPnlCellCell {
            get {
                return ResourceManager.GetString("ELblObjPnlCellCell", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateAddSubtract {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateAddSubtract", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateAddSubtractDatabaseField {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateAddSubtractDatabaseField", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateAddSubtractManual {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateAddSubtractManual", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateAfter {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateAfter", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateBefore {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateBefore", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateCategory {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateCategory", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateDate {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateDate", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateDate2 {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateDate2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateDays {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateDays", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateDT {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateDT", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateFormat {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateFormat", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateMonths {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateMonths", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateWeeks {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateWeeks", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateWhenPrinted {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateWhenPrinted", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDateYears {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDateYears", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDescriptionOfAsterisk {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDescriptionOfAsterisk", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTDT {
            get {
                return ResourceManager.GetString("ELblObjPnlDTDT", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeAddSubtract {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeAddSubtract", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeAfter {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeAfter", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeBefore {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeBefore", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeCategory {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeCategory", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeDate {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeDate", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeDT {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeDT", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeFormat {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeFormat", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeHours {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeHours", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeMinutes {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeMinutes", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeTime {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeTime", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTTimeWhenPrinted {
            get {
                return ResourceManager.GetString("ELblObjPnlDTTimeWhenPrinted", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTUpdateDefault {
            get {
                return ResourceManager.GetString("ELblObjPnlDTUpdateDefault", resourceCulture);
            }
        }
        
        public static string ELblObjPnlDTUseHalfWidthNum {
            get {
                return ResourceManager.GetString("ELblObjPnlDTUseHalfWidthNum", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedEditLock {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedEditLock", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedMoveLock {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedMoveLock", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedObjectName {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedObjectName", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedProperty {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedProperty", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedSeparatorApostrophe {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedSeparatorApostrophe", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedSeparatorComma {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedSeparatorComma", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedSeparatorPeriod {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedSeparatorPeriod", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedSeparatorSpace {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedSeparatorSpace", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedSetting {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedSetting", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedThousandSeparator {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedThousandSeparator", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedTransferOutOfPrintArea {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedTransferOutOfPrintArea", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedTransferSettings {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedTransferSettings", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedTransferSettingsMessage {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedTransferSettingsMessage", resourceCulture);
            }
        }
        
        public static string ELblObjPnlExtendedUseThousandSeparator {
            get {
                return ResourceManager.GetString("ELblObjPnlExtendedUseThousandSeparator", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameCategory {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameCategory", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameColor {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameColor", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameFrame {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameFrame", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameSimple {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameSimple", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameSpecial1 {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameSpecial1", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameSpecial2 {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameSpecial2", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameSpecial3 {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameSpecial3", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameSpecial4 {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameSpecial4", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameSpecial5 {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameSpecial5", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameSpecial6 {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameSpecial6", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameThickFrames {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameThickFrames", resourceCulture);
            }
        }
        
        public static string ELblObjPnlFrameThinFrames {
            get {
                return ResourceManager.GetString("ELblObjPnlFrameThinFrames", resourceCulture);
            }
        }
        
        public static string ELblObjPnlImageBrightness {
            get {
                return ResourceManager.GetString("ELblObjPnlImageBrightness", resourceCulture);
            }
        }
        
        public static string ELblObjPnlImageChange {
            get {
                return ResourceManager.GetString("ELblObjPnlImageChange", resourceCulture);
            }
        }
        
        public static string ELblObjPnlImageContrast {
            get {
                return ResourceManager.GetString("ELblObjPnlImageContrast", resourceCulture);
            }
        }
        
        public static string ELblObjPnlImageEfct {
            get {
                return ResourceManager.GetString("ELblObjPnlImageEfct", resourceCulture);
            }
        }
        
        public static string ELblObjPnlImageFile {
            get {
                return ResourceManager.GetString("ELblObjPnlImageFile", resourceCulture);
            }
        }
        
        public static string ELblObjPnlImageImage {
            get {
                return ResourceManager.GetString("ELblObjPnlImageImage", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytFittoPrintArea {
            get {
                return ResourceManager.GetString("ELblObjPnlLytFittoPrintArea", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytFixAspectRatio {
            get {
                return ResourceManager.GetString("ELblObjPnlLytFixAspectRatio", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytHeight {
            get {
                return ResourceManager.GetString("ELblObjPnlLytHeight", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytLyt {
            get {
                return ResourceManager.GetString("ELblObjPnlLytLyt", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytOrder {
            get {
                return ResourceManager.GetString("ELblObjPnlLytOrder", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytOrderCable {
            get {
                return ResourceManager.GetString("ELblObjPnlLytOrderCable", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytOrderGroup {
            get {
                return ResourceManager.GetString("ELblObjPnlLytOrderGroup", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytOrderList {
            get {
                return ResourceManager.GetString("ELblObjPnlLytOrderList", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytPosition {
            get {
                return ResourceManager.GetString("ELblObjPnlLytPosition", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytRotate {
            get {
                return ResourceManager.GetString("ELblObjPnlLytRotate", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytScaletoPrintArea {
            get {
                return ResourceManager.GetString("ELblObjPnlLytScaletoPrintArea", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytSize {
            get {
                return ResourceManager.GetString("ELblObjPnlLytSize", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytWidth {
            get {
                return ResourceManager.GetString("ELblObjPnlLytWidth", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytX {
            get {
                return ResourceManager.GetString("ELblObjPnlLytX", resourceCulture);
            }
        }
        
        public static string ELblObjPnlLytY {
            get {
                return ResourceManager.GetString("ELblObjPnlLytY", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeBackgroundColor {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeBackgroundColor", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeColor {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeColor", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeEndPoint {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeEndPoint", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeFill {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeFill", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeLine {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeLine", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeLineShape {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeLineShape", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeNone {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeNone", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapePattern {
            get {
                return ResourceManager.GetString("ELblObjPnlShapePattern", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapePatternColor {
            get {
                return ResourceManager.GetString("ELblObjPnlShapePatternColor", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeStyle {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeStyle", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeUpdateDefault {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeUpdateDefault", resourceCulture);
            }
        }
        
        public static string ELblObjPnlShapeWeight {
            get {
                return ResourceManager.GetString("ELblObjPnlShapeWeight", resourceCulture);
            }
        }
        
        public static string ELblObjPnlSymbolCategory {
            get {
                return ResourceManager.GetString("ELblObjPnlSymbolCategory", resourceCulture);
            }
        }
        
        public static string ELblObjPnlSymbolColor {
            get {
                return ResourceManager.GetString("ELblObjPnlSymbolColor", resourceCulture);
            }
        }
        
        public static string ELblObjPnlSymbolSymbol {
            get {
                return ResourceManager.GetString("ELblObjPnlSymbolSymbol", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTableFormatCells {
            get {
                return ResourceManager.GetString("ELblObjPnlTableFormatCells", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTableLine {
            get {
                return ResourceManager.GetString("ELblObjPnlTableLine", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTableLockCellSize {
            get {
                return ResourceManager.GetString("ELblObjPnlTableLockCellSize", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTableLockTableSize {
            get {
                return ResourceManager.GetString("ELblObjPnlTableLockTableSize", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTableRowsandColumns {
            get {
                return ResourceManager.GetString("ELblObjPnlTableRowsandColumns", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTableStyle {
            get {
                return ResourceManager.GetString("ELblObjPnlTableStyle", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTableTable {
            get {
                return ResourceManager.GetString("ELblObjPnlTableTable", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTableWeight {
            get {
                return ResourceManager.GetString("ELblObjPnlTableWeight", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTxtAlignment {
            get {
                return ResourceManager.GetString("ELblObjPnlTxtAlignment", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTxtBackgroundColor {
            get {
                return ResourceManager.GetString("ELblObjPnlTxtBackgroundColor", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTxtCharControl {
            get {
                return ResourceManager.GetString("ELblObjPnlTxtCharControl", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTxtCharSpacing {
            get {
                return ResourceManager.GetString("ELblObjPnlTxtCharSpacing", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTxtColor {
            get {
                return ResourceManager.GetString("ELblObjPnlTxtColor", resourceCulture);
            }
        }
        
        public static string ELblObjPnlTxtCount {
            get {
                return ResourceManager.GetString("ELblObjPnlTxtCount", resourceCulture);
            }
        }
    }
}
