/*
 * Maps printer media identifiers to display labels and checks which group a media id belongs to.
 * IsHS21 and IsHS31 first require PrinterUtil.IsPTPrinter to accept the model name, then cast the
 * numeric id to MediaTypeForPT and test it against a fixed set of five HS sizes; IsFL applies the
 * same model check but compares the raw id directly. Four lookup methods, one per media enum, turn
 * an enum value into a pair of labels, inches first and millimetres second, and return two empty
 * strings for any value they do not list. GetPaperRemaining turns a raw remaining-ratio reading
 * into a coarse MediaStatusType band. The class keeps no state, so its methods can be called in
 * any order and from any caller.
 */
using PrinoRa.Wpf.Model;
using System;
using System.Linq;

namespace PrinoRa.Wpf.Utils
{
    public static class MediaUtil
    {
        /// <summary>
        /// Returns true only for a PT model whose id is one of five HS sizes: 5.8, 8.8, 11.7, 17.7
        /// or 23.6 mm. None of these five appear in IsHS31's set, so at most one of the two checks
        /// can be true for the same id.
        /// </summary>
        public static bool IsHS21(string modelName, int mediaId)
        {
            // The model check runs first, so a non-PT model always gets false, even when its media
            // id happens to equal one of the HS values; the id is never read as a PT media type
            // for other printer families.
            if (!PrinterUtil.IsPTPrinter(modelName)) return false;
            // Casting an int to an enum does not check that the value is defined, so this line
            // never throws. An id that matches no MediaTypeForPT member simply compares unequal to
            // all five values below and gives false.
            MediaTypeForPT mediaTypeForPT = (MediaTypeForPT)mediaId;
            return mediaTypeForPT == MediaTypeForPT.PT_HS_5_8mm
                || mediaTypeForPT == MediaTypeForPT.PT_HS_8_8mm
                || mediaTypeForPT == MediaTypeForPT.PT_HS_11_7mm
                || mediaTypeForPT == MediaTypeForPT.PT_HS_17_7mm
                || mediaTypeForPT == MediaTypeForPT.PT_HS_23_6mm;
        }

        /// <summary>
        /// Same shape as IsHS21 but with the other five HS sizes: 5.2, 9.0, 11.2, 21.0 and 31.0 mm.
        /// Adding a size to one group without checking the other could make both methods true for
        /// the same id.
        /// </summary>
        public static bool IsHS31(string modelName, int mediaId)
        {
            if (!PrinterUtil.IsPTPrinter(modelName)) return false;
            MediaTypeForPT mediaTypeForPT = (MediaTypeForPT)mediaId;
            return mediaTypeForPT == MediaTypeForPT.PT_HS_5_2mm
                || mediaTypeForPT == MediaTypeForPT.PT_HS_9_0mm
                || mediaTypeForPT == MediaTypeForPT.PT_HS_11_2mm
                || mediaTypeForPT == MediaTypeForPT.PT_HS_21_0mm
                || mediaTypeForPT == MediaTypeForPT.PT_HS_31_0mm;
        }

        /// <summary>
        /// Uses the same PT model check, then compares the raw integer id with one fixed value
        /// instead of going through MediaTypeForPT. The result depends only on that integer, so
        /// changing the enum's numbering does not affect this method.
        /// </summary>
        public static bool IsFL(string modelName, int mediaId)
        {
            if (!PrinterUtil.IsPTPrinter(modelName)) return false;
            // Any other id, including zero or a negative number, gives false.
            return mediaId == 447;
        }

