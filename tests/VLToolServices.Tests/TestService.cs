/*
 * Lets tests reach the service as a client would. Start writes a settings file and loads it
 * through SetDBVariables before the listeners run. Send opens one connection per message and
 * returns whatever the server writes back before it closes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using VLToolServices.Classes_Statiques_Générales;
using VLToolServices.Threads;

namespace VLToolServices.Tests
{
    /// <summary>
    /// Starts the service's two listeners once, as OnStart does, and talks to them over TCP.
    /// Everything the stand-in lamp prints is kept in LampOutput.
    /// </summary>
    internal static class TestService
    {
        public const int PortGrouping = 47101, PortVLLamp = 47102;
        public static readonly StringWriter LampOutput = new StringWriter();
        private static bool started;

        static TestService()
        {
            // Synchronized because the service's worker threads write to the console while tests
            // read LampOutput; the static constructor runs before any member is first used.
            Console.SetOut(TextWriter.Synchronized(LampOutput));
        }

        public static void Start(string dbType, string connectionString, string tempsAvantVerif = "60")
        {
            TestSettings.Write(("DBType", dbType), ("ConnectionString", connectionString), ("TempsAvantVerif", tempsAvantVerif),
                ("ConfigurationTelmedex", ""), ("PortGrouping", PortGrouping.ToString()), ("PortVLLamp", PortVLLamp.ToString()));
            if (!SettingApplication.SetDBVariables())
                throw new InvalidOperationException("settings refused");
            // As under mono-service, the service's workers run without the test runner's
            // synchronization context.
            SynchronizationContext.SetSynchronizationContext(null);
            // Settings are rewritten and reloaded on every call, but only the first call starts
            // the listener thread.
            if (started)
                return;
            started = true;
            ThreadTCPServer.startThread();
        }

        public static string Send(int port, string message)
        {
            // Connection failures are retried every 100 ms while the listeners are still coming
            // up; at attempt 50 the filter fails and the SocketException reaches the test.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port))
                    using (NetworkStream stream = client.GetStream())
                    {
                        client.ReceiveTimeout = 30000;
                        // The <EOF> marker ends the request, and ReadToEnd then returns once the
                        // server closes the connection.
                        byte[] bytes = Encoding.UTF8.GetBytes(message + "<EOF>");
                        stream.Write(bytes, 0, bytes.Length);
                        return new StreamReader(stream).ReadToEnd();
                    }
                }
                catch (SocketException) when (attempt < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
