/*
 * Wraps the engine's group object. It moves objects between the list they stand in and the group's
 * children while keeping their stacking order.
 */
using System.Linq;
namespace LibLbx
{
  /******** GrpObj **********/
  internal sealed class GrpObj : PtObj, IGroupObj
  {
    internal lbxcore.IGrpObj group;

    public GrpObj(lbxcore.IGrpObj grpObj)
      : base(grpObj)
    {
      group = grpObj;
    }

    /// <summary>
    /// Takes the objects out of their list into the group, which stands where the frontmost of
    /// them stood.
    /// </summary>
    public bool Group(IPtObj[] objects)
    {
      var members = objects.Select(Native).ToList();
      var list = members.Count > 1 ? lbx.ListOf(members[0]) : null;
      // Needs at least two objects, all in the first one's list, and none of them the group
      // itself.
      if (list == null || members.Any(m => !list.Contains(m) || m == group)) return false;
      var ordered = list.Where(members.Contains).ToList();
      list.Remove(group);
      // This is where the frontmost member stood, less the members removed before it. In [A, B, C,
      // D], grouping B and D gives 3 - 2 + 1 = 2, so [A, C] becomes [A, C, G].
      int index = ordered.Max(list.IndexOf) - ordered.Count + 1;
      list.RemoveAll(members.Contains);
      group.Children.AddRange(ordered);
      list.Insert(index, group);
      group.Fit();
      Modified();
      return true;
    }

    public IPtObj[] UngroupAndDelete()
    {
      var list = lbx.ListOf(group);
      var members = group.Children.ToList();
      int index = list.IndexOf(group);
      list.RemoveAt(index);
      list.InsertRange(index, members);
      group.Children.Clear();
      Modified();
      return Wrap(members, lbx);
    }

    public IPtObj[] GetPtObjects()
    {
      return Wrap(group.Children, lbx);
    }

    public void UpdateSize()
    {
      group.Fit();
    }
  }
}
