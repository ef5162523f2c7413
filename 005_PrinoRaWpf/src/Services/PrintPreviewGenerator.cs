/*
 * Builds print preview rows on a background task by stepping the label document through the
 * records, numbering stamps and cut pages it would print. The entry method stores its arguments in
 * fields that the private methods share. GenerateAllRequiredPrintPreviews picks the database mode.
 * Each record goes through GenerateDatabasePrintPreviews, then GenerateNumberingPrintPreviews per
 * stamp, then GenerateCutPagePrintPreviews per cut rectangle, down to GeneratePrintPreview. Page
 * counts build up in _page. Images stop once it reaches the model's maximum copies, but counting
 * goes on. The record number and numbering steps applied to the document are undone in the finally
 * block.
 */
using LbxViewBase.Wpf.Models;

using LibLbx;

using PrinoRa.Wpf.Model;

using PrinoRa.Wpf.Utils;

using System.Collections.Generic;

using System.Drawing;


using System.Windows.Media.Imaging;



namespace PrinoRa.Wpf.Services;



public class PrintPreviewGenerator : IPrintPreviewGenerator

{

    /// <summary>

    /// ラベル編集内容取扱いクラス

    /// </summary>

    private ILbxObjectHandler _lbxObjectHandler = null!;



    /// <summary>

    /// ラベル編集内容への参照

    /// </summary>

    private ILbx _lbx = null!;



    /// <summary>

    /// プレビュー処理のキャンセル情報の参照

    /// </summary>

    private CancellationToken _ct;



    /// <summary>

    /// 印刷連番設定

    /// </summary>

    private NumberingPrintSettings? _numberingSettings;



    /// <summary>

    /// 差し込み印刷設定

    /// </summary>

    private DatabasePrintSettings? _databaseSettings;



    /// <summary>

    /// カットページ印刷設定

    /// </summary>

    private CutPagePrintSettings? _cutPageSettings;



    /// <summary>
    /// Copies requested in the dialog; each stamp uses this count unless per-record copies come
    /// from a database column.
    /// </summary>
    private uint _copies;



    /// <summary>

    /// 印刷ページ数計算

    /// </summary>

    private int _page;



    /// <summary>

    /// 編集内容のDatabase変更により帳票内容を一時的に変更した印刷設定を、

    /// 各印刷設定後に初期化するために保持するプロパティ。_lbx.DatabaseRecordNo

    /// </summary>

    private int _originalRecordNumber;



    /// <summary>

    /// 内容を変更させた件数

    /// </summary>

    private int _increasedNumber;



    /// <summary>

    /// 最大コピー数

    /// </summary>

    private int _maxCopies;



    /// <summary>

    /// レコードごとの印刷枚数をデータベース列から設定するか

    /// </summary>

    private bool _isSetDatabaseColumnChecked;



    /// <summary>
    /// Raised on the background task, once for each row that produced at least one image.
    /// </summary>
    public event Action<PrintPreviewRow>? PrintPreviewGenerated;

    public event Action<int>? PrintPreviewGenerationCompleted; // _pageを引数に期待、印刷ページ数表示としても利用



    /// <summary>
    /// Each call overwrites the fields above, so a generation in progress and a new one on the same
    /// instance would work on the same state.
    /// </summary>
    public Task GeneratePrintPreviewsAsync(ILbxObjectHandler lbxObjectHandler, CancellationToken ct, bool isSetDatabaseColumnChecked, NumberingPrintSettings? numberingSettings = null, DatabasePrintSettings? databaseSettings = null, CutPagePrintSettings? cutPageSettings = null, uint copies = 1)