        /// <summary>
        /// Returns a pair of labels for a PT media type: size in inches and size_mm in millimetres.
        /// Multi-tape entries append the same " x N" suffix to both strings, and HS, FL and SL
        /// entries carry their prefix in both. For example, PT_12mm_x3 gives ("0.47\" x 3", "12 mm
        /// x 3"), and PT_HS_9_0mm gives ("HS 0.35\"", "HS 9.0 mm").
        /// </summary>
        public static (string size, string size_mm) GetPTMediaName(MediaTypeForPT mediaType)
        {
            switch (mediaType)
            {
                case MediaTypeForPT.PT_3_5mm:
                    return ("0.13\"", "3.5 mm");
                case MediaTypeForPT.PT_6mm:
                    return ("0.23\"", "6 mm");
                case MediaTypeForPT.PT_9mm:
                    return ("0.35\"", "9 mm");
                case MediaTypeForPT.PT_12mm:
                    return ("0.47\"", "12 mm");
                case MediaTypeForPT.PT_18mm:
                    return ("0.70\"", "18 mm");
                case MediaTypeForPT.PT_24mm:
                    return ("0.94\"", "24 mm");
                case MediaTypeForPT.PT_36mm:
                    return ("1.4\"", "36 mm");
                case MediaTypeForPT.PT_12mm_x2:
                    return ("0.47\" x 2", "12 mm x 2");
                case MediaTypeForPT.PT_18mm_x2:
                    return ("0.70\" x 2", "18 mm x 2");
                case MediaTypeForPT.PT_24mm_x2:
                    return ("0.94\" x 2", "24 mm x 2");
                case MediaTypeForPT.PT_36mm_x2:
                    return ("1.4\" x 2", "36 mm x 2");
                case MediaTypeForPT.PT_12mm_x3:
                    return ("0.47\" x 3", "12 mm x 3");
                case MediaTypeForPT.PT_18mm_x3:
                    return ("0.70\" x 3", "18 mm x 3");
                case MediaTypeForPT.PT_24mm_x3:
                    return ("0.94\" x 3", "24 mm x 3");
                case MediaTypeForPT.PT_36mm_x3:
                    return ("1.4\" x 3", "36 mm x 3");
                case MediaTypeForPT.PT_12mm_x4:
                    return ("0.47\" x 4", "12 mm x 4");
                case MediaTypeForPT.PT_18mm_x4:
                    return ("0.70\" x 4", "18 mm x 4");
                case MediaTypeForPT.PT_24mm_x4:
                    return ("0.94\" x 4", "24 mm x 4");
                case MediaTypeForPT.PT_36mm_x4:
                    return ("1.4\" x 4", "36 mm x 4");
                case MediaTypeForPT.PT_HS_5_2mm:
                    return ("HS 0.20\"", "HS 5.2 mm");
                case MediaTypeForPT.PT_HS_5_8mm:
                    return ("HS 0.23\"", "HS 5.8 mm");
                case MediaTypeForPT.PT_HS_8_8mm:
                    return ("HS 0.34\"", "HS 8.8 mm");
                case MediaTypeForPT.PT_HS_9_0mm:
                    return ("HS 0.35\"", "HS 9.0 mm");
                case MediaTypeForPT.PT_HS_11_2mm:
                    return ("HS 0.44\"", "HS 11.2 mm");
                case MediaTypeForPT.PT_HS_11_7mm:
                    return ("HS 0.46\"", "HS 11.7 mm");
                case MediaTypeForPT.PT_HS_17_7mm:
                    return ("HS 0.69\"", "HS 17.7 mm");
                case MediaTypeForPT.PT_HS_21_0mm:
                    return ("HS 0.83\"", "HS 21.0 mm");
                case MediaTypeForPT.PT_HS_23_6mm:
                    return ("HS 0.93\"", "HS 23.6 mm");
                case MediaTypeForPT.PT_HS_31_0mm:
                    return ("HS 1.2\"", "HS 31.0 mm");
                case MediaTypeForPT.PT_FL_21mmx45mm:
                    return ("FL 0.82\" x 1.77\"", "FL 21 mm x 45 mm");
                case MediaTypeForPT.PT_SL_24mm:
                    return ("SL 0.94\"", "SL 24 mm");
                case MediaTypeForPT.PT_SL_36mm:
                    return ("SL 1.4\"", "SL 36 mm");
                // Unlisted values return two empty strings instead of throwing. This includes
                // values made by casting an unknown integer id, so callers get a blank label and
                // must test for an empty string to detect that no match was found.
                default:
                    return ("", "");
            }
        }

