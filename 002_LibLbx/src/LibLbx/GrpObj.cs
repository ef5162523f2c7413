namespace LibLbx
{
  /******** GrpObj **********/
  internal sealed class GrpObj : PtObj, IGroupObj
  {
    /// <summary>
    /// Native pointer to the engine's group object.
    /// </summary>
    internal unsafe lbxcore.IGrpObj* group;
  }
}