    {

        return Task.Run(() =>

        {

            // Cancellation surfaces as OperationCanceledException from
            // ThrowIfCancellationRequested and is swallowed below, so
            // PrintPreviewGenerationCompleted is raised only when generation runs to the end.
            try

            {

                // 個数、印刷設定を変化させるため印刷タスクにおいて以下のプロパティを操作する

                //     _lbx.ObjectsOnPage[0].Numbering.IncreaseCount()

                //     _lbx.DatabaseRecordNo++

                _lbxObjectHandler = lbxObjectHandler;

                _lbx = _lbxObjectHandler.Lbx;



                _ct = ct;



                _numberingSettings = numberingSettings;

                _databaseSettings = databaseSettings;

                _cutPageSettings = cutPageSettings;

                _copies = copies;



                _page = 0;

                // MaxCopies caps how many pages get images. For example, with a maximum of 10 and
                // three stamps of 4 copies on one cut page, the stamps show 4, 4 and 2 copies, and
                // _page still ends at 12.
                _maxCopies = ModelInfoContainer.Get(_lbx.CurrentModelName).MaxCopies;

                _isSetDatabaseColumnChecked = isSetDatabaseColumnChecked;



                GenerateAllRequiredPrintPreviews();



                // 印刷ページ数表示用に通知

                PrintPreviewGenerationCompleted?.Invoke(_page);

            }

            catch (Exception)

            {

                // その他任意の例外は内部でキャッチした上で処理を打ち切る

                return;

            }

            finally

            {

                // キャンセル時の処理

                // 帳票側の設定を元に戻すなど

                if (_databaseSettings != null)

                {

                    // Puts back the record shown before previewing and refreshes the merge and
                    // date fields, so the editor shows its original content again.
                    _lbx.DatabaseRecordNo = _originalRecordNumber;

                    _lbxObjectHandler.UpdateMergeObjectsData();

                    _lbxObjectHandler.UpdateDateTimesData();

                }

                if (_increasedNumber > 0)

                {

                    // Steps the numbering back by every increment still counted; for example,
                    // after three stamps _increasedNumber is 3 and IncreaseNumbering(-3) returns
                    // the counter to where it started.
                    _lbx.IncreaseNumbering(-_increasedNumber);

                    // The field stays on the instance between calls, so it is zeroed to keep the
                    // next generation from undoing steps twice.
                    _increasedNumber = 0;

                }

            }

        });

    }



    private void GenerateAllRequiredPrintPreviews()

    {

        if (_databaseSettings == null)

        {

            // Without merge printing there is a single pass, using the dialog's copy count for
            // each stamp.
            GenerateNumberingPrintPreviews((int)_copies);

        }

        else

        {

            // 現在のレコード番号を記録し、最後に元に戻す処理のため残しておく

            _originalRecordNumber = _lbx.DatabaseRecordNo;



            if (_databaseSettings.Mode == DatabasePrintMode.All)

            {

                GenerateAllDatabasePrintPreviews();

            }

            else if (_databaseSettings.Mode == DatabasePrintMode.Select)

            {

                GenerateSelectDatabasePrintPreviews();

            }

            else // DatabasePrintMode.Range

            {

                GenerateRangeDatabasePrintPreviews();

            }

        }

    }



    /// <summary>

    /// 「すべてのレコード印刷」設定

    /// </summary>

    private void GenerateAllDatabasePrintPreviews()

    {

        var copiesPerRecord = _databaseSettings!.CopiesPerRecord;



        // The loop runs over the table rows and indexes CopiesPerRecord by row, so that array must
        // be at least as long as the table.
        var rowCount = _databaseSettings!.GetTable().Rows.Count;

        for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)