        /// <summary>
        /// Returns the same kind of inch and millimetre label pair for TD media. Here the
        /// millimetre strings have no space before the unit, as in "58mm", and Linerless entries
        /// carry that word in both strings.
        /// </summary>
        public static (string size, string size_mm) GetTDMediaName(MediaTypeForTD mediaType)
        {
            switch (mediaType)
            {
                case MediaTypeForTD.TD_58mm:
                    return ("2.28\"", "58mm");
                case MediaTypeForTD.TD_57mm:
                    return ("2.24\"", "57mm");
                case MediaTypeForTD.TD_60mm:
                    return ("2.36\"", "60mm");
                case MediaTypeForTD.TD_51mmx26mm:
                    return ("2.0\" x 1.0\"", "51mm x 26mm");
                case MediaTypeForTD.TD_30mmx30mm:
                    return ("1.1\" x 1.1\"", "30mm x 30mm");
                case MediaTypeForTD.TD_40mmx40mm:
                    return ("1.5\" x 1.5\"", "40mm x 40mm");
                case MediaTypeForTD.TD_40mmx50mm:
                    return ("1.5\" x 1.9\"", "40mm x 50mm");
                case MediaTypeForTD.TD_40mmx60mm:
                    return ("1.5\" x 2.3\"", "40mm x 60mm");
                case MediaTypeForTD.TD_50mmx30mm:
                    return ("1.9\" x 1.1\"", "50mm x 30mm");
                case MediaTypeForTD.TD_60mmx60mm:
                    return ("2.3\" x 2.3\"", "60mm x 60mm");
                case MediaTypeForTD.TD_60mmx100mm:
                    return ("2.3\" x 3.9\"", "60mm x 100mm");
                // The PP variant returns exactly the same labels as TD_60mmx100mm above, so a
                // label alone cannot tell the two media types apart. The same holds for the 60mm x
                // 80mm and 60mm x 60mm PP entries below.
                case MediaTypeForTD.TD_60mmx100mm_PP:
                    return ("2.3\" x 3.9\"", "60mm x 100mm");
                case MediaTypeForTD.TD_60mmx80mm:
                    return ("2.3\" x 3.1\"", "60mm x 80mm");
                case MediaTypeForTD.TD_60mmx80mm_PP:
                    return ("2.3\" x 3.1\"", "60mm x 80mm");
                case MediaTypeForTD.TD_60mmx60mm_PP:
                    return ("2.3\" x 2.3\"", "60mm x 60mm");
                // The ALC suffix in the enum name is not carried into either label, so this entry
                // reads like a plain 50mm x 35mm size.
                case MediaTypeForTD.TD_50mmx35mm_ALC:
                    return ("1.9\" x 1.3\"", "50mm x 35mm");
                case MediaTypeForTD.TD_Linerless_58mm:
                    return ("Linerless 2.28\"", "Linerless 58mm");
                case MediaTypeForTD.TD_Linerless_60mm:
                    return ("Linerless 2.36\"", "Linerless 60mm");
                // The millimetre label gives 215.9mm, so the text shown for this entry is not the
                // width written in the enum member's name.
                case MediaTypeForTD.TD_215mmx297mm:
                    return ("8.5\" x 11.69\"", "215.9mm x 297mm");
                // Same empty-pair fallback as the other lookups, so unknown TD values produce
                // blank labels.
                default:
                    return ("", "");
            }
        }

