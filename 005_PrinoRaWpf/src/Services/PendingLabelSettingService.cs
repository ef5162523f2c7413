/*
 * Holds at most one pending label setting between a Set and the next Take. Take hands the setting
 * over once, and a second Take returns null.
 */
using PrinoRa.Wpf.Model;



namespace PrinoRa.Wpf.Services;



public class PendingLabelSettingService : IPendingLabelSettingService

{

    private LastEditLabelInfo? _pending;



    public void Set(LastEditLabelInfo info) => _pending = info;



    // 保持している設定を返し、保持内容をクリアする

    public LastEditLabelInfo? Take()

    {

        var info = _pending;

        _pending = null;

        return info;

    }

}
