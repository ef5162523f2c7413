/*
 * Pairs an object name with a checked flag; both are set in the constructor and stay writable.
 */
namespace PrinoRa.Wpf.Model;

public class ObjectOrderDetail
{
    public string ObjectName { get; set; }
    public bool IsObjectChecked { get; set; }

    public ObjectOrderDetail(string objectName, bool isObjectChecked)
    {
        ObjectName = objectName;
        IsObjectChecked = isObjectChecked;
    }
}
