using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Linq;
using VLToolServices.Base_de_données;
using VLToolServices.Classes_Statiques_Générales;
using VLToolServicesCommon.Base_de_données;

namespace VLToolServices.Threads
{
    /// <summary>
    /// Runs the grouping clean-up on a background worker, plus a second worker that triggers it
    /// periodically. All state is static and shared by every caller.
    /// </summary>
    public static class ThreadGrouping
    {

        #region ENUM

        /// <summary>
        /// Session statuses of the grouping table, as named by the comments below: closed sessions
        /// are merged, recording and delete ones are skipped.
        /// </summary>
        public enum StatutGrouping
        {
            Recording=1,
            Closed=2,
            ReadyForDelete=3,
        }

        #endregion
        private static BackgroundWorker bw = new BackgroundWorker();
        private static BackgroundWorker bw2 = new BackgroundWorker();
        /// <summary>
        /// Set before the clean-up worker starts and cleared when it ends, so overlapping start
        /// requests do not start a second run.
        /// </summary>
        public static bool threadDemarrer=false;
        /// <summary>
        /// When this is true at the end of a run, it is reset and one more run is requested.
        /// </summary>
        public static bool threadQueue = false;
        /// <summary>
        /// Starts at type initialisation, so the first interval is measured from the first use of
        /// this class.
        /// </summary>
        private static DateTime dtLastExec = DateTime.Now;

        static ThreadGrouping()
        {
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw2.WorkerReportsProgress = true;
            bw2.WorkerSupportsCancellation = true;
            bw2.DoWork += new DoWorkEventHandler(bw_DoWork2);
        }

        #region METHODS

        /// <summary>
        /// Both the worker state and the flag must allow it. Otherwise the request is dropped
        /// silently, with nothing queued here.
        /// </summary>
        public static void startThread()
        {
            if (!bw.IsBusy)
            {
                if (!threadDemarrer)
                {
                    threadDemarrer = true;
                    bw.RunWorkerAsync();
                }

            }
        }


        /// <summary>
        /// Permet de démarrer la thread qui vas vérifier si il y a lieu de vérifier le grouping
        /// </summary>
        public static void startThread2()
        {
            // No flag is kept for this worker; only IsBusy stops a second periodic loop.
            if (!bw2.IsBusy)
            {
                bw2.RunWorkerAsync();
            }
        }

        #endregion


        /// <summary>
        /// Permet de voir si des dossiers ont des surplus d'enregistrement a causes de défaillance technique
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // The comparison ignores case. An unknown DBType runs no check, but the last-run time
            // below is still updated.
            switch (Variables.DBType.ToUpper())
            {
                case "SQLSERVER":
                    CheckGroupingSqlServer();
                    break;
                case "ORACLE":
                    CheckGroupingOracle();
                    break;
                case "ACCESS":
                    CheckGroupingBDAccess();
                    break;
            }

            // Cleared only after the database work returns. Each CheckGrouping method catches its
            // own exceptions, so this line is reached after a failed run as well.
            threadDemarrer = false;
            dtLastExec = DateTime.Now;
        }

