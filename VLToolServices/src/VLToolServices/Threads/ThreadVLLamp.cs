using System;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using VLLampAPI;
using VLToolServices.Classes_Statiques_Générales;
using Log = VLToolServices.Classes_Statiques_Générales.Log;

namespace VLToolServices.Threads
{
    /// <summary>
    /// Classe qui vas s'occuper d'avertir la lampe de cytato si y a un changement de statut et qui s'occupe aussi
    /// d'effectue une vérification de voxlog client a chaque 15 secondes pour être sûr qu'il est toujours en fonctionnement
    /// </summary>
    public static class ThreadVLLamp
    {

        #region ATTRIBUTS

        //Class qui s'occupe de la création de la thread de fond
        private static VLLight lumiere;
        /// <summary>
        /// Handles one status message per run. Messages that arrive while a run is in progress are
        /// dropped by StartThread.
        /// </summary>
        private static BackgroundWorker bw = new BackgroundWorker();   // Initialise une thread de fond
        private static BackgroundWorker bw2 = new BackgroundWorker();   // deuxième thread afin de vérifier le processus VLCLient
        public static bool threadDemarrer = false;
        /// <summary>
        /// Holds the outcome of the last message, "SUCCESS" or "ERROR". It is shared static state,
        /// overwritten by every run.
        /// </summary>
        public static string answerThread = "";
        /// <summary>
        /// Placeholder value, replaced from IniFile when the lamp is initialised.
        /// </summary>
        private static DateTime LastFileModified = new DateTime(2000, 01, 01);

        #endregion

        static ThreadVLLamp()
        {
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw2.WorkerReportsProgress = true;
            bw2.WorkerSupportsCancellation = true;
            bw2.DoWork += new DoWorkEventHandler(bw_DoWork2);
        }

        #region METHODES

        /// <summary>
        /// The request is ignored if a previous message is still being processed. Nothing is
        /// queued.
        /// </summary>
        public static void StartThread(string content)
        {
            if (!bw.IsBusy)
            {
                if (!threadDemarrer)
                {
                    threadDemarrer = true;
                    bw.RunWorkerAsync(content);
                }

            }
        }

        /// <summary>
        /// Cette thread vas s'occuper d'effectuer une vérification à chaque 15 secondes afin de vérifier 
        /// que le processus VLClient n'a pas disparu du gestionnaire de tâches, si il disparait on éteint
        /// la lampe automatiquement.
        /// </summary>
        public static void StartThread2()
        {
            // Guarded by IsBusy only, so a success on every message does not start a second watch
            // loop.
            if (!bw2.IsBusy)
            {
                Log.WriteToTrace("Démarrage de la thread de vérification de l'application Voxlog Client");
                bw2.RunWorkerAsync();
            }
        }

        #endregion
        /// <summary>
        /// Permet de traiter lamessage reçu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                //On initialise les variables pour l'application
                bool bErreur = false;
                // on sépare le string recu afin d'avoir juste le |xxx|statut, afin d'enlever l'adresse ip qu'on a pas acces de notre coté ici
                string strContent = (string)e.Argument;
                // The status is the first character after the first '|'; for example "x|R" gives
                // 'R'. A message without '|' or with nothing after it throws, which is caught, and
                // answerThread is then "ERROR".
                char cStatut = strContent.Split(new[] { '|' })[1][0];
                // The lamp is created only when absent, that is, on the first message or after a
                // 'C' message or a client shutdown cleared it.
                if (lumiere == null)
                {
                    bErreur = setVariablesApplication();
                }
 
