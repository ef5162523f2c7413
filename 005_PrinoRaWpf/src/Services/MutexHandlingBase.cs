/*
 * Runs work under a named system mutex whose name each subclass supplies, and builds JSON read and
 * write helpers on it. WaitSignal opens the mutex and waits with no timeout. It runs the action
 * only when ownership is held and releases the mutex in a finally block, so an exception from the
 * action still frees it. ReadJsonFile and WriteJsonFile do all their file access inside that
 * action and turn any failure into null or false.
 */
using System.Threading;



namespace PrinoRa.Wpf.Services

{

    // 排他制御する上でMutexの生成、クローズ(削除)を取り扱うとクラッシュする事象の解消

    public abstract class MutexHandlingBase

    {

        // 各派生クラスで排他制御名を規定する

        protected abstract string MutexName { get; }



        /// <summary>

        /// Mutexを取得できた場合にactionを実行する

        /// </summary>

        /// <param name="action"></param>

        /// <returns></returns>

        protected bool WaitSignal(Action action)

        {

            using (var mutex = new Mutex(false, MutexName))

            {

                bool result = false;

                try

                {

                    // A timeout of -1 means wait indefinitely, so this call blocks until the other
                    // holder releases the mutex.
                    result = mutex.WaitOne(-1, false);

                }

                catch (AbandonedMutexException)

                {

                    // ほかのプロセスがアクセスしたまま放棄

                    //（Mutexが未解放で当プロセスのスマートポインタがデストラクタを呼び出すことによる破棄）

                    result = true;

                }

                catch (Exception)

                {

                    // Any other wait failure reports false, and the action is not run.
                    result = false;

                }



                if (result) // 変数resultがfalseならMutexに対してmutex.WaitOneでセマフォをGetしていない

                {

                    try
                    {
                        action();        // Mutexを介して共有しているメモリに対する処理
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }

                    mutex.Close();

                }

                return result;

            }

        }


        /// <summary>
        /// Reads a JSON settings file while holding the mutex; a missing or unreadable file gives
        /// null.
        /// </summary>
        protected T? ReadJsonFile<T>(string filePath) where T : class
        {
            // Existence is checked before the mutex is taken, so a missing file returns null
            // without waiting.
            if (!System.IO.File.Exists(filePath))
            {
                return null;
            }
            T? value = null;
            // The result of WaitSignal is not checked; if the mutex is not acquired the action
            // never runs and value stays null.
            WaitSignal(() =>
            {
                try
                {
                    value = System.Text.Json.JsonSerializer.Deserialize<T>(System.IO.File.ReadAllText(filePath));
                }
                catch
                {
                    value = null;
                }
            });
            return value;
        }

        /// <summary>
        /// Writes a JSON settings file while holding the mutex; false when it could not be written.
        /// </summary>
        protected bool WriteJsonFile<T>(string filePath, T value)
        {
            var ret = false;
            // If the mutex is not acquired, the action never runs and ret stays false.
            WaitSignal(() =>
            {
                try
                {
                    System.IO.File.WriteAllText(filePath, System.Text.Json.JsonSerializer.Serialize(value));
                    ret = true;
                }
                catch
                {
                    ret = false;
                }
            });
            return ret;
        }

    }

}
