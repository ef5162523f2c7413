/*
 * Builds a frozen WPF bitmap of the Windows UAC shield icon. It asks Shell32 for the stock shield
 * icon handle, turns that handle into a BitmapSource and then releases the handle, so each call
 * returns a new image.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace PrinoRa.Wpf.Resources.Controls
{
    ///<summary>
    ///　ボタンに表示するUACシールドを生成するクラス
    ///　ラベルで使用する場合xに相対画像パスを指定し、　Source="{x:Static res:〇〇.GetSecurityIcon}"で使用します。
    ///　下のnameSpaceはラベルの呼び出されるクラスを使用するxaml.csで追記してください。
    ///　xmlns:res="clr-namespace:〇〇.Resources.Controls"
    ///</summary>
    public static class CreateUacShieldImage
    {
        // 定数　フラグ
        public const uint SHGSI_ICON = 0x000000100;
        /// <summary>
        /// The large-icon flag is zero, so passing SHGSI_ICON alone (0x100) returns the large
        /// shield.
        /// </summary>
        public const uint SHGSI_SMALLICON = 0x000000001;
        public const uint SHGSI_LARGEICON = 0x000000000;
        // 対象を指定する
        public const int SIID_SHIELD = 77;   // シールドのマーク

        /// <summary>
        /// Sequential layout with a Unicode charset makes szPath marshal as a fixed buffer of 260
        /// wide characters, which is the layout SHGetStockIconInfo writes into.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHSTOCKICONINFO
        {
            public uint cbSize;
            public IntPtr hIcon;
            public int iSysImageIndex;
            public int iIcon;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        };

        // SHGetStockIconInfo関数
        [DllImport("Shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetStockIconInfo(
            int siid,
            uint uFlags,
            ref SHSTOCKICONINFO psii);

        // DestroyIcon APIの宣言
        [DllImport("User32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        ///<summary>
        /// UACシールドマークを取得
        ///</summary>
        public static BitmapSource GetSecurityIcon()
        {
            SHSTOCKICONINFO psii = new SHSTOCKICONINFO();

            // cbSize must hold the marshaled size of the struct before the call, because the API
            // reads it to know the layout it is filling.
            psii.cbSize = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO));

            // 情報を取得
            var hresult = SHGetStockIconInfo(SIID_SHIELD, SHGSI_ICON, ref psii);

            // A nonzero HRESULT means no icon handle came back, so the code throws instead of
            // converting an empty handle.
            if (hresult != 0)
            {
                // Win32エラー
                throw new Win32Exception(hresult);
            }
            var result = Imaging.CreateBitmapSourceFromHIcon(psii.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            // アイコンのポインタを破棄
            DestroyIcon(psii.hIcon);

            // Freezing makes the bitmap unmodifiable, so it can be shared across threads.
            result.Freeze();

            return result;
        }
    }
}