        {

            // 0の場合はスキップする。

            if (copiesPerRecord[rowIndex] == 0)

            {

                // A record with zero copies produces no preview and adds nothing to the page
                // count.
                continue;

            }

            // 1以上の場合はレコード番号を指定して印刷処理行う

            GenerateDatabasePrintPreviews(rowIndex, copiesPerRecord[rowIndex]);

        }

    }



    /// <summary>

    /// 「番号指定印刷」設定

    /// </summary>

    private void GenerateSelectDatabasePrintPreviews()

    {

        var copiesPerRecord = _databaseSettings!.CopiesPerRecord;



        // Select mode walks the whole CopiesPerRecord array; only records with a nonzero entry
        // produce previews.
        var copiesCount = copiesPerRecord.Length;

        for (int record = 0; record < copiesCount; record++)

        {

            // コピー数が0の場合はスキップする。

            if (copiesPerRecord[record] == 0)

            {

                continue;

            }

            // 1以上の場合はレコード番号を指定して印刷処理を行う

            GenerateDatabasePrintPreviews(record, copiesPerRecord[record]);

        }

    }



    /// <summary>

    /// 「範囲指定印刷」設定の処理

    /// </summary>

    private void GenerateRangeDatabasePrintPreviews()

    {

        var copiesPerRecord = _databaseSettings!.CopiesPerRecord;



        // StartIndex and EndIndex are inclusive zero-based row indexes; for example, 2..4 previews
        // rows 2, 3 and 4, shown as record numbers 3 to 5.
        for (int rowIndex = _databaseSettings!.StartIndex; rowIndex <= _databaseSettings.EndIndex; rowIndex++)

        {

            // 0の場合はスキップする。

            if (copiesPerRecord[rowIndex] == 0)

            {

                continue;

            }

            // 1以上の場合はレコード番号を指定して印刷処理行う

            GenerateDatabasePrintPreviews(rowIndex, copiesPerRecord[rowIndex]);

        }

    }



    /// <summary>

    /// 差し込み印刷において、rowIndexで指定されたレコードを用いて印刷を行う

    /// </summary>

    /// <param name="rowIndex">レコードインデックス</param>

    /// <param name="record">そのレコードの印刷枚数</param>

    private void GenerateDatabasePrintPreviews(int rowIndex, int record)

    {

        _ct.ThrowIfCancellationRequested();



        // DatabaseRecordNo is one-based, hence rowIndex + 1. Refreshing the merge and date objects
        // makes the next image show this record.
        _lbx.DatabaseRecordNo = rowIndex + 1;

        _lbxObjectHandler.UpdateMergeObjectsData();

        _lbxObjectHandler.UpdateDateTimesData();



        // When copies come from a database column, this record's own count replaces the dialog's
        // copy count.
        var copiesCount = this._isSetDatabaseColumnChecked ? record : (int)_copies;

        GenerateNumberingPrintPreviews(copiesCount);

    }



    /// <summary>

    /// 1スタンプの印刷物を作成するために必要な印刷枚数分印刷する

    /// </summary>

    private void GenerateNumberingPrintPreviews(int copiesCount)

    {

        if (_numberingSettings == null)

        {

            // With no numbering there is exactly one stamp.
            GenerateCutPagePrintPreviews(copiesCount);

        }

        else

        {

            // 連番設定が前のレコードの影響を受ける設定の時は連番設定を初期化する

            if (_increasedNumber > 0 && _numberingSettings!.IsRestartEachRecord)

            {

                // Stepping back by the total taken so far makes each record start from the
                // original number; for example, after five stamps for one record, the next record
                // starts again at the first value.
                _lbx.IncreaseNumbering(-_increasedNumber);

                _increasedNumber = 0;

            }



            // Each stamp previews all cut pages at the current number, then moves the number on by
            // one and counts the step so it can be undone later.
            for (int stamp = 0; stamp < _numberingSettings!.Count; stamp++)

            {

                _ct.ThrowIfCancellationRequested();

                GenerateCutPagePrintPreviews(copiesCount);

                _lbx.IncreaseNumbering(1);

                _increasedNumber++;

            }

        }

    }



    /// <summary>

    /// <para>1スタンプの印刷物を作成するために必要な印刷枚数となる場合はカットページ数分印刷する</para>

    /// </summary>

    private void GenerateCutPagePrintPreviews(int copiesCount)

    {

        // With no cut lines, neither branch below creates a preview and the page count does not
        // grow.
        var cutlines = _lbx.GetCutlineRects(false);



        var previewList = new List<PrintPreviewData>();



        // 最大コピー数に達していない間はプレビューを作成する

        var canMakePreview = _page < _maxCopies;



        // canMakePreview is taken once, before the loop, and passed as forceCreate, so every cut
        // page of a row that starts under the limit gets an image unless its rectangle is empty.
        if (_cutPageSettings == null || _cutPageSettings.Mode == LbxPrintCutPageMode.All)

        {

            foreach (var cutline in cutlines)

            {

                var previewData = GeneratePrintPreview(copiesCount, sheetRect: cutline, forceCreate: canMakePreview);

                if (previewData != null)

                {

                    previewList.Add(previewData);

                }

            }

        }

        else if (_cutPageSettings!.Mode == LbxPrintCutPageMode.Range) // LbxPrintCutPageMode.Range

        {

            // カットページ数分印刷する

            var startIndex = _cutPageSettings.StartIndex;

            var endIndex = _cutPageSettings.EndIndex;

            // EndIndex is capped at the last cut line; for example, range 1..5 with three cut
            // lines previews indexes 1 and 2.
            for (int page = startIndex; page <= Math.Min(endIndex, cutlines.Length - 1); page++)

            {

                var previewData = GeneratePrintPreview(copiesCount, sheetRect: cutlines[page], forceCreate: canMakePreview);

                if (previewData != null)

                {

                    previewList.Add(previewData);

                }

            }

        }



        // One row holds the cut pages of a single stamp; a row with no images is not raised.
        if (previewList.Count > 0)

        {

            var row = new PrintPreviewRow(previewList);

            PrintPreviewGenerated?.Invoke(row);

        }

    }



    /// <summary>

    /// <para>copies分の印刷枚数から1ページのプレビューデータを作成更新する</para>

    /// <para>※ 印刷枚数の制約があり、1ページも印刷しない場合は、プレビューデータを作成しない。_pageを更新する</para>

    /// <para>※ forceCreateがtrueの場合は、制約を超えて印刷しても制約内に収まるようcopiesを上限として作成することを許容する</para>

    /// </summary>

    private PrintPreviewData? GeneratePrintPreview(int copiesCount, Rectangle? sheetRect = null, bool forceCreate = false)

    {

        if (forceCreate || _page < _maxCopies)

        {

            // This is the copy count shown on the preview, limited to what fits under the maximum;
            // for example, a maximum of 10, _page 8 and 4 requested give 2.
            var copies = Math.Min(_maxCopies - _page, copiesCount);

            // Without a given rectangle the first cut line is used. An empty or default rectangle
            // returns null before _page is increased, so that page is not counted.
            Rectangle? rect = sheetRect ?? _lbx.GetCutlineRects(false).FirstOrDefault();

            if (rect == null || rect == default(Rectangle)) return null;

            var previewData = GeneratePrintPreviewData(rect!.Value, copies);



            // 表示可否にかかわらず印刷ページ数を加えて返す

            _page += copiesCount;

            return previewData;

        }

        else

        {

            _page += copiesCount; // 結果通知時に印刷ページ数情報を更新できるように返す

            return null; // 表示を行わない場合はnullを返す

        }

    }



    private PrintPreviewData GeneratePrintPreviewData(Rectangle sheetRect, int copiesCount)

    {

        _ct.ThrowIfCancellationRequested();



        // The printing image passes through MakeGrayscale with the mono flag, then
        // MakeTransparent, each on its own stream that is disposed when the method returns.
        using var stream = _lbx.GetPrintingImage(sheetRect, true);

        using var null_mask_stream = PrinoRa.Wpf.Utils.SaveBitmapUtil.MakeGrayscale(_lbx.IsMonoMode, stream);

        using var transparent_stream = PrinoRa.Wpf.Utils.SaveBitmapUtil.MakeTransparent(null_mask_stream);

        var image = PrinoRa.Wpf.Utils.SaveBitmapUtil.GenerateBitmapPreview(transparent_stream, Rotation.Rotate0, 0);

        // Freezing lets the bitmap made on the background task be used from the UI thread.
        image.Freeze();

        // Label length is the rectangle's height in portrait and its width otherwise.
        var labelLength = _lbx.IsPortrait ? sheetRect.Height : sheetRect.Width;

        return new PrintPreviewData(copiesCount, image, labelLength);

    }

}
