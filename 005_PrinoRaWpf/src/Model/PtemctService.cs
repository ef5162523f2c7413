/*
 * Looks up color entries in a fixed in-memory table split into three sections, by either a numeric
 * id or an RGB color. Each public getter fixes the section and forwards to one of two private
 * GetData overloads. These take the first list entry whose id or RGB components match, or null
 * when none does. Ids repeat across sections (1, 4 and 8 appear in all three), so the section
 * chosen by the getter decides which entry an id means. IsSameColor is a separate helper comparing
 * two nullable colors by ARGB value.
 */
using PrinoRa.Wpf.Model;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PrinoRa.Wpf.Model
{
    /// <summary>
    /// Holds no state apart from the read-only table, which is built once and is not modified
    /// anywhere in the class.
    /// </summary>
    public static class PtemctService
    {
        /// <summary>
        /// List order matters for RGB lookups because several entries share a color. In PT_Ink, ids
        /// 8, 240 and 255 are all 0,0,0, so an RGB search for black returns id 8 and never reaches
        /// the Cleaning or Incompatible rows; in PT_Paper, 255,255,255 returns id 1 White. Other
        /// entries differ by a single unit, e.g. Paper Others 255,254,254 and Masking Others
        /// 254,254,254, so changing a component here can shadow or expose another entry. Ids are
        /// unique within each section.
        /// </summary>
        private static readonly Dictionary<PtemctSection, List<PtemctData>> _ptemctDataListDictionary = new()
        {
            [PtemctSection.PT_Ink] =
                [
                    new PtemctData(1, "White", 255, 255, 255, PtemctOption.NoOption, ""),
                    new PtemctData(2, "Others", 0, 0, 1, PtemctOption.Others, ""),
                    new PtemctData(4, "Red", 255, 0, 0, PtemctOption.NoOption, ""),
                    new PtemctData(5, "Blue", 0, 51, 255, PtemctOption.NoOption, ""),
                    new PtemctData(8, "Black", 0, 0, 0, PtemctOption.NoOption, ""),
                    new PtemctData(10, "Gold", 242, 183, 6, PtemctOption.NoOption, ""),
                    new PtemctData(98, "Blue", 18, 70, 136, PtemctOption.NoOption, "Fabric"),
                    new PtemctData(240, "Black", 0, 0, 0, PtemctOption.Incompatible, "Cleaning"),
                    new PtemctData(241, "Black", 0, 1, 0, PtemctOption.NoOption, "Stencil"),
                    new PtemctData(255, "Incompatible", 0, 0, 0, PtemctOption.Incompatible, "")
                ],
            [PtemctSection.PT_Paper] =
                [
                    new PtemctData(1, "White", 255, 255, 255, PtemctOption.NoOption, ""),
                    new PtemctData(2, "Others", 255, 254, 254, PtemctOption.Others, ""),
                    new PtemctData(3, "Clear", 238, 251, 254, PtemctOption.NoOption, ""),
                    new PtemctData(4, "Red", 255, 62, 74, PtemctOption.NoOption, ""),
                    new PtemctData(5, "Blue", 102, 153, 255, PtemctOption.NoOption, ""),
                    new PtemctData(6, "Yellow", 255, 237, 0, PtemctOption.NoOption, ""),
                    new PtemctData(7, "Green", 67, 209, 173, PtemctOption.NoOption, ""),
                    new PtemctData(8, "Black", 0, 0, 0, PtemctOption.NoOption, ""),
                    new PtemctData(9, "Clear", 225, 236, 238, PtemctOption.NoOption, "With White Ink"),
                    new PtemctData(11, "Gold", 178, 141, 18, PtemctOption.NoOption, "Premium"),
                    new PtemctData(12, "Silver", 97, 97, 97, PtemctOption.NoOption, "Premium"),
                    new PtemctData(13, "Others", 254, 255, 254, PtemctOption.Others, "Premium"),
                    new PtemctData(14, "Others", 254, 254, 254, PtemctOption.Others, "Masking"),
                    new PtemctData(15, "Light Blue", 180, 228, 230, PtemctOption.NoOption, "Satin"),
                    new PtemctData(16, "Mint Green", 164, 244, 172, PtemctOption.NoOption, "Satin"),
                    new PtemctData(17, "Silver", 229, 225, 225, PtemctOption.NoOption, "Satin"),
                    new PtemctData(32, "Matte White", 255, 255, 254, PtemctOption.NoOption, ""),
                    new PtemctData(33, "Matte Clear", 238, 251, 253, PtemctOption.NoOption, ""),
                    new PtemctData(34, "Matte Silver", 139, 139, 139, PtemctOption.NoOption, ""),
                    new PtemctData(35, "Satin Gold", 253, 220, 119, PtemctOption.NoOption, ""),
                    new PtemctData(36, "Satin Silver", 138, 139, 139, PtemctOption.NoOption, ""),
                    new PtemctData(37, "Pastel Purple", 197, 180, 227, PtemctOption.NoOption, ""),
                    new PtemctData(48, "Blue", 47, 78, 167, PtemctOption.NoOption, "With White Ink"),
                    new PtemctData(49, "Red", 196, 15, 15, PtemctOption.NoOption, "With White Ink"),
                    new PtemctData(64, "Fluorescent Orange", 255, 97, 0, PtemctOption.NoOption, ""),
                    new PtemctData(65, "Fluorescent Yellow", 215, 232, 22, PtemctOption.NoOption, ""),
                    new PtemctData(80, "Berry Pink", 242, 90, 184, PtemctOption.NoOption, ""),
                    new PtemctData(81, "Light Gray", 195, 195, 195, PtemctOption.NoOption, ""),
                    new PtemctData(82, "Lime Green", 122, 193, 67, PtemctOption.NoOption, ""),
                    new PtemctData(83, "Navy Blue", 44, 52, 71, PtemctOption.NoOption, "Satin"),
                    new PtemctData(84, "Wine Red", 150, 0, 20, PtemctOption.NoOption, "Satin"),
                    new PtemctData(96, "Yellow", 255, 255, 179, PtemctOption.NoOption, "Fabric"),
                    new PtemctData(97, "Pink", 255, 231, 235, PtemctOption.NoOption, ""),
                    new PtemctData(98, "Blue", 186, 219, 255, PtemctOption.NoOption, "Fabric"),
                    new PtemctData(112, "White", 255, 254, 255, PtemctOption.NoOption, "Tube"),
                    new PtemctData(113, "Others", 253, 255, 255, PtemctOption.Others, "Tube"),
                    new PtemctData(128, "White", 254, 255, 255, PtemctOption.NoOption, "Self Laminated"),
                    new PtemctData(144, "White", 254, 254, 255, PtemctOption.NoOption, "Flexible"),
                    new PtemctData(145, "Yellow", 254, 237, 0, PtemctOption.NoOption, "Flexible"),
                    new PtemctData(240, "White", 255, 255, 255, PtemctOption.Incompatible, "Cleaning"),
                    new PtemctData(241, "White", 249, 249, 249, PtemctOption.NoOption, "Stencil"),
                    new PtemctData(255, "Incompatible", 255, 255, 255, PtemctOption.Incompatible, ""),
                    new PtemctData(998, "DNYellow", 255, 255, 0, PtemctOption.NoOption, ""),
                    new PtemctData(999, "Orange", 255, 165, 0, PtemctOption.NoOption, "")
                ],
            [PtemctSection.QL_ObjInk] =
                [
                    new PtemctData(1, "White", 255, 255, 255, PtemctOption.NoOption, ""),
                    new PtemctData(4, "Red", 255, 0, 0, PtemctOption.NoOption, ""),
                    new PtemctData(8, "Black", 0, 0, 0, PtemctOption.NoOption, "")
                ]
        };

        /// <summary>
        /// PT_Ink, RGB から PtemctData を取得
        /// </summary>
        public static PtemctData? GetPtInkData(Color rgb)
            => GetData(PtemctSection.PT_Ink, rgb);

        /// <summary>
        /// PT_Ink, InkColor から PtemctData を取得
        /// </summary>
        public static PtemctData? GetPtInkData(int inkColorId)
            => GetData(PtemctSection.PT_Ink, inkColorId);

        /// <summary>
        /// PT_Paper, RGB から PtemctData を取得
        /// </summary>
        public static PtemctData? GetPtPaperData(Color rgb)
            => GetData(PtemctSection.PT_Paper, rgb);

        /// <summary>
        /// PT_Paper, PaperId から PtemctData を取得
        /// </summary>
        public static PtemctData? GetPtPaperData(int paperColorId)
            => GetData(PtemctSection.PT_Paper, paperColorId);

        /// <summary>
        /// QL_ObjInk, RGB から PtemctData を取得
        /// </summary>
        public static PtemctData? GetQlObjData(Color rgb)
            => GetData(PtemctSection.QL_ObjInk, rgb);

        /// <summary>
        /// QL_ObjInk, ObjectColor から PtemctData を取得
        /// </summary>
        public static PtemctData? GetQlObjData(int objectColorId)
            => GetData(PtemctSection.QL_ObjInk, objectColorId);

        /// <summary>
        /// Compares by packed ARGB integer rather than by Color equality, which in System.Drawing
        /// also compares name and known-color state. So Color.Red and Color.FromArgb(255, 0, 0)
        /// count as the same here.
        /// </summary>
        public static bool IsSameColor(Color? a, Color? b)
        {
            // A null color becomes a null int?, so two nulls compare equal, and one null against
            // any color compares unequal.
            int? aColorInt = a?.ToArgb();
            int? bColorInt = b?.ToArgb();
            // Alpha is part of ToArgb, so colors that differ only in transparency are not the same
            // here, unlike in the RGB table lookup.
            return aColorInt == bColorInt;
        }

        /// <summary>
        /// RGBからセクション内検索
        /// </summary>
        private static PtemctData? GetData(PtemctSection section, Color rgb)
        {
            // Alpha is ignored and the components must match exactly. For example,
            // Color.FromArgb(0, 255, 0, 0) finds PT_Ink id 4 Red, while 254,0,0 finds nothing and
            // returns null. The section must be a key of the table, or the indexer throws
            // KeyNotFoundException.
            return _ptemctDataListDictionary[section].FirstOrDefault(x =>
                x.ColorR == rgb.R
                && x.ColorG == rgb.G
                && x.ColorB == rgb.B
            );
        }

        /// <summary>
        /// inkColorIdからセクション内検索
        /// </summary>
        private static PtemctData? GetData(PtemctSection section, int colorId)
        => _ptemctDataListDictionary[section].FirstOrDefault(x => x.ColorId == colorId);

    }
}
