using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace LbxViewBase.Wpf.Models
{
  /// <summary>
  /// 追加操作時にイベント発生を抑制するObservableCollectionの派生型クラス
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class ObservableCollectionExtended<T> : ObservableCollection<T>
  {
    /// <summary>
    /// Dispose always sets suppression to false, so nested StopUpdating scopes end together at the
    /// first dispose.
    /// </summary>
    private class SupressNotificationHelper : System.IDisposable
    {
      private readonly ObservableCollectionExtended<T> _collection;
      public SupressNotificationHelper(ObservableCollectionExtended<T> collection)
      {
        _collection = collection;
        _collection.SupressNotification = true;
      }

      public void Dispose()
      {
        _collection.SupressNotification = false;
      }
    }

    /// <summary>
    /// 抑制中に発生しなかったイベントがあるか
    /// </summary>
    private bool _notificationSupressed;
    /// <summary>
    /// イベントの発生を抑制するか
    /// </summary>
    private bool _supressNotification;

    public ObservableCollectionExtended()
    {
    }
    public ObservableCollectionExtended(IEnumerable<T> collection)
      : base(collection)
    {
    }
    public ObservableCollectionExtended(List<T> list)
      : base(list)
    {
    }

    /// <summary>
    /// イベントの発生を抑制するかどうかの設定
    /// true→falseにする時は一括でイベントを発生させる
    /// </summary>
    public virtual bool SupressNotification
    {
      get => _supressNotification;
      set
      {
        _supressNotification = value;
        // A Reset is raised only if a change was swallowed during suppression. Setting false with
        // no changes raises nothing.
        if (_supressNotification == false && _notificationSupressed)
        {
          OnCollectionReset();
          _notificationSupressed = false;
        }
      }
    }

    /// <summary>
    /// イベントの抑止状態に応じたイベント送信メソッド
    /// </summary>
    /// <param name="e"></param>
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      // Swallowed events are not queued. Only a flag is kept, so listeners get a single Reset in
      // place of each item event.
      if (SupressNotification)
      {
        _notificationSupressed = true;
        return;
      }
      base.OnCollectionChanged(e);
    }
    /// <summary>
    /// NotifyCollectionChangedEventArgsのResetアクション付きのイベント送信メソッド
    /// </summary>
    protected void OnCollectionReset()
    {
      OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// OverrideしたItemsを使用してコレクション変更通知なしでコレクション要素を操作するため
    /// Itemsの元設定である、List<T>を返す
    /// </summary>
    protected List<T> RawItems => Items as List<T>;

    /// <summary>
    /// イベント発生を抑制して複数要素を追加
    /// </summary>
    /// <param name="collection"></param>
    public void AddRange(IEnumerable<T> collection)
    {
      // Adding an empty sequence still raises a Reset.
      RawItems.AddRange(collection);
      OnCollectionReset();
    }
    /// <summary>
    /// イベント発生を抑制して複数要素を挿入
    /// </summary>
    /// <param name="index"></param>
    /// <param name="collection"></param>
    public void InsertRange(int index, IEnumerable<T> collection)
    {
      RawItems.InsertRange(index, collection);
      OnCollectionReset();
    }
    /// <summary>
    /// イベント発生を抑制して指定範囲の要素を削除
    /// </summary>
    /// <param name="index">最初に削除する位置</param>
    /// <param name="count">削除する要素数</param>
    public void RemoveRange(int index, int count)
    {
      RawItems.RemoveRange(index, count);
      OnCollectionReset();
    }

    /// <summary>
    /// イベント発生を抑制して複数要素を削除
    /// </summary>
    /// <param name="collection"></param>
    public void RemoveItems(IEnumerable<T> collection)
    {
      foreach (T item in collection)
      {
        // Remove drops only the first equal item, so a value listed once removes one duplicate.
        // Items that are absent are ignored.
        RawItems.Remove(item);
      }
      OnCollectionReset();
    }

    /// <summary>
    /// 全要素を削除し、引数のコレクションをイベント発生を抑制して追加
    /// </summary>
    /// <param name="collection"></param>
    public void ClearAndAddRange(IEnumerable<T> collection)
    {
      RawItems.Clear();
      RawItems.AddRange(collection);
      OnCollectionReset();
    }

    /// <summary>
    /// 全要素を削除し、引数の要素を1つイベント発生を抑制して追加する
    /// </summary>
    /// <param name="item"></param>
    public void ClearAndAdd(T item)
    {
      RawItems.Clear();
      RawItems.Add(item);
      OnCollectionReset();
    }

    /// <summary>
    /// Itemが空の場合は何もしない
    /// </summary>
    protected override void ClearItems()
    {
      // Skips the Reset that Clear would raise on an already empty collection.
      if (RawItems.Count == 0)
      {
        return;
      }
      base.ClearItems();
    }

    public System.IDisposable StopUpdating()
    {
      return new SupressNotificationHelper(this);
    }
  }

  public static class CollectionExtensions
  {
    /// <summary>
    ///   Inserts the elements of a collection into the <see cref="Collection{T}" /> at the specified index.
    /// </summary>
    /// <returns>The same instance of the <see cref="Collection{T}" /> it was called for.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="collection" /> is <see langword="null" />.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="items" /> is <see langword="null" />.</exception>
    public static Collection<T> InsertRange<T>(this Collection<T> collection, int index,
                                               IEnumerable<T> items)
    {
      if (collection == null)
      {
        throw new System.ArgumentNullException(nameof(collection));
      }

      if (items == null)
      {
        throw new System.ArgumentNullException(nameof(items));
      }

      foreach (T item in items)
      {
        collection.Insert(index++, item);
      }

      return collection;
    }
  }
}
