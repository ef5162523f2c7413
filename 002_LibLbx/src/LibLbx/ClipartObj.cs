/*
 * Wraps the engine's clipart object and manages the categories a picker shows. Settings live under
 * "Clipart" and "ClipartInternal", and only the first marks the object modified. Categories come
 * from two places: parts listed in the engine's catalogue under "clipart:" keys, and categories
 * the user adds. User categories and their file paths sit in one static dictionary shared by every
 * instance. Lookups try the user categories first and fall back to the catalogue.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security;

namespace LibLbx
{
  /******** ClipartObj **********/
  internal sealed class ClipartObj : PtObj, IClipartObj
  {
    internal lbxcore.IClipartObj clipart;

    /// <summary>Categories the user added, with their files.</summary>
    internal static readonly Dictionary<string, List<string>> userCategories = new Dictionary<string, List<string>>();

    public ClipartObj(lbxcore.IClipartObj clipartObj)
      : base(clipartObj)
    {
      clipart = clipartObj;
    }

    public void SetClipartProperty(ClipartProperty properties)
    {
      clipart.Set("Clipart", properties);
      Modified();
    }

    public ClipartProperty GetClipartProperty() => clipart.Get<ClipartProperty>("Clipart");

    public void SetClipartInternalProperty(ClipartInternalProperty properties)
    {
      clipart.Set("ClipartInternal", properties);
    }

    public ClipartInternalProperty GetClipartInternalProperty() => clipart.Get<ClipartInternalProperty>("ClipartInternal");

    public string[] GetCategoryList(ClipartCategoryMode mode) => GetCategoryList();

    public string[] GetCategoryList()
    {
      // Substring(8) strips the "clipart:" prefix, so the key "clipart:animals" lists as
      // "animals". User categories follow the catalogue's categories.
      return printsdk.Catalogue.Parts.Keys.Where(k => k.StartsWith("clipart:")).Select(k => k.Substring(8)).Concat(userCategories.Keys).ToArray();
    }

    public string GetCategoryFileName(string category, ClipartCategoryMode mode) => category + ".clp";
    public string CategoryFileName => GetCategoryFileName(GetClipartProperty().CategoryName, GetClipartProperty().Mode);
    public int GetMaxIndex(string category, ClipartCategoryMode mode) => GetMaxIndex(category);

    public int GetMaxIndex(string category)
    {
      // Returns the part count less one: a user category with 5 files gives 4, and a name found in
      // neither source counts 0 and gives -1.
      return (userCategories.TryGetValue(category, out var files) ? files.Count : printsdk.Catalogue.Parts.GetValueOrDefault("clipart:" + category)) - 1;
    }

    public bool AddCategory(string category)
    {
      // A name already listed by either source is refused, and TryAdd also refuses a duplicate
      // user name.
      return !GetCategoryList().Contains(category) && userCategories.TryAdd(category, new List<string>());
    }

    public bool RenameCategory(string newCatrgory, string oldCatrgory)
    {
      if (!userCategories.Remove(oldCatrgory, out var files) || GetCategoryList().Contains(newCatrgory)) return false;
      userCategories[newCatrgory] = files;
      return true;
    }

    public bool DeleteCategory(string category) => userCategories.Remove(category);
    public bool IsUserCategory(string category) => userCategories.ContainsKey(category);

    public bool AddFile(string category, string path)
    {
      // Files go only into user categories, and only if the path exists when added; the path is
      // stored as given.
      if (!userCategories.TryGetValue(category, out var files) || !File.Exists(path)) return false;
      files.Add(path);
      return true;
    }

    public bool DeleteFile(string category, int index)
    {
      if (!userCategories.TryGetValue(category, out var files) || index < 0 || index >= files.Count) return false;
      files.RemoveAt(index);
      return true;
    }

    public void DrawPart(IPtCanvas canvas, Rectangle rect, string category, int index, ClipartCategoryMode mode) => DrawPart(canvas, rect, category, index);

    /// <summary>A part is drawn as its box with a mark for its index.</summary>
    public void DrawPart(IPtCanvas canvas, Rectangle rect, string category, int index)
    {
      var c = PtCanvas.Native(canvas);
      c.Frame(rect, clipart.PenColor);
      // The box is split 4 by 4 and the cell for the index is filled. For example, index 6 in an
      // 80×80 box at (0, 0) fills the 20×20 square at (40, 20). From index 16 the pattern repeats.
      c.Fill(new Rectangle(rect.X + rect.Width * (index % 4) / 4, rect.Y + rect.Height * (index / 4 % 4) / 4, rect.Width / 4, rect.Height / 4), clipart.BrushColor);
    }

    public string GetFilePath(string category, int index)
    {
      // A user category gives its stored path, or "" for an index past the end of its list. Any
      // other category gives the category name and "<index>.png" joined as a relative path.
      return userCategories.TryGetValue(category, out var files) ? files.ElementAtOrDefault(index) ?? "" : Path.Combine(category, index + ".png");
    }

    /// <summary>Cliparts start square, as high as they are.</summary>
    public void InitSize()
    {
      // Keeps the top-left corner and the height, so a 120×40 object becomes 40×40.
      MoveTo(new Rectangle(Position.X, Position.Y, Position.Height, Position.Height));
    }
  }
}