        /// <summary>
        /// Returns inch and millimetre labels for QL2 media. The inch strings of the die-cut sizes
        /// join width and length with the × character, while continuous multi-roll entries use a
        /// plain x. Callers that compare or parse these labels as strings must match those exact
        /// characters. For example, QL2_29mmx2 gives ("1.14\" x 2", "29mm x 2").
        /// </summary>
        public static (string size, string size_mm) GetQL2MediaName(MediaTypeForQL2 mediaType)
        {
            switch (mediaType)
            {
                case MediaTypeForQL2.QL2_17mmx54mm:
                    return ("0.66\" × 2.12\"", "17mm x 54mm");
                case MediaTypeForQL2.QL2_17mmx87mm:
                    return ("0.66\" × 3.42\"", "17mm x 87mm");
                case MediaTypeForQL2.QL2_23mmx23mm:
                    return ("0.9\" × 0.9\"", "23mm x 23mm");
                case MediaTypeForQL2.QL2_29mmx42mm:
                    return ("1.14\" × 1.65\"", "29mm x 42mm");
                case MediaTypeForQL2.QL2_29mmx90mm:
                    return ("1.14\" × 3.54\"", "29mm x 90mm");
                case MediaTypeForQL2.QL2_38mmx90mm:
                    return ("1.49\" × 3.54\"", "38mm x 90mm");
                case MediaTypeForQL2.QL2_39mmx48mm:
                    return ("1.53\" × 1.88\"", "39mm x 48mm");
                case MediaTypeForQL2.QL2_52mmx29mm:
                    return ("2.04\" × 1.14\"", "52mmx 29mm");
                case MediaTypeForQL2.QL2_60mmx87mm:
                    return ("2.36\" × 3.42\"", "60mm x 87mm");
                case MediaTypeForQL2.QL2_62mmx29mm:
                    return ("2.44\" × 1.14\"", "62mm x 29mm");
                case MediaTypeForQL2.QL2_62mmx60mm:
                    return ("2.44\" × 2.36\"", "62mm x 60mm");
                case MediaTypeForQL2.QL2_62mmx75mm:
                    return ("2.44\" ×  2.95\"", "62mm x 75mm");
                case MediaTypeForQL2.QL2_62mmx100mm:
                    return ("2.44\" × 3.93\"", "62mm x 100mm");
                case MediaTypeForQL2.QL2_101mmx50mm:
                    // The millimetre label spells out the width to one decimal place, 101.6mm, and
                    // uses the × character here rather than the plain x of most neighbouring
                    // entries.
                    return ("4.00\" × 1.96\"", "101.6mm × 50mm");
                case MediaTypeForQL2.QL2_103mmx164mm:
                    return ("4.07\" ×  6.45\"", "103.6mm × 164mm");
                case MediaTypeForQL2.QL2_12mmDia:
                    return ("0.47\" Dia", "12mm Dia");
                case MediaTypeForQL2.QL2_24mmDia:
                    return ("0.94\" Dia", "24mm Dia");
                case MediaTypeForQL2.QL2_12mm:
                    return ("0.47\"", "12mm");
                case MediaTypeForQL2.QL2_29mm:
                    return ("1.14\"", "29mm");
                case MediaTypeForQL2.QL2_38mm:
                    return ("1.49\"", "38mm");
                case MediaTypeForQL2.QL2_50mm:
                    return ("1.96\"", "50mm");
                case MediaTypeForQL2.QL2_54mm:
                    return ("2.12\"", "54mm");
                case MediaTypeForQL2.QL2_62mm:
                    return ("2.44\"", "62mm");
                case MediaTypeForQL2.QL2_90mm:
                    return ("3.54\"", "90mm");
                case MediaTypeForQL2.QL2_103mm:
                    return ("4.07\"", "103.6 mm");
                case MediaTypeForQL2.QL2_12mmx2:
                    return ("0.47\" x 2", "12mm x 2");
                case MediaTypeForQL2.QL2_29mmx2:
                    return ("1.14\" x 2", "29mm x 2");
                case MediaTypeForQL2.QL2_38mmx2:
                    return ("1.49\" x 2", "38mm x 2");
                case MediaTypeForQL2.QL2_50mmx2:
                    return ("1.96\" x 2", "50mm x 2");
                case MediaTypeForQL2.QL2_54mmx2:
                    return ("2.12\" x 2", "54mm x 2");
                case MediaTypeForQL2.QL2_62mmx2:
                    return ("2.44\" x 2", "62mm x 2");
                case MediaTypeForQL2.QL2_90mmx2:
                    return ("3.54\" x 2", "90mm x 2");
                case MediaTypeForQL2.QL2_103mmx2:
                    return ("4.07\" x 2", "103.6mm x 2");
                case MediaTypeForQL2.QL2_12mmx3:
                    return ("0.47\" x 3", "12mm x 3");
                case MediaTypeForQL2.QL2_29mmx3:
                    return ("1.14\" x 3", "29mm x 3");
                case MediaTypeForQL2.QL2_38mmx3:
                    return ("1.49\" x 3", "38mm x 3");
                case MediaTypeForQL2.QL2_50mmx3:
                    return ("1.96\" x 3", "50mm x 3");
                case MediaTypeForQL2.QL2_54mmx3:
                    return ("2.12\" x 3", "54mm x 3");
                case MediaTypeForQL2.QL2_62mmx3:
                    return ("2.44\" x 3", "62mm x 3");
                case MediaTypeForQL2.QL2_90mmx3:
                    return ("3.54\" x 3", "90mm x 3");
                case MediaTypeForQL2.QL2_103mmx3:
                    return ("4.07\" x 3", "103.6mm x 3");
                case MediaTypeForQL2.QL2_12mmx4:
                    return ("0.47\" x 4", "12mm x 4");
                case MediaTypeForQL2.QL2_29mmx4:
                    return ("1.14\" x 4", "29mm x 4");
                case MediaTypeForQL2.QL2_38mmx4:
                    return ("1.49\" x 4", "38mm x 4");
                case MediaTypeForQL2.QL2_50mmx4:
                    return ("1.96\" x 4", "50mm x 4");
                case MediaTypeForQL2.QL2_54mmx4:
                    return ("2.12\" x 4", "54mm x 4");
                case MediaTypeForQL2.QL2_62mmx4:
                    return ("2.44\" x 4", "62mm x 4");
                case MediaTypeForQL2.QL2_90mmx4:
                    return ("3.54\" x 4", "90mm x 4");
                case MediaTypeForQL2.QL2_103mmx4:
                    return ("4.07\" x 4", "103.6mm x 4");
                // The special-purpose media below append their purpose word, such as Price Tag,
                // Wristband, Glasses or Self-Expiring, to both the inch and the millimetre label.
                case MediaTypeForQL2.QL2_57mmx13mm_Price_Tag:
                    return ("2.24\" × 0.51\" Price Tag", "57mm x 13mm Price Tag");
                case MediaTypeForQL2.QL2_25mmx254mm_Wristband:
                    return ("1\" × 10\" Wristband", "25.4mm x 254mm Wristband");
                case MediaTypeForQL2.QL2_30mmx18mm_Glasses:
                    return ("1.18\" × 0.70\" Glasses", "30mm x 18mm Glasses");
                case MediaTypeForQL2.QL2_35mmx21mm_Glasses:
                    return ("1.37\" x 0.82\" Glasses", "35mm x 21mm Glasses");
                case MediaTypeForQL2.QL2_47mmx71mm_Self_Expiring:
                    return ("1.85\" × 2.79\" Self-Expiring", "47mm × 71mm Self-Expiring");
                // Values not listed, including any added to MediaTypeForQL2 later but not handled
                // here, fall through to the empty-string pair.
                default:
                    return ("", "");
            }
        }