                // Here true means failure, for both setVariablesApplication and the lamp calls.
                // That is why the results of the lamp calls are negated.
                if (bErreur == false)
                {
                    // Traite le cas selon le statut envoyé en argument.
                    
                    Log.WriteToTrace("Statut qu'on mettre la lumière à : " + cStatut);
                    switch (cStatut)
                    {
                        case 'C':
                            // The lamp object is dropped after closing, so the next message
                            // initialises it again.
                            bErreur = !lumiere.closeLight();
                            // On stop la thread qui s'occupe d'écouter si voxlog Client disparait de la liste des processus
                            bw2.CancelAsync();
                            // on destroy la class VLLight
                            lumiere = null;
                            break;
                        case 'L':
                            bErreur = !lumiere.setLightToLog();
                            break;
                        case 'R':
                            bErreur = !lumiere.setLightToRecording();
                            break;
                        case 'P':
                            bErreur = !lumiere.setLightToPause();
                            break;
                        case 'H':
                            bErreur = !lumiere.setLightToHuisClos();
                            break;
                        case 'E':
                        // These statuses count as success without touching the lamp, and they
                        // still start the watch loop.
                        case 'M':
                            // On ne fait rien
                            break;
                        default:
                            Log.WriteToLog("Le statut reçu n'est pas valide", "Statut : " + cStatut + "| Contenu de la thread : " + strContent);
                            // An unknown status is reported as "ERROR".
                            bErreur = true;
                            break;
                    }
                }
                else
                {
                    // Erreur lors de l'initialisation de la lampe
                    Log.WriteToLog("Erreur lors de l'initialisation des variables de l'application", "");
                }

                if (bErreur == true)
                {
                    //Erreur
                    answerThread = "ERROR";
                }
                else
                {
                    answerThread = "SUCCESS";
                    // Called even after 'C'. If the loop cancelled just above has not finished
                    // yet, IsBusy makes this call do nothing.
                    StartThread2();
                }
                Log.WriteToTrace("La réponse à la suite du traitement du statut : " + answerThread);
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème dans le traitement de l'update du statut de la lumière", ex.ToString());
                answerThread = "ERROR";
            }
        }

        /// <summary>
        /// Fin du traitement d'un message : bw n'est plus occupé, le message suivant sera traité.
        /// </summary>
        private static void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            threadDemarrer = false;
        }

        /// <summary>
        /// Cette thread qui vas s'occuper d'effectuer une vérification à chaque 15 secondes afin de vérifier 
        /// que le processus VLClient n'a pas disparu du gestionnaire de tâches, si il disparait on éteint
        /// la lampe automatiquement.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void bw_DoWork2(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                while (true)
                {
                    //On sleep
                    Thread.Sleep(15000);

                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        break;
                    }
                    else
                    {
                        // If the client process is missing, the lamp is closed once and the loop
                        // ends. A later successful message starts it again.
                        if (!isVLClientRunning())
                        {
                            Log.WriteToTrace("Voxlog Client n'est plus en marche, on ferme la lumière");

                            if (lumiere != null)
                            {
                                lumiere.closeLight();
                                lumiere = null;
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de la vérification automatique du processus de Voxlog Client", ex.ToString());
            }
            
        }

        /// <summary>
        /// Permet de vérifier que Voxlog Client.exe est toujours en fonction dans le gestionnaire de tache
        /// </summary>
        /// <returns></returns>
        private static bool isVLClientRunning()
        {
            try
            {
                // The name is given without ".exe". Any process with this name, from any session,
                // counts as running.
                Process[] processes = Process.GetProcessesByName("VLClient");
                if (processes.Length == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de la vérification du processus de VLClient.exe", ex.ToString());
                // If the check fails, the client is treated as not running, so the lamp gets
                // closed.
                return false;
            }
        }

        /// <summary>
        /// Initialise les variables pour la lampe
        /// </summary>
        /// <returns></returns>
        private static bool setVariablesApplication()
        {
            // Returns true on failure and false on success, the same convention as bErreur in
            // bw_DoWork.
            try
            {
                Log.WriteToTrace("Initialise les variables de la lumière");
                bool bInit = true;
                Log.WriteToTrace("Répertoire d'installation du service : " + Assembly.GetExecutingAssembly().Location);

                Log.WriteToTrace("Est-ce qu'on doit initialiserer la lumière ? : " + bInit.ToString());
                // bInit is always true here, so the lamp is always initialised on creation.
                lumiere = new VLLight(bInit);
                if (lumiere.LightSet == false)
                {
                    Log.WriteToTrace("Problème est survenu lors de l'activation de la lamp.");
                    // Dropped, so the next message tries the initialisation again.
                    lumiere = null;
                    return true;
                }
                LastFileModified = IniFile.GetLastTimeFileModified();
                Log.WriteToTrace("Initialisation des variables réussi");
                return false;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème est survenu lors de l'initialisation des variables de l'application", ex.ToString());
                Log.WriteToTrace("Erreur lors du traitement : " + ex.ToString());
                return true;
            }
        }
    }
}
