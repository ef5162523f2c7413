/*
 * Picks the copy count for automatic printing at startup from session and stored values.
 */
using PrinoRa.Wpf.Model.Enums;

namespace PrinoRa.Wpf.Model
{
  /// <summary>
  /// 印刷セッション単発の自動印刷部数の決定，永続化ポリシーを担う
  /// </summary>
  public static class StartupCopiesPolicy
  {
    /// <summary>
    /// セッションでの印刷履歴，初期印刷部数情報から起動時自動印刷部数を決定する
    /// </summary>
    /// <param name="sessionCopies">起動セッションでの印刷部数，ただし0の印刷は部数を数えない</param>
    /// <param name="latestCopies">過去の印刷で指定された部数</param>
    /// <param name="behavior">自動印刷部数を考慮するかどうか</param>
    /// <param name="maxCopies">印刷部数の最大値．大きい値での自動印刷は回避する．</param>
    public static uint Resolve(uint? sessionCopies, uint? latestCopies, StartupCopiesBehavior behavior, uint maxCopies)
    {
      // Session copies of 1 or more win; the last value is used only under RestoreLastValue and
      // when it is at least 1; otherwise 1.
      uint resolved = 1u;
      if(sessionCopies.HasValue && 1 <= sessionCopies.Value)
      {
        resolved = sessionCopies.Value;
      }
      else if(behavior == StartupCopiesBehavior.RestoreLastValue && latestCopies.HasValue && 1u <= latestCopies.Value)
      {
        resolved = latestCopies.Value;
      }
      // A max of 0 counts as 1; e.g. session null, latest 5, RestoreLastValue, max 3 gives 3.
      uint maxValid = maxCopies < 1 ? 1 : maxCopies;
      return resolved <= maxValid ? resolved : maxValid;
    }
  }
}
