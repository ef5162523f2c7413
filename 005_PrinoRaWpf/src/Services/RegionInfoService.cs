/*
 * Exposes codes for the region configured on the machine, read from RegionInfo.CurrentRegion on
 * each access rather than stored.
 */
using System.Globalization;



namespace PrinoRa.Wpf.Services

{

    // RegionInfoクラス

    // https://learn.microsoft.com/ja-jp/dotnet/api/system.globalization.regioninfo?view=net-7.0

    // カルチャを表す値で、カルチャには国または地域と、使用される言語との両方が含まれます。

    // RegionInfoクラスは、RegionInfo.CurrentRegionプロパティで

    // 使用中のPCに設定されている情報を取得できます。

    public class RegionInfoService : IRegionInfoService

    {

        /// <summary>

        /// 通称使用可能国コード(2文字、大文字)

        /// </summary>

        public string TwoLetterISOLanguageName

        {

            // Returns the current region's two-letter ISO region code in upper case, for example
            // JP.
            get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }

        }



        /// <summary>

        /// 通称使用可能国コード(2文字、大文字)を小文字に変換

        /// </summary>

        public string TwoLetterISOLanguageNameLower

        {

            // Lower-cases the same region code, so JP becomes jp.
            get { return TwoLetterISOLanguageName.ToLower(); }

        }



        /// <summary>

        /// 通称使用可能国コード(3文字、大文字)

        /// </summary>

        public string ThreeLetterWindowsRegionName

        {

            // Returns the three-letter Windows region code for the current region, for example
            // JPN.
            get { return RegionInfo.CurrentRegion.ThreeLetterWindowsRegionName; }

        }

    }

}