        /// <summary>
        /// bw n'est plus occupé ici : une demande reçue pendant le traitement peut démarrer le suivant.
        /// </summary>
        private static void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (threadQueue == true)
            {
                threadQueue = false;
                Log.WriteToTrace("Demarre la thread à partir de la thread dû à la demande reçu pendant le traitement.");
                startThread();
            }
        }


        /// <summary>
        /// Permet de démarrer le processus qui vas vérifier si le grouping ne doit pas être vérifier
        /// selon l'heure de la dernière vérif et du temps a attendre entre deux vérifications
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void bw_DoWork2(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            while (true)
            {
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }
                // Si on est dans les heures ouvrable et qu'il faut effectuer la vérif
                if (dtLastExec.AddMinutes(Variables.TempsAvantVerif).Ticks <= DateTime.Now.Ticks && DateTime.Now.Hour < 22 && DateTime.Now.Hour > 6)
                {
                    Log.WriteToTrace("Vérification automatique de la table grouping");
                    startThread();
                }

                // Sleeps 65 minutes (1000 × 60 × 65 = 3,900,000 ms). Cancellation is only seen
                // after waking, so stopping can take up to that long.
                System.Threading.Thread.Sleep(1000 * 60 * 65);
            }
        }

        /// <summary>
        /// Permet de vérifier la table grouping sur SQL Server
        /// </summary>
        private static void CheckGroupingSqlServer()
        {
            try
            {
                Log.WriteToTrace("Commence la vérification du grouping sur SQL Server");
                int iResults;
                Boolean boolBreak = false;
                // Transaction qu'on vas utliser afin de conserver la cohérence des données dans la base.
                SqlCommand command = new SqlCommand();
                // On effectue la connexion à la base de données SQL Server
                // Connection and transaction are released on every exit: the transaction, disposed
                // first, rolls back what is not committed.
                using SqlConnection sqlConnection = BDSqlServer.ConnectToSqlDatabase();
                // On créé la transaction avec un nom spécifique afin d'être sur de ne pas utiliser un truc que qu'un autre est en train d'utiliser
                using SqlTransaction transaction = sqlConnection.BeginTransaction("SampleTransaction");
                // The keys hold two parts separated by "(&)&&", and part [1] is passed to the
                // database calls. A key without the separator throws, and the catch below only
                // logs it.
                Dictionary<string,string> dictFolderClosed;
                // On initialise un dictionnaire qui vas contenir les dossiersfictif qu'on doit supprimer
                Dictionary<string,string> dictToDelete=new Dictionary<string,string>();

                // Initialisation de l'objet Command
                command.CommandType = System.Data.CommandType.Text;
                // The same command object and transaction are reused by every BDSqlServer call
                // below, so all changes commit or roll back together.
                command.Connection = sqlConnection;
                command.Transaction = transaction;
                Log.WriteToTrace("Les variables pour les requetes SQL sont initialisées");


                // On commence le premier traitement, soit celui de vérifier si il y a des dossier a intégrer
                iResults = BDSqlServer.CheckGrouping();
                // On valide si il y a des lignes a traiter
                if (iResults > 0)
                {
                    // On effectue la suppression des lignes qui sont marqué "delete"
                    iResults = BDSqlServer.DeleteGrouping(ref command);
                    // A negative result means failure. Nothing has been committed: the
                    // function rolls back and leaves before any merge.
                    if (iResults < 0)
                    {
                        // S'il y a problème on quitte la fonction sans rien faire de plus
                        transaction.Rollback();
                        return;
                    }

                    // On recupère la liste des dossier qui on le statut "closed" seulement. Il faut ignorer les sessions qui ont les statut "recording" ou "delete"
                    dictFolderClosed = BDSqlServer.GetDossiersClosed(ref command);
                    // On valide qu'il y a du enregistrement
                    if (dictFolderClosed.Count > 0)
                    {
                        // On commence la boucle pour chaque dossier
                        foreach (KeyValuePair<string, string> pair in dictFolderClosed)
                        {
                            // On met a jour les colonnes parent
                            iResults = BDSqlServer.UpdateGrouping(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value);
                            // Each update must affect exactly one row. Any other count aborts the
                            // whole loop and triggers the rollback.
                            if (iResults != 1)
                            {
                                // S'il il y a une erreur, on arrete tout le processus et on rollback les commandes sql
                                boolBreak = true;
                                break;
                            }
                            // On verifie si le dossier fictif a déjà été ajouté a la liste des dossiers fictif a suprimé
                            // et s'il reste d'autres session dans le dossier fictif
                            if (dictToDelete.Contains(pair) == false && BDSqlServer.DossierFictifStillInUse(ref command, pair.Value) == 0)
                            {
                                // On stock le nom du dossier fictif dans la liste des dossier a supprimer une fois que la boucle est terminé
                                dictToDelete.Add(pair.Key, pair.Value);
                            }
                            else
                            {
                                // Si une erreur est survenue on rollback les requetes
                                if (BDSqlServer.DossierFictifStillInUse(ref command, pair.Value) < 0)
                                {
                                    // s'il il y a un problème, on quitte la boucle for each
                                    boolBreak = true;
                                    break;
                                }

                                // On ajoute les nouveaux enregistrement  (dossiers, annotations, restrictions, dossierex, folder)
                                // Si cet insertions'effectue mal, on arrête le traitement
                                if (BDSqlServer.InsertionDossier(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                    BDSqlServer.InsertionAnnotations(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                    BDSqlServer.InsertionRestriction(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                    BDSqlServer.InsertionDossiersex(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1)
                                {
                                    // All four inserts must each return exactly 1. The || stops at
                                    // the first failure, so the later inserts are not attempted.
                                    boolBreak = true;
                                    break;
                                }
                            }
                        }
                    }

                    // On effectue le ROLLBACK si il y a besoin
                    if (boolBreak)
                    {
                        // Undoes every change made in this run, including the earlier deletion of
                        // rows marked delete.
                        transaction.Rollback();
                        return;
                    }

                    // On met a jour les données dans les tables
                    // On valide qu'il y a des restrictions a relancer
                    if (dictToDelete.Count > 0)
                    {
                        // Runs only after every merge succeeded. Each folder needs all four
                        // updates to return 1, or the whole run is rolled back.
                        foreach (KeyValuePair<string, string> pair in dictToDelete)
                        {
                            // On delete les enregistrements qui sont inutile
                            if (BDSqlServer.UpdateDossiers(ref command , pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                BDSqlServer.UpdateDossiersex(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                BDSqlServer.UpdateAnnotations(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                BDSqlServer.UpdateRestrictions(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1)
                            {
                                boolBreak = true;
                                break;
                            }
                        }
                    }

                    // On effectue le rollback si il y a une erreur
                    if (boolBreak)
                    {
                        // A failure in the removal phase also undoes the merges done above.
                        transaction.Rollback();
                        return;
                    }

                    // On valide les enregistrement vers la base de données
                    transaction.Commit();


                    // On termine le processus
                    transaction.Dispose();
                    sqlConnection.Close();
                    sqlConnection.Dispose();
                    command.Dispose();
                }
                else
                {
                    // CheckGrouping returned 0 or less, so nothing is touched in the database.
                    Log.WriteToTrace("Il n'y a aucun dossier a intégrer");
                }


            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème est survenu avec la thread qui s'occupe de vérifier le grouping", ex.ToString());
            }
        }

        /// <summary>
        /// Permet de vérifier la table grouping sur Oracle
        /// </summary>
        private static void CheckGroupingOracle()
        {
            // Same sequence as the SQL Server version, run on Oracle with ReadCommitted isolation.
            try
            {
                Log.WriteToTrace("Commence la vérification du grouping sur Oracle");
                int iResults;
                Boolean boolBreak = false;
                // On effectue la connexion à la base de données Oracle
                // Connection and transaction are released on every exit, as on SQL Server.
                using OracleConnection oracleConnection = BDOracle.ConnectToOracleDB();
                OracleCommand command = new OracleCommand();
                // ReadCommitted: other sessions do not see these changes until the commit.
                using OracleTransaction transaction = oracleConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                Dictionary<string, string> dictFolderClosed;
                // On initialise un dictionnaire qui vas contenir les dossiersfictif qu'on doit supprimer
                Dictionary<string, string> dictToDelete = new Dictionary<string, string>();

                // Initialisation de l'objet Command
                command.CommandType = System.Data.CommandType.Text;
                command.Connection = oracleConnection;
                command.Transaction = transaction;
                Log.WriteToTrace("Les variables pour les requetes SQL sont initialisées");


                // On commence le premier traitement, soit celui de vérifier si il y a des dossier a intégrer
                iResults = BDOracle.CheckGrouping();
                // On valide si il y a des lignes a traiter
                if (iResults > 0)
                {
                    // On effectue la suppression des lignes qui sont marqué "delete"
                    iResults = BDOracle.DeleteGrouping(ref command);
                    // A negative result from DeleteGrouping is a failure, and the method rolls
                    // back and leaves before any merge.
                    if (iResults < 0)
                    {
                        // S'il y a problème on quitte la fonction sans rien faire de plus
                        transaction.Rollback();
                        return;
                    }

                    // On recupère la liste des dossier qui on le statut "closed" seulement. Il faut ignorer les sessions qui ont les statut "recording" ou "delete"
                    dictFolderClosed = BDOracle.GetDossiersClosed(ref command);
                    // On valide qu'il y a du enregistrement
                    if (dictFolderClosed.Count > 0)
                    {
                        // On commence la boucle pour chaque dossier
                        foreach (KeyValuePair<string, string> pair in dictFolderClosed)
                        {
                            // On met a jour les colonnes parent
                            iResults = BDOracle.UpdateGrouping(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value);
                            // Each grouping update must affect exactly one row, or the whole run
                            // is rolled back.
                            if (iResults != 1)
                            {
                                // S'il il y a une erreur, on arrete tout le processus et on rollback les commandes sql
                                boolBreak = true;
                                break;
                            }
                            // On verifie si le dossier fictif a déjà été ajouté a la liste des dossiers fictif a suprimé
                            // et s'il reste d'autres session dans le dossier fictif
                            if (dictToDelete.Contains(pair) == false && BDOracle.DossierFictifStillInUse(ref command, pair.Value) == 0)
                            {
                                // On stock le nom du dossier fictif dans la liste des dossier a supprimer une fois que la boucle est terminé
                                dictToDelete.Add(pair.Key, pair.Value);
                            }
                            else
                            {
                                // Si une erreur est survenue on rollback les requetes
                                if (BDOracle.DossierFictifStillInUse(ref command, pair.Value) < 0)
                                {
                                    // s'il il y a un problème, on quitte la boucle for each
                                    boolBreak = true;
                                    break;
                                }

                                // On ajoute les nouveaux enregistrement  (dossiers, annotations, restrictions, dossierex, folder)
                                // Si cet insertions'effectue mal, on arrête le traitement
                                if (BDOracle.InsertionDossier(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                    BDOracle.InsertionAnnotations(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                    BDOracle.InsertionRestriction(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                    BDOracle.InsertionDossiersex(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1)
                                {
                                    // The first insert that does not return 1 stops the rest and
                                    // triggers the rollback.
                                    boolBreak = true;
                                    break;
                                }
                            }
                        }
                    }


                    // On effectue le ROLLBACK si il y a besoin
                    if (boolBreak)
                    {
                        // Undoes the deletion and every merge done in this run.
                        transaction.Rollback();
                        return;
                    }

                    // On met a jour les données dans les tables
                    // On valide qu'il y a des restrictions a relancer
                    if (dictToDelete.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> pair in dictToDelete)
                        {
                            // On delete les enregistrements qui sont inutile
                            if (BDOracle.UpdateDossiers(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                BDOracle.UpdateDossiersex(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                BDOracle.UpdateAnnotations(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                BDOracle.UpdateRestrictions(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1)
                            {
                                // Any removal update that does not return 1 rolls back the whole
                                // run.
                                boolBreak = true;
                                break;
                            }
                        }
                    }

                    // On effectue le rollback si il y a une erreur
                    if (boolBreak)
                    {
                        transaction.Rollback();
                        return;
                    }

                    // On valide les enregistrement vers la base de données
                    transaction.Commit();


                    // On termine le processus
                    transaction.Dispose();
                    oracleConnection.Close();
                    oracleConnection.Dispose();
                    command.Dispose();
                }
                else
                {
                    Log.WriteToTrace("Il n'y a aucun dossier a intégrer");
                }

            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème est survenu avec la thread qui s'occupe de vérifier le grouping", ex.ToString());
            }
        }



        /// <summary>
        /// Permet de vérifier la table grouping sur Access
        /// </summary>
        private static void CheckGroupingBDAccess()
        {
            // Same sequence as the other databases, but with no DeleteGrouping step: rows marked
            // delete are not removed on Access.
            try
            {
                Log.WriteToTrace("Commence la vérification du grouping sur MS Access");
                int iResults;
                Boolean boolBreak = false;
                // On effectue la connexion à la base de données MS Access
                // Connection and transaction are released on every exit, as on SQL Server.
                using System.Data.OleDb.OleDbConnection accessConnection = BDAccess.ConnectToMSAccessDatabase();
                System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand();
                // All BDAccess calls share this transaction through the command object.
                using System.Data.OleDb.OleDbTransaction transaction = accessConnection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                Dictionary<string, string> dictFolderClosed;
                // On initialise un dictionnaire qui vas contenir les dossiersfictif qu'on doit supprimer
                Dictionary<string, string> dictToDelete = new Dictionary<string, string>();

                // Initialisation de l'objet Command
                command.CommandType = System.Data.CommandType.Text;
                command.Connection = accessConnection;
                command.Transaction = transaction;
                Log.WriteToTrace("Les variables pour les requetes SQL sont initialisées");


                // On commence le premier traitement, soit celui de vérifier si il y a des dossier a intégrer
                iResults = BDAccess.CheckGrouping();
                // On valide si il y a des lignes a traiter
                if (iResults > 0)
                {

                    // On recupère la liste des dossier qui on le statut "closed" seulement. Il faut ignorer les sessions qui ont les statut "recording" ou "delete"
                    dictFolderClosed = BDAccess.GetDossiersClosed(ref command);
                    // On valide qu'il y a du enregistrement
                    if (dictFolderClosed.Count > 0)
                    {
                        // On commence la boucle pour chaque dossier
                        foreach (KeyValuePair<string, string> pair in dictFolderClosed)
                        {
                            // On met a jour les colonnes parent
                            iResults = BDAccess.UpdateGrouping(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value);
                            // Each grouping update must affect exactly one row, or everything is
                            // rolled back.
                            if (iResults != 1)
                            {
                                // S'il il y a une erreur, on arrete tout le processus et on rollback les commandes sql
                                boolBreak = true;
                                break;
                            }
                            // On verifie si le dossier fictif a déjà été ajouté a la liste des dossiers fictif a suprimé
                            // et s'il reste d'autres session dans le dossier fictif
                            if (dictToDelete.Contains(pair) == false && BDAccess.DossierFictifStillInUse(ref command, pair.Value) == 0)
                            {
                                // On stock le nom du dossier fictif dans la liste des dossier a supprimer une fois que la boucle est terminé
                                dictToDelete.Add(pair.Key, pair.Value);
                            }
                            else
                            {
                                // Si une erreur est survenue on rollback les requetes
                                if (BDAccess.DossierFictifStillInUse(ref command, pair.Value) < 0)
                                {
                                    // s'il il y a un problème, on quitte la boucle for each
                                    boolBreak = true;
                                    break;
                                }

                                // On ajoute les nouveaux enregistrement  (dossiers, annotations, restrictions, dossierex, folder)
                                // Si cet insertions'effectue mal, on arrête le traitement
                                if (BDAccess.InsertionDossier(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                    BDAccess.InsertionAnnotations(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                    BDAccess.InsertionRestriction(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                    BDAccess.InsertionDossiersex(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1)
                                {
                                    boolBreak = true;
                                    break;
                                }
                            }
                        }
                    }


                    // On effectue le ROLLBACK si il y a besoin
                    if (boolBreak)
                    {
                        // Undoes every merge of this run.
                        transaction.Rollback();
                        return;
                    }

                    // On met a jour les données dans les tables
                    // On valide qu'il y a des restrictions a relancer
                    if (dictToDelete.Count > 0)
                    {
                        foreach (KeyValuePair<string, string> pair in dictToDelete)
                        {
                            // On delete les enregistrements qui sont inutile
                            if (BDAccess.UpdateDossiers(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                BDAccess.UpdateDossiersex(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                BDAccess.UpdateAnnotations(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1 ||
                                BDAccess.UpdateRestrictions(ref command, pair.Key.Split(new [] {"(&)&&"}, StringSplitOptions.None)[1], pair.Value) != 1)
                            {
                                boolBreak = true;
                                break;
                            }
                        }
                    }

                    // On effectue le rollback si il y a une erreur
                    if (boolBreak)
                    {
                        transaction.Rollback();
                        return;
                    }

                    // On valide les enregistrement vers la base de données
                    transaction.Commit();


                    // On termine le processus
                    transaction.Dispose();
                    accessConnection.Close();
                    accessConnection.Dispose();
                    command.Dispose();
                }
                else
                {
                    Log.WriteToTrace("Il n'y a aucun dossier a intégrer");
                }

            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème est survenu avec la thread qui s'occupe de vérifier le grouping", ex.ToString());
            }
            finally
            {
                // Runs on every exit path, including the early returns after a rollback and after
                // an exception.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }


        #region DESTRUCTEUR

        /// <summary>
        /// Méthode pour détruire la thread qui vérifie si le grouping doit avoir un nettoyage dans les session.
        /// </summary>
        public static void AbortThread()
        {
            // On check si la thread supporte l'annullation et on stop le processus si tel est le cas
            if (bw.WorkerSupportsCancellation == true)
            {
                // CancelAsync only sets CancellationPending. The clean-up worker never checks it,
                // so a run already in progress goes on to its end.
                bw.CancelAsync();
            }
            if (bw2.WorkerSupportsCancellation == true)
            {
                // The periodic loop only sees this after its current 65-minute sleep.
                bw2.CancelAsync();
            }
        }

        #endregion

    }
}
