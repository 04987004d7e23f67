/*
 * Writes timestamped diagnostic entries through System.Diagnostics.Trace into a file listener that
 * is set up on first use. WriteToLog calls SetListener before anything else. SetListener creates a
 * Log folder beside the executing assembly and registers a TextWriterTraceListener named
 * "VLLampListener", recording success in the shared listenerIsSet flag. If a write throws, the
 * listener is removed and the flag cleared so the next call builds a fresh one. Both methods catch
 * every exception, so logging problems never reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
namespace VLLampAPI
{
    public static class Log
    {
        /// <summary>
        /// Static and public, so it is shared by every caller; false makes the next WriteToLog try
        /// to register the listener again.
        /// </summary>
        public static bool listenerIsSet = false;

        public static void WriteToLog(string strInfoSupp, string strErrorCode = "")
        {
            if (SetListener())
            {
                try
                {
                    Trace.WriteLine(DateTime.Now.ToString("dd/MM/yy H:mm:ss : ") + strInfoSupp);
                    if (!string.IsNullOrEmpty(strErrorCode))
                    {
                        Trace.WriteLine(Environment.NewLine + strErrorCode);
                    }
                    Trace.WriteLine(Environment.NewLine + "--------------------------------------------------------------------" + Environment.NewLine);
                    // Flushing after each entry puts it in the file at once instead of leaving it
                    // in the writer's buffer.
                    Trace.Flush();
                }
                catch
                {
                    // Drops the failed listener and forces a new one to be set up on the next call.
                    TraceListener failed = Trace.Listeners["VLLampListener"];
                    Trace.Listeners.Remove(failed);
                    try { failed?.Close(); } catch { }
                    listenerIsSet = false;
                    //ignore les erreurs de log.
                }
            }
        }

        /// <summary>
        /// Returns true once the listener exists. If creating the folder or listener fails, it
        /// returns false and WriteToLog silently drops the entry.
        /// </summary>
        private static bool SetListener()
        {
            if (!listenerIsSet)
            {
                try
                {
                    bool bexists = System.IO.Directory.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Log");
                    if (!bexists)
                        Directory.CreateDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Log");

                    Trace.Listeners.Add(new TextWriterTraceListener(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Log\\VLLamp.log", "VLLampListener"));
                    listenerIsSet = true;
                }
                catch
                {
                    listenerIsSet = false;
                    //ignore les erreurs de log.
                }
            }
            return listenerIsSet;
        }
    }
}
