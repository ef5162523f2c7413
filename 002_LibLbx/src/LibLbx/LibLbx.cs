/*
 * Starts and stops the native library. Every Initialize overload ends in the language-code one,
 * which, under a shared lock, sets up the engine's critical sections once, remembers the language
 * and starts the engine. Uninitialize, under the same lock, waits for pending model-info creation,
 * stops the engine and then destroys the sections.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

#nullable enable
namespace LibLbx
{
    public partial class LibLbx
    {

        /// <summary>
        /// Null until the first Initialize call; Uninitialize does not reset it.
        /// </summary>
        public static string SpecifiedLangCode
        {
            get { return specifiedLangCode; }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Initialize(int lcid, string application)
        {
            return Initialize(lcid, application, "");
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Initialize(string langCode, string application)
        {
            return Initialize(langCode, application, "");
        }

        /// <summary>
        /// Starts the engine with the language of the given locale id, the application name and
        /// the font folder.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Initialize(int lcid, string application, string fontDirectory)
        {
            // The locale id becomes a culture name, e.g. 1033 gives "en-US". An id that .NET does
            // not know makes GetCultureInfo throw before the engine is touched.
            return Initialize(System.Globalization.CultureInfo.GetCultureInfo(lcid).Name, application, fontDirectory);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Initialize(string langCode, string application, string fontDirectory)
        {
            lock (lifecycleLock)
            {
                InitializeAllCriticalSections();
                // Recorded before the engine call, so it holds the new code even when Initialize
                // returns false.
                specifiedLangCode = langCode;
                return liblbx.Initialization.Initialize(langCode, application, fontDirectory);
            }
        }

        /// <summary>
        /// ライブラリリソースを解放する
        /// </summary>
        public static void Uninitialize()
        {
            lock (lifecycleLock)
            {
                // Done first, so that no model-info creation is still running when the engine and
                // its critical sections are torn down.
                WaitForModelInfoCreation();
                liblbx.Initialization.Uninitialize();
                DestroyAllCriticalSections();
            }
        }

        static void InitializeAllCriticalSections()
        {
            // The flag makes repeated Initialize calls set up the sections only once;
            // DestroyAllCriticalSections clears it, so a later Initialize creates them again.
            if (!criticalSectionsInitialized)
            {
                liblbx.Initialization.InitializeCriticalSection_Ipc();
                liblbx.Initialization.InitializeCriticalSection_PrintSdk();
                liblbx.Initialization.InitializeCriticalSection_ModelInfo();
                liblbx.Initialization.InitializeCriticalSection_DataMigration();
                criticalSectionsInitialized = true;
            }
        }

        static void DestroyAllCriticalSections()
        {
            if (criticalSectionsInitialized)
            {
                liblbx.Initialization.DestroyCriticalSection_Ipc();
                liblbx.Initialization.DestroyCriticalSection_PrintSdk();
                liblbx.Initialization.DestroyCriticalSection_ModelInfo();
                liblbx.Initialization.DestroyCriticalSection_DataMigration();
                criticalSectionsInitialized = false;
            }
        }

        static void WaitForModelInfoCreation()
        {
            if (createModelInfosTask != null)
            {
                Task? task = createModelInfosTask;
                // Cleared before waiting, so a second call does not wait again. If the task
                // failed, Wait throws an AggregateException out of Uninitialize before the engine
                // is stopped.
                createModelInfosTask = null;
                task.Wait();
            }
        }

        static string? specifiedLangCode = null;

        static object lifecycleLock = new object();

        static Task? createModelInfosTask = null;

        static bool criticalSectionsInitialized = false;
	}
}
