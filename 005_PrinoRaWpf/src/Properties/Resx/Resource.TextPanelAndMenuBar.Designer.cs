namespace PrinoRa.Wpf.Properties.Resx
{
    public partial class Resource
    {
        public static string ELblObjPnlTxtDataDatabaseField
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtDataDatabaseField", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtDataInput
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtDataInput", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtDataInputFromPrinter
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtDataInputFromPrinter", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtDataManual
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtDataManual", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtDataTaxCalculation
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtDataTaxCalculation", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtDataTaxSettings
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtDataTaxSettings", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtDbField
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtDbField", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtDouble
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtDouble", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtDouble2
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtDouble2", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtEfctFrame
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtEfctFrame", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtEfctHor
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtEfctHor", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtEfctInvTxtColors
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtEfctInvTxtColors", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtEfctNoEfcts
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtEfctNoEfcts", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtEfctOutline
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtEfctOutline", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtEfctSdw
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtEfctSdw", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtEfctSdwLight
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtEfctSdwLight", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtEfctSurround
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtEfctSurround", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtFillBackground
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtFillBackground", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtFixFrameSize
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtFixFrameSize", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtFixHeight
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtFixHeight", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtFixWidth
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtFixWidth", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtFont
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtFont", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtInvertOption
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtInvertOption", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtKeepAspect
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtKeepAspect", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtKumimoji
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtKumimoji", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtKumimojiHelp
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtKumimojiHelp", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtNone
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtNone", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtNone2
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtNone2", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtNum
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtNum", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtNumMsg
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtNumMsg", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtOrientation
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtOrientation", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtSingle
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtSingle", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtSingle2
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtSingle2", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtSpacing
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtSpacing", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtSpacingBetLines
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtSpacingBetLines", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtStrikethrough
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtStrikethrough", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtTxt
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtTxt", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtTxtBox
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtTxtBox", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtTxtBoxEnlargeTxtBoxSize
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtTxtBoxEnlargeTxtBoxSize", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtTxtBoxExtendsTheTxtBoxHor
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtTxtBoxExtendsTheTxtBoxHor", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtTxtBoxExtendsTheTxtBoxVer
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtTxtBoxExtendsTheTxtBoxVer", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtTxtBoxShrkTxtBoxAndWraps
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtTxtBoxShrkTxtBoxAndWraps", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtTxtBoxShrkTxtBoxSize
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtTxtBoxShrkTxtBoxSize", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtTxtColor
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtTxtColor", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtUl
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtUl", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtUpdateDefault
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtUpdateDefault", resourceCulture);
            }
        }

        public static string ELblObjPnlTxtWrapTxt
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlTxtWrapTxt", resourceCulture);
            }
        }

        public static string ELblObjPnlUnsltedAddTxtImageAndMore
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlUnsltedAddTxtImageAndMore", resourceCulture);
            }
        }

        public static string ELblObjPnlUnsltedHide
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlUnsltedHide", resourceCulture);
            }
        }

        public static string ELblObjPnlUnsltedNoneSelected
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlUnsltedNoneSelected", resourceCulture);
            }
        }

        public static string ELblObjPnlUnsltedNoObjSelected
        {
            get
            {
                return ResourceManager.GetString("ELblObjPnlUnsltedNoObjSelected", resourceCulture);
            }
        }

        public static string ELblObjSelPnlAddToFavorite
        {
            get
            {
                return ResourceManager.GetString("ELblObjSelPnlAddToFavorite", resourceCulture);
            }
        }

        public static string ELblObjSelPnlFavInsertToLayout
        {
            get
            {
                return ResourceManager.GetString("ELblObjSelPnlFavInsertToLayout", resourceCulture);
            }
        }

        public static string ELblObjSelPnlFavorite
        {
            get
            {
                return ResourceManager.GetString("ELblObjSelPnlFavorite", resourceCulture);
            }
        }

        public static string ELblObjSelPnlFavRemove
        {
            get
            {
                return ResourceManager.GetString("ELblObjSelPnlFavRemove", resourceCulture);
            }
        }

        public static string ELblObjSelPnlFavRename
        {
            get
            {
                return ResourceManager.GetString("ELblObjSelPnlFavRename", resourceCulture);
            }
        }

        public static string ELblSelectObjectPanelTitle
        {
            get
            {
                return ResourceManager.GetString("ELblSelectObjectPanelTitle", resourceCulture);
            }
        }

        public static string ELblToolBarBrcd
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarBrcd", resourceCulture);
            }
        }

        public static string ELblToolBarDatabaseNew
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarDatabaseNew", resourceCulture);
            }
        }

        public static string ELblToolBarDatabaseOpen
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarDatabaseOpen", resourceCulture);
            }
        }

        public static string ELblToolBarDb
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarDb", resourceCulture);
            }
        }

        public static string ELblToolBarDT
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarDT", resourceCulture);
            }
        }

        public static string ELblToolBarFrame
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarFrame", resourceCulture);
            }
        }

        public static string ELblToolBarHome
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarHome", resourceCulture);
            }
        }

        public static string ELblToolBarImage
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarImage", resourceCulture);
            }
        }

        public static string ELblToolBarLine
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarLine", resourceCulture);
            }
        }

        public static string ELblToolBarPrint
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarPrint", resourceCulture);
            }
        }

        public static string ELblToolBarShape
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarShape", resourceCulture);
            }
        }

        public static string ELblToolBarShapeOval
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarShapeOval", resourceCulture);
            }
        }

        public static string ELblToolBarShapeRect
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarShapeRect", resourceCulture);
            }
        }

        public static string ELblToolBarShapeRudRect
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarShapeRudRect", resourceCulture);
            }
        }

        public static string ELblToolBarSymbol
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarSymbol", resourceCulture);
            }
        }

        public static string ELblToolBarTable
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarTable", resourceCulture);
            }
        }

        public static string ELblToolBarTxt
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarTxt", resourceCulture);
            }
        }

        public static string ELblToolBarTxtFitToPaper
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarTxtFitToPaper", resourceCulture);
            }
        }

        public static string ELblToolBarTxtHorizontalText
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarTxtHorizontalText", resourceCulture);
            }
        }

        public static string ELblToolBarTxtVerticalText
        {
            get
            {
                return ResourceManager.GetString("ELblToolBarTxtVerticalText", resourceCulture);
            }
        }

        public static string ELbTitleLayout
        {
            get
            {
                return ResourceManager.GetString("ELbTitleLayout", resourceCulture);
            }
        }
        
        public static string HBtmBarCancel {
            get {
                return ResourceManager.GetString("HBtmBarCancel", resourceCulture);
            }
        }
        
        public static string HBtmBarCreate {
            get {
                return ResourceManager.GetString("HBtmBarCreate", resourceCulture);
            }
        }
        
        public static string HBtmBarOpen {
            get {
                return ResourceManager.GetString("HBtmBarOpen", resourceCulture);
            }
        }
        
        public static string HBtmBarTransfer {
            get {
                return ResourceManager.GetString("HBtmBarTransfer", resourceCulture);
            }
        }
        
        public static string HCntxtMenuRemove {
            get {
                return ResourceManager.GetString("HCntxtMenuRemove", resourceCulture);
            }
        }
        
        public static string HCreatedLblPrinted {
            get {
                return ResourceManager.GetString("HCreatedLblPrinted", resourceCulture);
            }
        }
        
        public static string HCreatedLblRecent {
            get {
                return ResourceManager.GetString("HCreatedLblRecent", resourceCulture);
            }
        }
        
        public static string HNewLblNewLbl {
            get {
                return ResourceManager.GetString("HNewLblNewLbl", resourceCulture);
            }
        }
        
        public static string HNewLblTop {
            get {
                return ResourceManager.GetString("HNewLblTop", resourceCulture);
            }
        }
        
        public static string HNewLblTplRcmd {
            get {
                return ResourceManager.GetString("HNewLblTplRcmd", resourceCulture);
            }
        }
        
        public static string HNewLblTplVisitStore {
            get {
                return ResourceManager.GetString("HNewLblTplVisitStore", resourceCulture);
            }
        }
        
        public static string HUprBarCreatedLbls {
            get {
                return ResourceManager.GetString("HUprBarCreatedLbls", resourceCulture);
            }
        }
        
        public static string HUprBarH {
            get {
                return ResourceManager.GetString("HUprBarH", resourceCulture);
            }
        }
        
        public static string HUprBarHCIV {
            get {
                return ResourceManager.GetString("HUprBarHCIV", resourceCulture);
            }
        }
        
        public static string HUprBarNewLbl {
            get {
                return ResourceManager.GetString("HUprBarNewLbl", resourceCulture);
            }
        }
        
        public static string MBarDb {
            get {
                return ResourceManager.GetString("MBarDb", resourceCulture);
            }
        }
        
        public static string MBarDbAssign {
            get {
                return ResourceManager.GetString("MBarDbAssign", resourceCulture);
            }
        }
        
        public static string MBarDbClose {
            get {
                return ResourceManager.GetString("MBarDbClose", resourceCulture);
            }
        }
        
        public static string MBarDbEdit {
            get {
                return ResourceManager.GetString("MBarDbEdit", resourceCulture);
            }
        }
        
        public static string MBarDbFilterSettings {
            get {
                return ResourceManager.GetString("MBarDbFilterSettings", resourceCulture);
            }
        }
        
        public static string MBarDbJointFields {
            get {
                return ResourceManager.GetString("MBarDbJointFields", resourceCulture);
            }
        }
        
        public static string MBarDbJointFieldsAdd {
            get {
                return ResourceManager.GetString("MBarDbJointFieldsAdd", resourceCulture);
            }
        }
        
        public static string MBarDbJointFieldsDelete {
            get {
                return ResourceManager.GetString("MBarDbJointFieldsDelete", resourceCulture);
            }
        }
        
        public static string MBarDbJointFieldsEdit {
            get {
                return ResourceManager.GetString("MBarDbJointFieldsEdit", resourceCulture);
            }
        }
        
        public static string MBarDbNew {
            get {
                return ResourceManager.GetString("MBarDbNew", resourceCulture);
            }
        }
        
        public static string MBarDbOpen {
            get {
                return ResourceManager.GetString("MBarDbOpen", resourceCulture);
            }
        }
        
        public static string MBarDbOpenAnother {
            get {
                return ResourceManager.GetString("MBarDbOpenAnother", resourceCulture);
            }
        }
        
        public static string MBarEdit {
            get {
                return ResourceManager.GetString("MBarEdit", resourceCulture);
            }
        }
        
        public static string MBarEditCopy {
            get {
                return ResourceManager.GetString("MBarEditCopy", resourceCulture);
            }
        }
        
        public static string MBarEditCut {
            get {
                return ResourceManager.GetString("MBarEditCut", resourceCulture);
            }
        }
        
        public static string MBarEditDelete {
            get {
                return ResourceManager.GetString("MBarEditDelete", resourceCulture);
            }
        }
        
        public static string MBarEditPaste {
            get {
                return ResourceManager.GetString("MBarEditPaste", resourceCulture);
            }
        }
        
        public static string MBarEditRedo {
            get {
                return ResourceManager.GetString("MBarEditRedo", resourceCulture);
            }
        }
        
        public static string MBarEditSelectAll {
            get {
                return ResourceManager.GetString("MBarEditSelectAll", resourceCulture);
            }
        }
        
        public static string MBarEditUndo {
            get {
                return ResourceManager.GetString("MBarEditUndo", resourceCulture);
            }
        }
        
        public static string MBarFile {
            get {
                return ResourceManager.GetString("MBarFile", resourceCulture);
            }
        }
        
        public static string MBarFileClose {
            get {
                return ResourceManager.GetString("MBarFileClose", resourceCulture);
            }
        }
        
        public static string MBarFileExit {
            get {
                return ResourceManager.GetString("MBarFileExit", resourceCulture);
            }
        }
        
        public static string MBarFileExport {
            get {
                return ResourceManager.GetString("MBarFileExport", resourceCulture);
            }
        }
        
        public static string MBarFileHome {
            get {
                return ResourceManager.GetString("MBarFileHome", resourceCulture);
            }
        }
        
        public static string MBarFileNew {
            get {
                return ResourceManager.GetString("MBarFileNew", resourceCulture);
            }
        }
        
        public static string MBarFileOpen {
            get {
                return ResourceManager.GetString("MBarFileOpen", resourceCulture);
            }
        }
        
        public static string MBarFilePrint {
            get {
                return ResourceManager.GetString("MBarFilePrint", resourceCulture);
            }
        }
        
        public static string MBarFileRecent {
            get {
                return ResourceManager.GetString("MBarFileRecent", resourceCulture);
            }
        }
        
        public static string MBarFileSave {
            get {
                return ResourceManager.GetString("MBarFileSave", resourceCulture);
            }
        }
        
        public static string MBarFileSaveAs {
            get {
                return ResourceManager.GetString("MBarFileSaveAs", resourceCulture);
            }
        }
        
        public static string MBarFileTransferOption {
            get {
                return ResourceManager.GetString("MBarFileTransferOption", resourceCulture);
            }
        }
        
        public static string MBarFileTrfTpl {
            get {
                return ResourceManager.GetString("MBarFileTrfTpl", resourceCulture);
            }
        }
        
        public static string MBarFmt {
            get {
                return ResourceManager.GetString("MBarFmt", resourceCulture);
            }
        }
        
        public static string MBarFmtLinkObj {
            get {
                return ResourceManager.GetString("MBarFmtLinkObj", resourceCulture);
            }
        }
        
        public static string MBarFmtLinkObjCreate {
            get {
                return ResourceManager.GetString("MBarFmtLinkObjCreate", resourceCulture);
            }
        }
        
        public static string MBarFmtLinkObjCreateBarcode {
            get {
                return ResourceManager.GetString("MBarFmtLinkObjCreateBarcode", resourceCulture);
            }
        }
        
        public static string MBarFmtLinkObjCreateText {
            get {
                return ResourceManager.GetString("MBarFmtLinkObjCreateText", resourceCulture);
            }
        }
        
        public static string MBarFmtLinkObjLink {
            get {
                return ResourceManager.GetString("MBarFmtLinkObjLink", resourceCulture);
            }
        }
        
        public static string MBarFmtLinkObjUnlink {
            get {
                return ResourceManager.GetString("MBarFmtLinkObjUnlink", resourceCulture);
            }
        }
        
        public static string MBarFmtTxt {
            get {
                return ResourceManager.GetString("MBarFmtTxt", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtAlgn {
            get {
                return ResourceManager.GetString("MBarFmtTxtAlgn", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtAlgnBottom {
            get {
                return ResourceManager.GetString("MBarFmtTxtAlgnBottom", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtAlgnCenter {
            get {
                return ResourceManager.GetString("MBarFmtTxtAlgnCenter", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtAlgnDist {
            get {
                return ResourceManager.GetString("MBarFmtTxtAlgnDist", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtAlgnLeft {
            get {
                return ResourceManager.GetString("MBarFmtTxtAlgnLeft", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtAlgnMiddle {
            get {
                return ResourceManager.GetString("MBarFmtTxtAlgnMiddle", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtAlgnRight {
            get {
                return ResourceManager.GetString("MBarFmtTxtAlgnRight", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtAlgnTop {
            get {
                return ResourceManager.GetString("MBarFmtTxtAlgnTop", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtKumimoji {
            get {
                return ResourceManager.GetString("MBarFmtTxtKumimoji", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtSize {
            get {
                return ResourceManager.GetString("MBarFmtTxtSize", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtSizeLarger {
            get {
                return ResourceManager.GetString("MBarFmtTxtSizeLarger", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtSizeSmaller {
            get {
                return ResourceManager.GetString("MBarFmtTxtSizeSmaller", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtSt {
            get {
                return ResourceManager.GetString("MBarFmtTxtSt", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStBold {
            get {
                return ResourceManager.GetString("MBarFmtTxtStBold", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStDblStrikethrough {
            get {
                return ResourceManager.GetString("MBarFmtTxtStDblStrikethrough", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStDblUl {
            get {
                return ResourceManager.GetString("MBarFmtTxtStDblUl", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStFrame {
            get {
                return ResourceManager.GetString("MBarFmtTxtStFrame", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStHor {
            get {
                return ResourceManager.GetString("MBarFmtTxtStHor", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStInvTxtColors {
            get {
                return ResourceManager.GetString("MBarFmtTxtStInvTxtColors", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStItalic {
            get {
                return ResourceManager.GetString("MBarFmtTxtStItalic", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStOutline {
            get {
                return ResourceManager.GetString("MBarFmtTxtStOutline", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStSdw {
            get {
                return ResourceManager.GetString("MBarFmtTxtStSdw", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStSdwLight {
            get {
                return ResourceManager.GetString("MBarFmtTxtStSdwLight", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStSrd {
            get {
                return ResourceManager.GetString("MBarFmtTxtStSrd", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStStrikethrough {
            get {
                return ResourceManager.GetString("MBarFmtTxtStStrikethrough", resourceCulture);
            }
        }
        
        public static string MBarFmtTxtStUl {
            get {
                return ResourceManager.GetString("MBarFmtTxtStUl", resourceCulture);
            }
        }
        
        public static string MBarHlp {
            get {
                return ResourceManager.GetString("MBarHlp", resourceCulture);
            }
        }
        
        public static string MBarHlpAboutPtE {
            get {
                return ResourceManager.GetString("MBarHlpAboutPtE", resourceCulture);
            }
        }
        
        public static string MBarHlpChkforUp {
            get {
                return ResourceManager.GetString("MBarHlpChkforUp", resourceCulture);
            }
        }
        
        public static string MBarHlpOption {
            get {
                return ResourceManager.GetString("MBarHlpOption", resourceCulture);
            }
        }
        
        public static string MBarHlpPtCollect {
            get {
                return ResourceManager.GetString("MBarHlpPtCollect", resourceCulture);
            }
        }
        
        public static string MBarHlpPtEHlp {
            get {
                return ResourceManager.GetString("MBarHlpPtEHlp", resourceCulture);
            }
        }
        
        public static string MBarHlpSptWebsite {
            get {
                return ResourceManager.GetString("MBarHlpSptWebsite", resourceCulture);
            }
        }
        
        public static string MBarIns {
            get {
                return ResourceManager.GetString("MBarIns", resourceCulture);
            }
        }
        
        public static string MBarInsArrangeTxt {
            get {
                return ResourceManager.GetString("MBarInsArrangeTxt", resourceCulture);
            }
        }
        
        public static string MBarInsBarCode {
            get {
                return ResourceManager.GetString("MBarInsBarCode", resourceCulture);
            }
        }
        
        public static string MBarInsDateTime {
            get {
                return ResourceManager.GetString("MBarInsDateTime", resourceCulture);
            }
        }
        
        public static string MBarInsFitToPaper {
            get {
                return ResourceManager.GetString("MBarInsFitToPaper", resourceCulture);
            }
        }
        
        public static string MBarInsFrame {
            get {
                return ResourceManager.GetString("MBarInsFrame", resourceCulture);
            }
        }
        
        public static string MBarInsHorizontalText {
            get {
                return ResourceManager.GetString("MBarInsHorizontalText", resourceCulture);
            }
        }
        
        public static string MBarInsImage {
            get {
                return ResourceManager.GetString("MBarInsImage", resourceCulture);
            }
        }
        
        public static string MBarInsLine {
            get {
                return ResourceManager.GetString("MBarInsLine", resourceCulture);
            }
        }
        
        public static string MBarInsShape {
            get {
                return ResourceManager.GetString("MBarInsShape", resourceCulture);
            }
        }
        
        public static string MBarInsShapeOval {
            get {
                return ResourceManager.GetString("MBarInsShapeOval", resourceCulture);
            }
        }
        
        public static string MBarInsShapeRect {
            get {
                return ResourceManager.GetString("MBarInsShapeRect", resourceCulture);
            }
        }
        
        public static string MBarInsShapeRudRect {
            get {
                return ResourceManager.GetString("MBarInsShapeRudRect", resourceCulture);
            }
        }
        
        public static string MBarInsSymbol {
            get {
                return ResourceManager.GetString("MBarInsSymbol", resourceCulture);
            }
        }
        
        public static string MBarInsTable {
            get {
                return ResourceManager.GetString("MBarInsTable", resourceCulture);
            }
        }
        
        public static string MBarInsTxt {
            get {
                return ResourceManager.GetString("MBarInsTxt", resourceCulture);
            }
        }
        
        public static string MBarInsVerticalText {
            get {
                return ResourceManager.GetString("MBarInsVerticalText", resourceCulture);
            }
        }
        
        public static string MBarLyt {
            get {
                return ResourceManager.GetString("MBarLyt", resourceCulture);
            }
        }
        
        public static string MBarLytAlign {
            get {
                return ResourceManager.GetString("MBarLytAlign", resourceCulture);
            }
        }
        
        public static string MBarLytAlignBottom {
            get {
                return ResourceManager.GetString("MBarLytAlignBottom", resourceCulture);
            }
        }
        
        public static string MBarLytAlignCenter {
            get {
                return ResourceManager.GetString("MBarLytAlignCenter", resourceCulture);
            }
        }
        
        public static string MBarLytAlignDistHor {
            get {
                return ResourceManager.GetString("MBarLytAlignDistHor", resourceCulture);
            }
        }
        
        public static string MBarLytAlignDistVer {
            get {
                return ResourceManager.GetString("MBarLytAlignDistVer", resourceCulture);
            }
        }
        
        public static string MBarLytAlignFittoPrintArea {
            get {
                return ResourceManager.GetString("MBarLytAlignFittoPrintArea", resourceCulture);
            }
        }
        
        public static string MBarLytAlignLeft {
            get {
                return ResourceManager.GetString("MBarLytAlignLeft", resourceCulture);
            }
        }
        
        public static string MBarLytAlignMiddle {
            get {
                return ResourceManager.GetString("MBarLytAlignMiddle", resourceCulture);
            }
        }
        
        public static string MBarLytAlignRight {
            get {
                return ResourceManager.GetString("MBarLytAlignRight", resourceCulture);
            }
        }
        
        public static string MBarLytAlignTop {
            get {
                return ResourceManager.GetString("MBarLytAlignTop", resourceCulture);
            }
        }
        
        public static string MBarLytChgSize {
            get {
                return ResourceManager.GetString("MBarLytChgSize", resourceCulture);
            }
        }
        
        public static string MBarLytChgSizeLarger {
            get {
                return ResourceManager.GetString("MBarLytChgSizeLarger", resourceCulture);
            }
        }
        
        public static string MBarLytChgSizeMax {
            get {
                return ResourceManager.GetString("MBarLytChgSizeMax", resourceCulture);
            }
        }
        
        public static string MBarLytChgSizeMaxWithRatio {
            get {
                return ResourceManager.GetString("MBarLytChgSizeMaxWithRatio", resourceCulture);
            }
        }
        
        public static string MBarLytChgSizeSmaller {
            get {
                return ResourceManager.GetString("MBarLytChgSizeSmaller", resourceCulture);
            }
        }
        
        public static string MBarLytGroup {
            get {
                return ResourceManager.GetString("MBarLytGroup", resourceCulture);
            }
        }
        
        public static string MBarLytOdrBringFwd {
            get {
                return ResourceManager.GetString("MBarLytOdrBringFwd", resourceCulture);
            }
        }
        
        public static string MBarLytOdrBringtoFrt {
            get {
                return ResourceManager.GetString("MBarLytOdrBringtoFrt", resourceCulture);
            }
        }
        
        public static string MBarLytOdrBwd {
            get {
                return ResourceManager.GetString("MBarLytOdrBwd", resourceCulture);
            }
        }
        
        public static string MBarLytOdrSendtoBack {
            get {
                return ResourceManager.GetString("MBarLytOdrSendtoBack", resourceCulture);
            }
        }
        
        public static string MBarLytOrder {
            get {
                return ResourceManager.GetString("MBarLytOrder", resourceCulture);
            }
        }
        
        public static string MBarLytRotate90Left {
            get {
                return ResourceManager.GetString("MBarLytRotate90Left", resourceCulture);
            }
        }
    }
}