        /// <summary>
        /// Works like GetQL2MediaName but for the separate MediaTypeForQL enum, and mostly rounds
        /// inch values more coarsely. For example, 29mm maps to 1.1" here but to 1.14" in the QL2
        /// table. Inch labels for multi-roll entries use ×, while the millimetre side uses x, so
        /// QL_29mmx2 gives ("1.1\" × 2", "29mm x 2").
        /// </summary>
        public static (string size, string size_mm) GetQLMediaName(MediaTypeForQL mediaType)
        {
            switch (mediaType)
            {
                case MediaTypeForQL.QL_17mmx54mm:
                    return ("0.66\" × 2.1\"", "17mm x 54mm");
                case MediaTypeForQL.QL_17mmx87mm:
                    return ("0.66\" × 3.4\"", "17mm x 87mm");
                case MediaTypeForQL.QL_23mmX23mm:
                    return ("0.9\" × 0.9\"", "23mm x 23mm");
                case MediaTypeForQL.QL_29mmx42mm:
                    return ("1.1\" × 1.6\"", "29mm x 42mm");
                case MediaTypeForQL.QL_29mmx90mm:
                    return ("1.1\" × 3.5\"", "29mm x 90mm");
                case MediaTypeForQL.QL_38mmx90mm:
                    return ("1.4\" × 3.5\"", "38mm x 90mm");
                case MediaTypeForQL.QL_39mmx48mm:
                    return ("1.5\" × 1.8\"", "39mm x 48mm");
                case MediaTypeForQL.QL_52mmX29mm:
                    return ("2\" × 1.1\"", "52mm x 29mm");
                case MediaTypeForQL.QL_60mmX86mm:
                    return ("2.3\" × 3.4\"", "60mm x 86mm");
                case MediaTypeForQL.QL_62mmx29mm:
                    return ("2.4\" × 1.1\"", "62mm x 29mm");
                case MediaTypeForQL.QL_62mmx100mm:
                    return ("2.4\" × 3.9\"", "62mm x 100mm");
                case MediaTypeForQL.QL_102mmx51mm:
                    return ("4\" × 2\"", "102mm x 51mm");
                case MediaTypeForQL.QL_102mmx152mm:
                    return ("4\" × 6\"", "102mm x 152mm");
                case MediaTypeForQL.QL_103mmX164mm:
                    return ("4.07\" × 6.4\"", "103mm x 164mm");
                case MediaTypeForQL.QL_12mmDia:
                    return ("0.47\" Dia", "12mm Dia");
                case MediaTypeForQL.QL_24mmDia:
                    return ("0.94\" Dia", "24mm Dia");
                // The 58mm round label appears only in this table; QL2 lists only the 12mm and
                // 24mm diameter sizes.
                case MediaTypeForQL.QL_58mmDia:
                    return ("2.2\" Dia", "58mm Dia");
                case MediaTypeForQL.QL_12mm:
                    return ("0.47\"", "12mm");
                case MediaTypeForQL.QL_29mm:
                    return ("1.1\"", "29mm");
                case MediaTypeForQL.QL_38mm:
                    return ("1.4\"", "38mm");
                case MediaTypeForQL.QL_50mm:
                    return ("1.9\"", "50mm");
                case MediaTypeForQL.QL_54mm:
                    return ("2.1\"", "54mm");
                case MediaTypeForQL.QL_62mm:
                    return ("2.4\"", "62mm");
                case MediaTypeForQL.QL_102mm:
                    return ("4", "102mm");
                case MediaTypeForQL.QL_103mm:
                    return ("4.07\"", "103mm");
                case MediaTypeForQL.QL_12mmx2:
                    return ("0.47\" × 2", "12mm x 2");
                case MediaTypeForQL.QL_29mmx2:
                    return ("1.1\" × 2", "29mm x 2");
                case MediaTypeForQL.QL_38mmx2:
                    return ("1.4\" × 2", "38mm x 2");
                case MediaTypeForQL.QL_50mmx2:
                    return ("1.9\" × 2", "50mm x 2");
                case MediaTypeForQL.QL_54mmx2:
                    return ("2.1\" × 2", "54mm x 2");
                case MediaTypeForQL.QL_62mmx2:
                    return ("2.4\" × 2", "62mm x 2");
                case MediaTypeForQL.QL_102mmx2:
                    return ("4\" × 2", "102mm x 2");
                case MediaTypeForQL.QL_103mmx2:
                    return ("4.07\" × 2", "103mm x 2");
                case MediaTypeForQL.QL_12mmx3:
                    return ("0.47\" × 3", "12mm x 3");
                case MediaTypeForQL.QL_29mmx3:
                    return ("1.1\" × 3", "29mm x 3");
                case MediaTypeForQL.QL_38mmx3:
                    return ("1.4\" × 3", "38mm x 3");
                case MediaTypeForQL.QL_50mmx3:
                    return ("1.9\" × 3", "50mm x 3");
                case MediaTypeForQL.QL_54mmx3:
                    return ("2.1\" × 3", "54mm x 3");
                case MediaTypeForQL.QL_62mmx3:
                    return ("2.4\" × 3", "62mm x 3");
                case MediaTypeForQL.QL_102mmx3:
                    return ("4\" × 3", "102mm x 3");
                case MediaTypeForQL.QL_103mmx3:
                    return ("4.07\" × 3", "103mm x 3");
                case MediaTypeForQL.QL_12mmx4:
                    return ("0.47\" × 4", "12mm x 4");
                case MediaTypeForQL.QL_29mmx4:
                    return ("1.1\" × 4", "29mm x 4");
                case MediaTypeForQL.QL_38mmx4:
                    return ("1.4\" × 4", "38mm x 4");
                case MediaTypeForQL.QL_50mmx4:
                    return ("1.9\" × 4", "50mm x 4");
                case MediaTypeForQL.QL_54mmx4:
                    return ("2.1\" × 4", "54mm x 4");
                case MediaTypeForQL.QL_62mmx4:
                    return ("2.4\" × 4", "62mm x 4");
                case MediaTypeForQL.QL_102mmx4:
                    return ("4\" × 4", "102mm x 4");
                case MediaTypeForQL.QL_103mmx4:
                    return ("4.07\" × 4", "103mm x 4");
                // Any unlisted MediaTypeForQL value returns two empty strings, the same fallback
                // the other three lookups use.
                default:
                    return ("", "");
            }
        }


