/*
 * Keeps print-window choices alive across view-model rebuilds: a nullable copy count, plus a
 * database-column flag and field name. The interface exposes the flag and name read-only, and
 * changes them together only through the set and reset methods.
 */
using PrinoRa.Wpf.Model;
namespace PrinoRa.Wpf.Services;

/// <summary>
/// 印刷ウィンドウで印刷設定をした際に、一時的に保存し、必要に応じて変更できるようにしたもの
/// プリンター切り替えや印刷プレビューの再作成でVMが作りなおされても、ユーザーの選択を維持するためのもの
/// </summary>
public interface IPrintSessionStore
{
    uint? Copies { get; set; }

    bool IsSetDatabaseColumnChecked { get; }

    string? SelectedFieldName { get; }

    void SetDatabaseColumnState(bool isChecked, string fieldName);

    void ResetDatabaseColumnState();
}
