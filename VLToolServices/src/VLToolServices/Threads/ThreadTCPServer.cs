using System.ComponentModel;
using VLToolServices.Classes_Statiques_Générales;
using VLToolServices.TCPServer;

namespace VLToolServices.Threads
{
    /// <summary>
    /// Hosts the two TCP listeners, grouping and lamp, each on its own background worker.
    /// </summary>
    public static class ThreadTCPServer
    {

        #region ATTRIBUTS

        //Class qui s'occupe de la création de la thread de fond
        private static BackgroundWorker bw = new BackgroundWorker();   // Initialise une thread de fond
        private static BackgroundWorker bw2 = new BackgroundWorker();

        public static bool threadDemarrer = false;
        public static bool threadDemarrer2 = false;

        #endregion

        static ThreadTCPServer()
        {
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw2.WorkerReportsProgress = true;
            bw2.WorkerSupportsCancellation = true;
            bw2.DoWork += new DoWorkEventHandler(bw_DoWork2);
        }



        #region METHODS

        /// <summary>
        /// Démarre les threads des serveurs TCP
        /// </summary>
        public static void startThread()
        {
            // Each listener has its own flag, so calling this again restarts only a listener whose
            // worker has finished.
            if (bw.IsBusy != true)
            {
                if (!threadDemarrer)
                {
                    threadDemarrer = true;
                    bw.RunWorkerAsync();
                }
            }
            if (bw2.IsBusy != true)
            {
                if (!threadDemarrer2)
                {
                    threadDemarrer2 = true;
                    bw2.RunWorkerAsync();
                }
                
            }
        }


        #endregion


        /// <summary>
        /// Permet de démarrer le serveur TCP pour le grouping
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // The flag below is cleared only when StartListening returns, so a second listener
            // cannot be started while this one is still running.
            AsynchronousSocketListenerGrouping.StartListening();
            threadDemarrer = false;
        }

        /// <summary>
        /// Permet de démarrer le serveur TCP pour VLLamp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void bw_DoWork2(object sender, DoWorkEventArgs e)
        {
            // Same pattern for the lamp listener: the flag stays set for as long as StartListening
            // runs.
            AsynchronousSocketListenerVLLamp.StartListening();
            threadDemarrer2 = false;
        }
    }
}
