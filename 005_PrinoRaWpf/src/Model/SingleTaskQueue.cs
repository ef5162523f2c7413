/*
 * Runs asynchronous jobs one after another, cancelling the running job through its token and
 * awaiting its end before starting the next.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PrinoRa.Wpf.Model;

public class SingleTaskQueue : IDisposable
{
  private Task? _task;
  private CancellationTokenSource? _tokenSource;

  public async Task Enqueue(Func<CancellationToken, Task> taskCreator)
  {
    while (_task != null)
    {
      var task = _task;
      _tokenSource?.Cancel();
      try
      {
        await task;
      }
      catch (OperationCanceledException)
      {
      }
      // Another Enqueue may have started a newer task during the await; reset only if not, then
      // loop again.
      if (_task == task)
      {
        Reset();
      }
    }

    _tokenSource = new CancellationTokenSource();
    _task = taskCreator(_tokenSource.Token);
    await _task;
  }

  public void Dispose()
  {
    Reset();
  }


  private void Reset()
  {
    _task = null;
    _tokenSource?.Dispose();
    _tokenSource = null;
  }
}
