/*
 * Finds a named media color by exact RGB match in a fixed table that is split into ink and paper
 * lists. GetMeidaColorName picks the list from isInkColor and returns the name of the first entry
 * whose R, G and B all equal the input's, or null if none does. Alpha is not compared.
 */
using System.Drawing;
using System.Linq;

namespace PrinoRa.Wpf.Model;

public static class MediaColorService
{
    public static string? GetMeidaColorName(Color rgb, bool isInkColor)
    {
        MediaColorType type = isInkColor ? MediaColorType.MediaInk : MediaColorType.MediaPaper;
        // Only exact byte equality counts: on paper (255,165,0) yields "Orange" while (255,165,1)
        // yields null, and (255,0,0) yields "Red" in either list.
        return MediaColorListDictionary[type].FirstOrDefault(x => x.ColorR == rgb.R && x.ColorG == rgb.G && x.ColorB == rgb.B)?.ColorName;
    }

    private static readonly Dictionary<MediaColorType, List<PtemctData>> MediaColorListDictionary = new()
    {
        {
            MediaColorType.MediaInk,
            new()
            {
                new PtemctData(4, "Red", 255, 0, 0, PtemctOption.NoOption, ""),
                new PtemctData(8, "Black", 0, 0, 0, PtemctOption.NoOption, "")
            }
        },
        {
            MediaColorType.MediaPaper,
            new()
            {
                new PtemctData(1, "White", 255, 255, 255, PtemctOption.NoOption, ""),
                new PtemctData(4, "Red", 255, 0, 0, PtemctOption.NoOption, ""),
                new PtemctData(999, "Orange", 255, 165, 0, PtemctOption.NoOption, ""),
                new PtemctData(82, "LimeGreen", 122, 193, 67, PtemctOption.NoOption, ""),
                new PtemctData(37, "PastelPurple", 197, 180, 227, PtemctOption.NoOption, ""),
                new PtemctData(5, "Blue", 102, 153, 255, PtemctOption.NoOption, ""),
                new PtemctData(998, "DNYellow", 255, 255, 0, PtemctOption.NoOption, "")
            }
        }
    };
}
