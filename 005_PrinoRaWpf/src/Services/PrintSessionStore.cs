/*
 * Holds print dialog values that live beyond one dialog: the copy count, and whether per-record
 * copies come from a database column together with its field name. The two column values are
 * always set or reset together.
 */
namespace PrinoRa.Wpf.Services;



/// <summary>

/// 印刷ダイアログを介して生存する運用向け編集値を保持するストアの実装

/// </summary>

public class PrintSessionStore : IPrintSessionStore

{

    public uint? Copies { get; set; }



    public bool IsSetDatabaseColumnChecked { get; private set; }

    public string? SelectedFieldName { get; private set; }



    public void SetDatabaseColumnState(bool isChecked, string? fieldName)

    {

        IsSetDatabaseColumnChecked = isChecked;

        SelectedFieldName = fieldName;

    }



    public void ResetDatabaseColumnState()

    {

        IsSetDatabaseColumnChecked = false;

        SelectedFieldName = null;

    }

}