        /// <summary>
        /// Get paper remaining status
        /// </summary>
        /// <param name="paperRemainingRatio">
        /// Remaining ratio from printer status response.
        /// </param>
        public static MediaStatusType GetPaperRemaining(int paperRemainingRatio)
        {
            // Each unit of the ratio is worth half a percentage point, counting down from 255.
            // Ratio 255 gives 0, 235 gives 10, 155 gives 50, and 55 gives 100. An integer times
            // 0.5 is exact in a double, so the equality and boundary tests below never suffer
            // rounding error.
            double percentage = (255 - paperRemainingRatio) * 0.5;
            // Only ratios from 55 through 255 give a percentage in range. Ratio 54 gives 100.5 and
            // ratio 256 gives -0.5, and both return Unknown before any band is chosen.
            if (percentage < 0 || percentage > 100)
            {
                return MediaStatusType.Unknown;
            }
            // The checks run from the lowest band upward, and each one relies on the earlier
            // returns having removed smaller values; reordering them would move readings into the
            // wrong band. Only ratio 255 reaches Empty.
            if (percentage == 0) return MediaStatusType.Empty;
            // Covers 0.5 through 10 percent, which is ratios 254 down to 235. Each upper bound is
            // inclusive, so ratio 235 (10) is NearEmpty while ratio 234 (10.5) falls through to
            // Low.
            if (percentage <= 10) return MediaStatusType.NearEmpty;
            // Covers 10.5 through 30 percent, which is ratios 234 down to 195.
            if (percentage <= 30) return MediaStatusType.Low;
            // Covers 30.5 through 50 percent, which is ratios 194 down to 155.
            if (percentage <= 50) return MediaStatusType.Half;
            // Everything left is 50.5 through 100 percent, which is ratios 154 down to 55, already
            // bounded by the range check above.
            return MediaStatusType.Full;
        }
        
    }
}
