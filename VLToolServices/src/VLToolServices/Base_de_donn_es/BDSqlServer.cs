/*
 * Moves records replayed into a placeholder folder (the dossier fictif) over to their real folder
 * number, and tracks that work through Grouping.RecordStatus values from
 * ThreadGrouping.StatutGrouping. GetDossiersClosed lists Closed Grouping rows as pairs of real and
 * placeholder numbers. The Update methods rename the placeholder number in place, while the
 * Insertion methods copy the placeholder's rows under the real number. UpdateGrouping moves a pair
 * from Closed to ReadyForDelete, and DeleteGrouping purges those rows. CheckGrouping opens its own
 * connection; every other method reuses a SqlCommand supplied by the caller and overwrites its
 * text and parameters, so the connection and the order of calls belong to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using VLToolServices.Classes_Statiques_Générales;
using VLToolServices.Threads;
//Date de publication	: 2012.05.15
//Version				: 3.4.0.1


namespace VLToolServices.Base_de_données
{
    public static class BDSqlServer
    {
        public static bool CheckingGrouping { get; set; }
        #region Connection to the database

        /// <summary>
        /// Opens a connection from Variables.ConnectionString and hands it back already open, and
        /// the caller then owns it and must close it. If Open throws, the error is logged and null
        /// is returned instead, so callers have to test the result for null before using it.
        /// </summary>
        public static SqlConnection ConnectToSqlDatabase()
        {
            // on cré la connection
            SqlConnection connection = new SqlConnection(Variables.ConnectionString);

            try
            {
                connection.Open();

                return connection;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Une erreur s'est produite lors de la connexion à la base de données SQL.", ex.ToString());
                return null;
            }
        }

        #endregion

        //Obtient le nombre d'enregistrements que l'on doit traiter dans la table Grouping
        #region Check for grouping record in the database

        public static int CheckGrouping()
        {
            // Counts Grouping rows tagged with Fieldref 'Group' whose status is anything other
            // than Recording, on a connection of its own. It returns that count, -2 if the scalar
            // comes back null, or -1 on any exception. For example, three Closed rows and one
            // Recording row give 3.
            try
            {
                SqlCommand cmd = new SqlCommand();
                Log.WriteToTrace("Vérifie la table Grouping");
                cmd.CommandText = "SELECT Count(*) from Grouping where RecordStatus != @StatutDossier and FIELDREF = @Fieldref";
                // Rows still in Recording are excluded, so only rows that have moved past that
                // state are counted as work to do.
                cmd.Parameters.Add("@StatutDossier", System.Data.SqlDbType.Int).Value = (int)ThreadGrouping.StatutGrouping.Recording;
                cmd.Parameters.Add("@Fieldref", System.Data.SqlDbType.VarChar).Value = "Group";
                cmd.CommandType = System.Data.CommandType.Text;
                // The connection can be null here when opening fails; the command then cannot
                // execute, and the exception this raises is caught by the outer handler, which
                // returns -1.
                SqlConnection connection = ConnectToSqlDatabase();
                cmd.Connection = connection;
                object o;
                try
                {
                    o = cmd.ExecuteScalar();
                }
                finally
                {
                    // The finally block closes the connection even when ExecuteScalar throws, so a
                    // failed count does not leave it open. The null check covers a failed
                    // ConnectToSqlDatabase.
                    if (connection != null)
                        connection.Close();
                }
                cmd.Dispose();
                
                if (o != null)
                {
                    Log.WriteToTrace("Nombre de résultat qu'on doit traiter dans la table : " + Convert.ToInt32(o).ToString());
                    return Convert.ToInt32(o);
                }
                else
                {
                    Log.WriteToTrace("La requête n'a rien retourné.");
                    return -2;           
                }
                

            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de la vérification de la table Grouping", ex.ToString());
                return -1;
            }
        }

        #endregion

        //Vérifie s'il ne reste pas des références au dossier fictif dans la table grouping
        #region Check if the dossierfictif is still in use
        public static int DossierFictifStillInUse(ref SqlCommand cmd, string strDossierFictif)
        {

            // Counts Grouping rows that still point at the placeholder folder and whose status is
            // numerically lower than ReadyForDelete, so the test relies on the numeric ordering of
            // the enum's statuses. It runs on the caller's command and returns the count, where 0
            // means nothing still references the placeholder. It returns -2 on a null scalar and
            // -1 on an exception.
            try
            {
                Log.WriteToTrace("Vérifie si le dossier fictif est encore associé à des enregistrements groupés non intégré");
                cmd.CommandText = "SELECT Count(*) from Grouping where RecordStatus < @StatutDossier and NoDossier = @DossierFictif";
                // The shared command still carries the parameters of whatever last ran on it, and
                // clearing them keeps those leftovers from being sent with this query.
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@StatutDossier", System.Data.SqlDbType.Int).Value = (int)ThreadGrouping.StatutGrouping.ReadyForDelete;
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                
                object o = cmd.ExecuteScalar();

                if (o != null)
                {
                    Log.WriteToTrace("Résultat de la requête : " + Convert.ToInt32(o).ToString());
                    return Convert.ToInt32(o);
                }
                else
                {
                    Log.WriteToTrace("La requête n'a rien retournée.");
                    return -2;
                }
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de la vérification du dossier fictif dans la table Grouping", ex.ToString());
                return -1;
            }
        }
        #endregion


        //Obtient la liste des dossiers "crashés" et qu'on doit intégrer, c'est un dictionnaire(key-nodossier fichier groupé, value-dossier fictif contenant les enregistrements rejoués)
        #region Get all the grouped folder not integrated
        public static Dictionary<string, string> GetDossiersClosed(ref SqlCommand cmd)
        {
            // Builds a map of every Closed 'Group' row. The key is a running counter, the
            // separator (&)&&, and the Value column, which holds the real folder number; the value
            // is the NoDossier column, which holds the placeholder. For example, the rows (F9,
            // A123) and (F9, A124) become 0(&)&&A123 -> F9 and 1(&)&&A124 -> F9. The method
            // returns an empty map when nothing is Closed and null on an exception.
            int count = 0;
            Log.WriteToTrace("Obtient la liste des dossiers qu'on doit intégrer dans la base de données.");
            try
            {
                Dictionary<string, string> DictionaryReturned = new Dictionary<string, string>();
                cmd.CommandText = "Select NoDossier,Value from Grouping where RecordStatus = @RecordClosed and Fieldref = @Fieldref";
                cmd.Parameters.Clear();
                // Only rows in the Closed status are listed; rows in any other status are not
                // returned.
                cmd.Parameters.Add("@RecordClosed", System.Data.SqlDbType.Int).Value = (int)ThreadGrouping.StatutGrouping.Closed;
                cmd.Parameters.Add("@Fieldref", System.Data.SqlDbType.VarChar).Value = "Group";
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // When HasRows is false the dictionary simply stays empty, and the method goes
                    // on to log that there is nothing to integrate.
                    if (reader != null && reader.HasRows == true)
                    {
                        while (reader.Read())
                        {
                            // The counter prefix keeps keys distinct when the same real number
                            // appears on several rows, since Dictionary.Add throws on a duplicate
                            // key. Callers recover the real number by splitting on the separator
                            // and taking index 1.
                            DictionaryReturned.Add(count + "(&)&&" + reader.GetString(1), reader.GetString(0));
                            count++;
                        }
                    }
                }
                if (DictionaryReturned.Count > 0)
                {
                    // Splitting a key such as 3(&)&&A123 on the separator gives ["3", "A123"], so
                    // index 1 is the real folder number that gets logged.
                    foreach (KeyValuePair<string, string> kvp in DictionaryReturned)
                        Log.WriteToTrace("Fichier a intégré : " + kvp.Key.Split(new string[] { "(&)&&" }, StringSplitOptions.None)[1] + "| Fichier fictif : " + kvp.Value);
                }
                else
                {
                    Log.WriteToTrace("Aucun dossier à intégrer");
                }
                return DictionaryReturned;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de l'obtention des dossiers qui sont fermé", ex.ToString());
                return null;
            }
        }
        #endregion


        //Modifie le RecordStatus d'un enregistrement dans la table Grouping afin qu'il soit "Prêt à être supprimé"
        #region Update the grouping Table
        public static int UpdateGrouping(ref SqlCommand cmd, string strNoDossier, string strDossierFictif)
        {
            // Flips one real/placeholder pair from Closed to ReadyForDelete. The RecordStatus =
            // Closed condition means rows that were already moved are not touched again. It
            // returns 1 when at least one row changed, 0 when none matched (for example, a second
            // call with the same pair), and -1 on an exception.
            Log.WriteToTrace("Modifie le statut des enregistrements qu'on a intégrés.");
            try
            {
                int returnValue = 1;
                // In Grouping the NoDossier column holds the placeholder and Value holds the real
                // folder number, the same mapping GetDossiersClosed uses when it builds its
                // dictionary.
                cmd.CommandText = "UPDATE GROUPING SET RecordStatus = @ReadyForDelete where RecordStatus = @Closed and NoDossier = @DossierFictif and Value = @NoDossier";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@ReadyForDelete", System.Data.SqlDbType.Int).Value = (int)ThreadGrouping.StatutGrouping.ReadyForDelete;
                cmd.Parameters.Add("@Closed", System.Data.SqlDbType.Int).Value = (int)ThreadGrouping.StatutGrouping.Closed;
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                cmd.Parameters.Add("@NoDossier", System.Data.SqlDbType.VarChar).Value = strNoDossier;
                if (cmd.ExecuteNonQuery() < 1)
                {
                    Log.WriteToTrace("Problème lors de l'update.");
                    returnValue = 0;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de l'update de la table grouping", ex.ToString());
                return -1;
            }
        }
        #endregion

        //Supprime les enregistrements de la table Grouping qui sont prêt à suppression
        #region Delete the record in the grouping table
        public static int DeleteGrouping(ref SqlCommand cmd)
        {
            // Removes every Grouping row in the ReadyForDelete status, across all folders rather
            // than just one pair. It returns 1 when anything was deleted, 0 when no row was in
            // that status, and -1 on an exception.
            Log.WriteToTrace("Supprime les enregistrements de la table Grouping qui doivent être supprimés.");
            try
            {
                int returnValue = 1;
                // There is no Fieldref filter here, so ReadyForDelete rows with any Fieldref are
                // deleted.
                cmd.CommandText = "DELETE FROM GROUPING WHERE RecordStatus = @ReadyForDelete";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@ReadyForDelete", System.Data.SqlDbType.Int).Value = (int)ThreadGrouping.StatutGrouping.ReadyForDelete;
                if (cmd.ExecuteNonQuery() < 1)
                {
                    returnValue = 0;
                }
                return returnValue;

            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de la suppresion du dossier fictif dans la table grouping", ex.ToString());
                return -1;
            }
        }
        #endregion       

        //Modifie le NoDossier dans la table Dossiers avec celui du dernier dossier qui a été rejoué
        #region Update the folder table
        public static int UpdateDossiers(ref SqlCommand cmd, string strNoDossier, string strDossierFictif)
        {
            // Renames the placeholder folder to the real number in place in the DOSSIERS table.
            // The affected-row count is ignored, so the method returns 1 even when no row carried
            // the placeholder number; only an exception gives -1.
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table DOSSIERS par celui du dernier dossier a intégré");
            try
            {
                cmd.CommandText = "UPDATE DOSSIERS SET NoDossier = @NoDossier WHERE NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@NoDossier", System.Data.SqlDbType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                cmd.ExecuteNonQuery();
                Log.WriteToTrace("Fictif : " + strDossierFictif + "& NoDossier : " + strNoDossier);
                return 1;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de l'update du dossier fictif dans la table Dossiers", ex.ToString());
                return -1;
            }
        }
        #endregion
 

        //Modifie le NoDossier dans la table Dossiersex avec celui du dernier dossier qui a été rejoué
        #region Update the annotation table
        public static int UpdateDossiersex(ref SqlCommand cmd, string strNoDossier, string strDossierFictif)
        {
            // Performs the same in-place rename as UpdateDossiers, applied to the DOSSIERSEX
            // table. It returns 1 whatever number of rows changed, and -1 on an exception.
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table DOSSIERSEX par celui du dernier dossier a intégré");
            try
            {
                cmd.CommandText = "UPDATE DOSSIERSEX SET NoDossier = @NoDossier WHERE NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@NoDossier", System.Data.SqlDbType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                cmd.ExecuteNonQuery();
                Log.WriteToTrace("Fictif : " + strDossierFictif + "& NoDossier : " + strNoDossier);
                return 1;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de l'update du dossier fictif dans la table Dossiersex", ex.ToString());
                return -1;
            }
        }
        //Modifie le NoDossier dans la table Annotations avec celui du dernier dossier qui a été rejoué
        public static int UpdateAnnotations(ref SqlCommand cmd, string strNoDossier, string strDossierFictif)
        {
            // Performs the same in-place rename on the Annotations table, so every annotation
            // filed under the placeholder moves to the real number. It returns 1 whatever number
            // of rows changed, and -1 on an exception.
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table ANNOTATIONS par celui du dernier dossier a intégré");
            try
            {
                cmd.CommandText = "UPDATE Annotations SET NoDossier = @NoDossier WHERE NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@NoDossier", System.Data.SqlDbType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                cmd.ExecuteNonQuery();
                Log.WriteToTrace("Fictif : " + strDossierFictif + "& NoDossier : " + strNoDossier);
                return 1;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de l'update du dossier fictif dans la table Annotations", ex.ToString());
                return -1;
            }
        }

        //Modifie le NoDossier dans la table Restrictions avec celui du dernier dossier qui a été rejoué
        public static int UpdateRestrictions(ref SqlCommand cmd, string strNoDossier, string strDossierFictif)
        {
            // Performs the same in-place rename on the restrictions table. It returns 1 whatever
            // number of rows changed, and -1 on an exception.
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table RESTRICTIONS par celui du dernier dossier a intégré");
            try
            {
                cmd.CommandText = "UPDATE restrictions SET NoDossier = @NoDossier WHERE NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@NoDossier", System.Data.SqlDbType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                cmd.ExecuteNonQuery();
                Log.WriteToTrace("Fictif : " + strDossierFictif + "& NoDossier : " + strNoDossier);
                return 1;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de l'update du dossier fictif dans la table restriction", ex.ToString());
                return -1;
            }
        }

        #endregion


        //Effectue les insertions de l'enregistrement des dossiers groupés dans les différentes tables
        #region Insertion of the folder
        public static int InsertionDossier(ref SqlCommand cmd, string strNoDossier, string strDossierFictif)
        {
            // Copies each DOSSIERS row of the placeholder folder as a new row under the real
            // number, instead of renaming it. All rows are read into memory and the reader is
            // disposed first, because the same command is then reused for the inserts. It returns
            // the affected count of the last insert (normally 1), the initial 1 when the
            // placeholder has no rows, and -1 on an exception. Rows inserted before a failure are
            // not undone here.
            Log.WriteToTrace("Insertion du dossier groupé dans la table DOSSIERS");
            try
            {
                int returnValue = 1;
                List<object[]> ValueFictif = new List<object[]>();
                cmd.CommandText = "SELECT * from Dossiers where NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // GetValues fills the array by column ordinal, so the inserts below depend
                        // on the table's column order rather than on column names.
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        ValueFictif.Add(values);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");
                foreach (object[] objets in ValueFictif)
                {
                    cmd.Parameters.Clear();
                    // Column 0, the placeholder number, is replaced by the real number; columns 1
                    // to 13 are copied by position into the matching parameters.
                    cmd.Parameters.Add("@NoDossier", System.Data.SqlDbType.VarChar).Value = strNoDossier;
                    cmd.Parameters.Add("@LastFileId", System.Data.SqlDbType.SmallInt).Value = objets.GetValue(1);
                    cmd.Parameters.Add("@DateCreated", System.Data.SqlDbType.VarChar).Value = objets.GetValue(2);
                    cmd.Parameters.Add("@TotalTime", System.Data.SqlDbType.Int).Value = objets.GetValue(3);
                    cmd.Parameters.Add("@StartFileId", System.Data.SqlDbType.SmallInt).Value = objets.GetValue(4);
                    cmd.Parameters.Add("@EndFileId", System.Data.SqlDbType.SmallInt).Value = objets.GetValue(5);
                    cmd.Parameters.Add("@StartFilePos", System.Data.SqlDbType.Int).Value = objets.GetValue(6);
                    cmd.Parameters.Add("@EndFilePos", System.Data.SqlDbType.Int).Value = objets.GetValue(7);
                    cmd.Parameters.Add("@Verrou", System.Data.SqlDbType.SmallInt).Value = objets.GetValue(8);
                    cmd.Parameters.Add("@UserName", System.Data.SqlDbType.VarChar).Value = objets.GetValue(9);
                    cmd.Parameters.Add("@StartTime", System.Data.SqlDbType.VarChar).Value = objets.GetValue(10);
                    cmd.Parameters.Add("@EndTime", System.Data.SqlDbType.VarChar).Value = objets.GetValue(11);
                    cmd.Parameters.Add("@NoSalle", System.Data.SqlDbType.VarChar).Value = objets.GetValue(12);
                    cmd.Parameters.Add("@PVDocFile", System.Data.SqlDbType.VarChar).Value = objets.GetValue(13);

                    // In the SYNCLIENT and SYNSERVER configurations, RSyn is written as NULL and
                    // SubId is taken from column 16. Columns 14 and 15 are not among the copied
                    // values.
                    if (Variables.ConfigurationTelmedex == "SYNCLIENT" || Variables.ConfigurationTelmedex == "SYNSERVER")
                    {
                        cmd.CommandText = "Insert into Dossiers values (@NoDossier, @LastFileId, @DateCreated, @TotalTime, @StartFileId, @EndFileId, @StartFilePos, @EndFilePos, @Verrou, @UserName, @StartTime, @EndTime, @NoSalle, @PVDocFile, @RSyn, @SubId)";
                        cmd.Parameters.Add("@RSyn", System.Data.SqlDbType.Int).Value = System.DBNull.Value;
                        cmd.Parameters.Add("@SubId", System.Data.SqlDbType.Int).Value = objets.GetValue(16);
                    }
                    else
                    {
                        cmd.CommandText = "Insert into Dossiers values (@NoDossier, @LastFileId, @DateCreated, @TotalTime, @StartFileId, @EndFileId, @StartFilePos, @EndFilePos, @Verrou, @UserName, @StartTime, @EndTime, @NoSalle, @PVDocFile)";
                    }
                    // Each iteration overwrites returnValue, so only the count from the last
                    // insert is returned.
                    returnValue = cmd.ExecuteNonQuery();
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return returnValue;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table Dossiers", ex.ToString());
                return -1;
            }
        }
        #endregion


        //Effectue les insertions de l'enregistrement des dossiers groupés dans les différentes tables
        #region Insertion of the annotations
        public static int InsertionAnnotations(ref SqlCommand cmd, string strNoDossier, string strDossierFictif)
        {
            // Copies the placeholder's Annotations rows under the real number, using the same
            // read-everything-then-insert pattern and the same return values as InsertionDossier.
            Log.WriteToTrace("Insertion du dossier groupé dans la table ANNOTATIONS");
            try
            {
                int returnValue = 1;
                List<object[]> ValueFictif = new List<object[]>();
                cmd.CommandText = "SELECT * from Annotations where NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        ValueFictif.Add(values);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");
                foreach (object[] objets in ValueFictif)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@NoDossier", System.Data.SqlDbType.VarChar).Value = strNoDossier;
                    // Columns 1 to 11 are copied by ordinal; column 0 is replaced by the real
                    // folder number.
                    cmd.Parameters.Add("@FileId", System.Data.SqlDbType.SmallInt).Value = objets.GetValue(1);
                    cmd.Parameters.Add("@Description", System.Data.SqlDbType.VarChar).Value = objets.GetValue(2);
                    cmd.Parameters.Add("@TagTime", System.Data.SqlDbType.Int).Value = objets.GetValue(3);
                    cmd.Parameters.Add("@DateCreated", System.Data.SqlDbType.VarChar).Value = objets.GetValue(4);
                    cmd.Parameters.Add("@TagHour", System.Data.SqlDbType.DateTime).Value = objets.GetValue(5);
                    cmd.Parameters.Add("@FileName", System.Data.SqlDbType.VarChar).Value = objets.GetValue(6);
                    cmd.Parameters.Add("@StartTime", System.Data.SqlDbType.VarChar).Value = objets.GetValue(7);
                    cmd.Parameters.Add("@DateAnno", System.Data.SqlDbType.VarChar).Value = objets.GetValue(8);
                    cmd.Parameters.Add("@NoSalle", System.Data.SqlDbType.VarChar).Value = objets.GetValue(9);
                    cmd.Parameters.Add("@Modified", System.Data.SqlDbType.SmallInt).Value = objets.GetValue(10);
                    cmd.Parameters.Add("@PVSuite", System.Data.SqlDbType.VarChar).Value = objets.GetValue(11);
                    // In the sync configurations, RSyn is written as NULL and SubId comes from
                    // column 14; columns 12 and 13 are not copied.
                    if (Variables.ConfigurationTelmedex == "SYNCLIENT" || Variables.ConfigurationTelmedex == "SYNSERVER")
                    {
                        cmd.CommandText = "Insert into Annotations values(@NoDossier, @FileId, @Description, @TagTime, @DateCreated, @TagHour, @FileName, @StartTime, @DateAnno, @NoSalle, @Modified, @PVSuite, @RSyn, @SubId)";
                        cmd.Parameters.Add("@RSyn", System.Data.SqlDbType.Int).Value = System.DBNull.Value;
                        cmd.Parameters.Add("@SubId", System.Data.SqlDbType.Int).Value = objets.GetValue(14);
                    }
                    else
                    {
                        cmd.CommandText = "Insert into Annotations values(@NoDossier, @FileId, @Description, @TagTime, @DateCreated, @TagHour, @FileName, @StartTime, @DateAnno, @NoSalle, @Modified, @PVSuite)";
                    }
                    Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                    returnValue = cmd.ExecuteNonQuery();
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table Annotations", ex.ToString());
                return -1;
            }
        }
        #endregion


        //Effectue les insertions de l'enregistrement des dossiers groupés dans les différentes tables
        #region Insertion of the restrictions
        public static int InsertionRestriction(ref SqlCommand cmd, string strNoDossier, string strDossierFictif)
        {
            // Copies the placeholder's Restrictions rows under the real number, using the same
            // pattern and return values as InsertionDossier.
            Log.WriteToTrace("Insertion du dossier groupé dans la table RESTRICTIONS");
            try
            {
                int returnValue = 1;
                List<object[]> ValueFictif = new List<object[]>();
                cmd.CommandText = "SELECT * from Restrictions where NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        ValueFictif.Add(values);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");
                foreach (object[] objets in ValueFictif)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@NoDossier", System.Data.SqlDbType.VarChar).Value = strNoDossier;
                    // Only columns 1 to 3 are copied by ordinal, with column 0 replaced by the
                    // real number.
                    cmd.Parameters.Add("@DateCreated", System.Data.SqlDbType.VarChar).Value = objets.GetValue(1);
                    cmd.Parameters.Add("@StartTime", System.Data.SqlDbType.VarChar).Value = objets.GetValue(2);
                    cmd.Parameters.Add("@UserName", System.Data.SqlDbType.VarChar).Value = objets.GetValue(3);
                    // In the sync configurations, RSyn is written as NULL and SubId comes from
                    // column 6; columns 4 and 5 are not copied.
                    if (Variables.ConfigurationTelmedex == "SYNCLIENT" || Variables.ConfigurationTelmedex == "SYNSERVER")
                    {
                        cmd.CommandText = "Insert into Restrictions values(@NoDossier, @DateCreated, @StartTime, @UserName, @RSyn, @SubId)";
                        cmd.Parameters.Add("@RSyn", System.Data.SqlDbType.Int).Value = System.DBNull.Value;
                        cmd.Parameters.Add("@SubId", System.Data.SqlDbType.Int).Value = objets.GetValue(6);
                    }
                    else
                    {
                        cmd.CommandText = "Insert into Restrictions values(@NoDossier, @DateCreated, @StartTime, @UserName)";
                    }
                    Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                    returnValue = cmd.ExecuteNonQuery();
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table restriction", ex.ToString());
                return -1;
            }
        }
        #endregion


        //Effectue les insertions de l'enregistrement des dossiers groupés dans les différentes tables
        #region Insertion of the dossiersex
        public static int InsertionDossiersex(ref SqlCommand cmd, string strNoDossier, string strDossierFictif)
        {
            // Copies the placeholder's DOSSIERSEX rows under the real number, but only the
            // NoDossier, DateCreated and StartTime columns. It skips any row whose triple already
            // exists under the real number. It returns the last insert's count, 1 when nothing
            // needed inserting, and -1 on an exception.
            Log.WriteToTrace("Insertion du dossier groupé dans la table DOSSIERSEX");
            try
            {
                int returnValue = 1;
                List<object[]> ValueFictif = new List<object[]>();
                cmd.CommandText = "SELECT * from DOSSIERSEX where NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@DossierFictif", System.Data.SqlDbType.VarChar).Value = strDossierFictif;
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        ValueFictif.Add(values);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");
                foreach (object[] objets in ValueFictif)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@NoDossier", System.Data.SqlDbType.VarChar).Value = strNoDossier;
                    cmd.Parameters.Add("@DateCreated", System.Data.SqlDbType.VarChar).Value = objets.GetValue(1);
                    cmd.Parameters.Add("@StartTime", System.Data.SqlDbType.VarChar).Value = objets.GetValue(2);
                    // The existence check reuses the three parameters just added, so the same
                    // values drive both the count and the insert. For example, if the real number
                    // already has a row with the same DateCreated and StartTime, Count(*) is 1 and
                    // no insert runs for that row.
                    cmd.CommandText = "Select Count(*) from DOSSIERSEX WHERE NoDossier = @NoDossier and DateCreated = @DateCreated and StartTime = @StartTime";
                    if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                    {
                        cmd.CommandText = "Insert into DOSSIERSEX(NoDossier,DateCreated,STARTTIME) values(@NoDossier, @DateCreated, @StartTime)";
                        returnValue = cmd.ExecuteNonQuery();
                    }
                    
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return returnValue;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table dossiersex", ex.ToString());
                return -1;
            }
        }
        #endregion      

    }
}
