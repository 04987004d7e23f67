/*
 * Runs a Windows service process. Program.Main hands one VLToolServices instance to
 * ServiceBase.Run, and ProjectInstaller, marked RunInstaller, registers that service with the
 * system. The service constructor prepares a custom event log. OnStart reports its state through a
 * native SetServiceStatus call, loads settings through SettingApplication.SetDBVariables, then
 * starts the TCP server thread and the grouping thread. Any failure during start is logged and
 * Stop is requested.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using VLToolServices.Classes_Statiques_Générales;
using VLToolServices.Base_de_données;
using VLToolServices.Threads;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.ComponentModel;

namespace VLToolServices
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            // Defined in the designer part of this class: it adds a ServiceProcessInstaller and a
            // ServiceInstaller that registers the service as VLToolServices with automatic start.
            InitializeComponent();
        }
    }

    public class VLToolServices : ServiceBase, IDisposable
    {
        private EventLog eventLog1;
        private System.ComponentModel.IContainer components = null;

        public VLToolServices()
        {
            // Turns off the base class's automatic start and stop entries; progress is written
            // instead to the custom log through eventLog1.
            AutoLog = false;
            InitializeComponent();
            string eventSourceName = "VLToolServices";
            string logName = "VLToolServicesLog";
            eventLog1 = new EventLog();
            // The source is created only when absent and is mapped to the VLToolServicesLog log;
            // creating an event source requires administrative rights.
            if (!EventLog.SourceExists(eventSourceName))
            {
                EventLog.CreateEventSource(eventSourceName, logName);
            }
            eventLog1.Source = eventSourceName;
            eventLog1.Log = logName;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetServiceStatus(IntPtr handle, ref ServiceStatus serviceStatus);
        public enum ServiceState
        {
            SERVICE_STOPPED = 0x00000001,
            SERVICE_START_PENDING = 0x00000002,
            SERVICE_STOP_PENDING = 0x00000003,
            SERVICE_RUNNING = 0x00000004,
            SERVICE_CONTINUE_PENDING = 0x00000005,
            SERVICE_PAUSE_PENDING = 0x00000006,
            SERVICE_PAUSED = 0x00000007,
        }
        /// <summary>
        /// Mirrors the native SERVICE_STATUS structure passed by ref to SetServiceStatus, so the
        /// field order and 32-bit sizes must not change; the ServiceState values are the Win32
        /// state codes.
        /// </summary>
        public struct ServiceStatus
        {
            public int dwServiceType;
            public ServiceState dwCurrentState;
            public int dwControlsAccepted;
            public int dwWin32ExitCode;
            public int dwServiceSpecificExitCode;
            public int dwCheckPoint;
            public int dwWaitHint;
        };

        protected override void OnStart(string[] args)
        {
            try
            {
                // Update the service state to Start Pending.
                ServiceStatus serviceStatus = new ServiceStatus();
                serviceStatus.dwCurrentState = ServiceState.SERVICE_START_PENDING;
                // Asks the service control manager to wait up to 100000 ms (100 s) for the next
                // status report.
                serviceStatus.dwWaitHint = 100000;
                SetServiceStatus(this.ServiceHandle, ref serviceStatus);
                // Update the service state to Running.
                serviceStatus.dwCurrentState = ServiceState.SERVICE_RUNNING;
                SetServiceStatus(this.ServiceHandle, ref serviceStatus);

                Variables.ModeAutonome = false;

                #region Mode Autonome
              BDSqlServer.CheckingGrouping = false;
                #endregion

                eventLog1.WriteEntry("Lecture de la configuration de Telmedex");
                Log.WriteToTrace("Lecture de la configuration de Telmedex");
                // A false return means the settings could not be read: the problem is logged, Stop
                // is requested, and return skips starting any worker thread.
                if (!SettingApplication.SetDBVariables())
                {
                    Log.WriteToLog("Problème lors de l'obtention des valeurs nécessaire au bon fonctionnement de l'application", "");
                    Stop();
                    return;
                }

                #region Thread TCP Server
                try
                {
                    eventLog1.WriteEntry("Démarre le serveur TCP");
                    // The TCP server thread starts first; if it throws, the grouping thread is
                    // never started and the catch below stops the service.
                    ThreadTCPServer.startThread();
                    Log.WriteToTrace("Démarrage des sockets");
                    eventLog1.WriteEntry("Demarre la thread de verification");
					ThreadGrouping.startThread2();
                    Log.WriteToTrace("Démarrage de la thread qui vérifie la table grouping");
                    eventLog1.WriteEntry("Service Démaré");

                }
                catch (Exception ex)
                {
                    Log.WriteToLog("Erreur lors de l'ouverture du socket pour l'écoute", ex.ToString());
                    Stop();
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Une erreur s'est produite lors du démarrage du service.", ex.ToString());
                Stop();
            }
        }

        protected override void OnStop()
        {
            try
            {
                eventLog1.WriteEntry("In onStop.");

                ServiceStatus serviceStatus = new ServiceStatus();
                serviceStatus.dwCurrentState = ServiceState.SERVICE_STOPPED;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Une erreur s'est produite lors de l'arrêt du service", ex.ToString());
            }
        }

        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ServiceName set here must match serviceInstaller1.ServiceName, the name under which
        /// the service is installed.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "VLToolServices";
        }
    }

    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] { new VLToolServices() };

            // Blocks until the service stops; it works only when the process is launched by the
            // service control manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
