/*
 * Moves records from a placeholder ("fictif") dossier number to a real dossier number in an Access
 * database, using a Grouping table whose RecordStatus values track each step.
 * ConnectToMSAccessDatabase opens the connection, and CheckGrouping uses it on its own to count
 * Closed "Group" rows. The other methods take a caller-owned command by ref. Each sets CommandText
 * and clears Parameters before use, so calls can run in sequence on one command and its
 * connection. Integer results share one scheme: -1 means an exception was caught and logged, and
 * -2 means a scalar query returned null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using VLToolServices.Classes_Statiques_Générales;
using System.Data;
using VLToolServices.Threads;
using Microsoft.Win32;

namespace VLToolServices.Base_de_données
{
    public static class BDAccess
    {
        public static bool CheckingGrouping { get; set; }
        /// <summary>
        /// Returns an open connection, or null if building or opening it throws. The caller owns
        /// the returned connection and must dispose it.
        /// </summary>
        public static OleDbConnection ConnectToMSAccessDatabase()
        {
            try
            {
                OleDbConnection dbConn;
                // A configured string that lacks the Jet password key is not used. Instead, a Jet
                // 4.0 string is built from the ServerPath registry value plus "\CWDB.Mdb". Its
                // "Share Deny None" mode leaves the file open to other processes at the same time.
                if (!Variables.ConnectionString.Contains("Jet OLEDB:Database"))
                {
                    string bufferStringConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Registry.GetValue("HKEY_USERS\\.DEFAULT\\Software\\VLClient\\Config", "ServerPath", -1).ToString() + @"\CWDB.Mdb;Jet OLEDB:Database Password=<password>;Mode= Share Deny None";
                    dbConn = new OleDbConnection(bufferStringConn);
                }
                else
                {
                    dbConn = new OleDbConnection(Variables.ConnectionString);   
                }
                // Opening here means failures such as a missing file or a rejected password land
                // in the catch below, so callers never get a closed connection.
                dbConn.Open();
                return dbConn;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Une erreur s'est produite lors de la connexion à la base de données MS Access.", e.ToString());
                // Callers must test for null: a null connection makes later command execution
                // throw rather than fail quietly.
                return null;
            }
            
        }

        /// <summary>
        /// Returns the number of Grouping rows whose RecordStatus is Closed and whose FIELDREF is
        /// "Group", or -2 if the scalar comes back null, or -1 on any exception. It opens and
        /// disposes its own connection, unlike the ref-command methods below.
        /// </summary>
        public static int CheckGrouping()
        {
            try 
            {
                OleDbCommand cmd = new OleDbCommand();
                Log.WriteToTrace("Vérifie la table Grouping");
                // OleDb binds parameters by position, not by name, so the order of the Add calls
                // below must match the order of the @ placeholders in the SQL.
                cmd.CommandText = "SELECT Count(*) from Grouping where RecordStatus = @StatutDossier and FIELDREF = @Fieldref";
                cmd.Parameters.Add("@StatutDossier", OleDbType.Integer).Value = ThreadGrouping.StatutGrouping.Closed;
                cmd.Parameters.Add("@Fieldref", OleDbType.VarChar).Value = "Group";
                cmd.CommandType = CommandType.Text;
                using OleDbConnection connection = BDAccess.ConnectToMSAccessDatabase();
                cmd.Connection = connection;
                object obj = cmd.ExecuteScalar();
                cmd.Dispose();

                // Count(*) comes back boxed, so Convert.ToInt32 is used both for the trace and for
                // the result.
                if (obj != null)
                {
                    Log.WriteToTrace("Nombre de résultat qu'on doit traiter dans la table : " + Convert.ToInt32(obj).ToString());
                    return Convert.ToInt32(obj);
                }

                else
                {
                    Log.WriteToTrace("La requête n'a rien retourné.");
                    return -2;
                }
            }
            catch (Exception e)
            {
                Log.WriteToLog("Problème lors de la vérification de la table Grouping", e.ToString());
                return -1;
            }
        }
        /// <summary>
        /// Counts Grouping rows still tied to the placeholder number with a status below
        /// ReadyForDelete. A result of 0 means every row for it has reached ReadyForDelete or
        /// beyond. Rows already moved by UpdateGrouping are not counted. The result is -2 for a
        /// null scalar and -1 on an exception.
        /// </summary>
        public static int DossierFictifStillInUse(ref OleDbCommand cmd, string strDossierFictif)
        {
            try
            {
                Log.WriteToTrace("Vérifie si le dossier fictif est encore associé à des enregistrements groupés non intégré");
                cmd.CommandText = "SELECT Count(*) from Grouping where RecordStatus < @StatutDossier and NoDossier = @DossierFictif";
                // The command is shared across calls, so parameters left over from a previous
                // method would shift the positional bindings if they were not cleared.
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@StatutDossier", OleDbType.Integer).Value = ThreadGrouping.StatutGrouping.ReadyForDelete;
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;
                object obj = cmd.ExecuteScalar();

                if (obj != null)
                {
                    Log.WriteToTrace("Résultat de la requête : " + Convert.ToInt32(obj).ToString());
                    return Convert.ToInt32(obj);
                }

                else
                {
                    Log.WriteToTrace("La requête n'a rien retournée.");
                    return -2;
                }
            }
            catch (Exception e)
            {
                Log.WriteToLog("Problème lors de la vérification du dossier fictif dans la table Grouping", e.ToString());
                return -1;
            }
        }
        /// <summary>
        /// Builds a map of every Closed "Group" row: the key carries the row's Value (the real
        /// dossier number) and the value is its NoDossier (the placeholder). The result is an empty
        /// dictionary when there are no rows, and null only when an exception is caught.
        /// </summary>
        public static Dictionary<string, string> GetDossiersClosed(ref OleDbCommand cmd)
        {
            // A running counter keeps keys unique, so two rows with the same Value do not make
            // Dictionary.Add throw.
            int i = 0;
            Log.WriteToTrace("Obtient la liste des dossiers qu'on doit intégrer dans la base de données.");
            try 
            {
                Dictionary<string, string> dicDossiersClosed = new Dictionary<string, string>();
                cmd.CommandText = "Select NoDossier,Value from Grouping where RecordStatus = @RecordClosed and Fieldref = @Fieldref";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@RecordClosed", OleDbType.Integer).Value = ThreadGrouping.StatutGrouping.Closed;
                cmd.Parameters.Add("@Fieldref", OleDbType.VarChar).Value = "Group";
                // The reader is disposed before the logging loop, which frees the shared command
                // for the caller's next statement.
                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    if (dr != null && dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // For example, the third row with Value "A12" and NoDossier "F7"
                            // becomes key "2(&)&&A12" with value "F7". GetString throws on a
                            // DBNull or non-text column, and that sends control to the catch,
                            // which returns null.
                            dicDossiersClosed.Add(i++.ToString() + "(&)&&" + dr.GetString(1), dr.GetString(0));
                        }
                    }
                    
                }
                foreach (KeyValuePair<string,string> kvp in dicDossiersClosed)
                {
                    // Splitting on the "(&)&&" separator strips the counter prefix: index 1 is the
                    // real dossier number that was read from Value.
                    Log.WriteToTrace("Fichier a intégré : " + kvp.Key.Split(new string[] {"(&)&&"}, StringSplitOptions.None)[1] + "| Fichier fictif : " + kvp.Value);
                }
                return dicDossiersClosed;
            }
            
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de l'obtention des dossiers qui sont fermé", e.ToString());
                return null;
            }
        }
        /// <summary>
        /// Marks the Closed Grouping rows that link this placeholder to this real number as
        /// ReadyForDelete. It returns 1 when at least one row changed, 0 when none matched, and -1
        /// on an exception.
        /// </summary>
        public static int UpdateGrouping(ref OleDbCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Modifie le statut des enregistrements qu'on a intégrés.");
            try 
            {
                int retour = 1;
                // The RecordStatus = Closed filter makes a repeated call match nothing, so it
                // returns 0 instead of touching rows a second time.
                cmd.CommandText = "UPDATE GROUPING SET RecordStatus = @ReadyForDelete where RecordStatus = @Closed and NoDossier = @DossierFictif and Value = @NoDossier";
                cmd.Parameters.Clear();
                // The parameter order is SET value first and then the three WHERE values, matching
                // the order of their placeholders in the SQL.
                cmd.Parameters.Add("@ReadyForDelete", OleDbType.Integer).Value = ThreadGrouping.StatutGrouping.ReadyForDelete;
                cmd.Parameters.Add("@Closed", OleDbType.Integer).Value = ThreadGrouping.StatutGrouping.Closed;
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;
                cmd.Parameters.Add("@NoDossier", OleDbType.VarChar).Value = strNoDossier;

                if (cmd.ExecuteNonQuery() < 1)
                {
                    Log.WriteToTrace("Problème lors de l'update.");
                    retour = 0;
                }

                return retour;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de l'update de la table grouping", e.ToString());
                return -1;
            }
        }
        /// <summary>
        /// Deletes every Grouping row at ReadyForDelete, whatever its dossier. It returns 1 if any
        /// row was removed, 0 if none, and -1 on an exception.
        /// </summary>
        public static int DeleteGrouping(ref OleDbCommand cmd)
        {
            Log.WriteToTrace("Supprime les enregistrements de la table Grouping qui doivent être supprimés.");
            try 
            {
                
                int retour = 1;
                cmd.CommandText = "DELETE FROM GROUPING WHERE RecordStatus = @ReadyForDelete";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@ReadyForDelete", OleDbType.Integer).Value = ThreadGrouping.StatutGrouping.ReadyForDelete;
                // Zero rows affected is reported as 0 rather than as an error, because there may
                // simply have been nothing ready to delete.
                if (cmd.ExecuteNonQuery() < 1)
                {
                    retour = 0;
                }

                return retour; 
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de la suppresion du dossier fictif dans la table grouping", e.ToString());
                return -1;
            }
        }


        /// <summary>
        /// Renames the placeholder number to the real one in DOSSIERS in place. The affected-row
        /// count is ignored, so it returns 1 even when no row carried the placeholder, and -1 only
        /// on an exception.
        /// </summary>
        public static int UpdateDossiers(ref OleDbCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table DOSSIERS par celui du dernier dossier a intégré");
            try 
            {
                cmd.CommandText = "UPDATE DOSSIERS SET NoDossier = @NoDossier WHERE NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                // The new number is added first because @NoDossier comes before @DossierFictif in
                // the SQL text.
                cmd.Parameters.Add("@NoDossier", OleDbType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;
                cmd.ExecuteNonQuery();
                Log.WriteToTrace("Fictif : " + strDossierFictif + "& NoDossier : " + strNoDossier);
                return 1;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de l'update du dossier fictif dans la table Dossiers", e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Does the same in-place rename as UpdateDossiers, but on DOSSIERSEX. It returns 1 unless
        /// an exception occurs, whether or not any rows matched.
        /// </summary>
        public static int UpdateDossiersex(ref OleDbCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table DOSSIERSEX par celui du dernier dossier a intégré");
            try
            {
                cmd.CommandText = "UPDATE DOSSIERSEX SET NoDossier = @NoDossier WHERE NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@NoDossier", OleDbType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;
                cmd.ExecuteNonQuery();
                Log.WriteToTrace("Fictif : " + strDossierFictif + "& NoDossier : " + strNoDossier);
                return 1;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de l'update du dossier fictif dans la table Dossiersex", e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Does the same in-place rename on ANNOTATIONS, with the same return values: 1 unless an
        /// exception occurs, then -1.
        /// </summary>
        public static int UpdateAnnotations(ref OleDbCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table ANNOTATIONS par celui du dernier dossier a intégré");
            try 
            {
                cmd.CommandText = "UPDATE ANNOTATIONS SET NoDossier = @NoDossier WHERE NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@NoDossier", OleDbType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;
                cmd.ExecuteNonQuery();
                Log.WriteToTrace("Fictif : " + strDossierFictif + "& NoDossier : " + strNoDossier);
                return 1;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de l'update du dossier fictif dans la table Annotations", e.ToString());
                return -1;
            }
        }
        /// <summary>
        /// Does the same in-place rename on RESTRICTIONS, with the same return values: 1 unless an
        /// exception occurs, then -1.
        /// </summary>
        public static int UpdateRestrictions(ref OleDbCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table RESTRICTIONS par celui du dernier dossier a intégré");
            try
            {
                cmd.CommandText = "UPDATE RESTRICTIONS SET NoDossier = @NoDossier WHERE NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@NoDossier", OleDbType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;
                cmd.ExecuteNonQuery();
                Log.WriteToTrace("Fictif : " + strDossierFictif + "& NoDossier : " + strNoDossier);
                return 1;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Erreur lors de l'update du dossier fictif dans la table restriction", e.ToString());
                return -1;
            }
        }



        /// <summary>
        /// Copies each DOSSIERS row of the placeholder into a new row carrying the real number,
        /// leaving the source rows untouched. It returns the affected count of the last insert, 1
        /// when there was nothing to copy, and -1 on an exception.
        /// </summary>
        public static int InsertionDossier(ref OleDbCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Insertion du dossier groupé dans la table DOSSIERS");
            try 
            {
                int retour = 1;
                // All source rows are buffered first, because the command cannot run the inserts
                // while its reader is still open.
                List<object[]> ls = new List<object[]>();
                cmd.CommandText = "SELECT * from Dossiers where NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        object[] record = new object[dr.FieldCount];
                        dr.GetValues(record);
                        ls.Add(record);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");

                foreach (object[] record in ls)
                {
                    cmd.Parameters.Clear();
                    // Column 0 is replaced by the real number, and indices 1 to 14 are copied by
                    // position. The INSERT lists no columns, so these indices and the placeholder
                    // order must follow the table's physical column order.
                    cmd.Parameters.Add("@NoDossier", OleDbType.VarChar).Value = strNoDossier;
                    cmd.Parameters.Add("@LastFileId", OleDbType.SmallInt).Value = record.GetValue(1);
                    cmd.Parameters.Add("@DateCreated", OleDbType.VarChar).Value = record.GetValue(2);
                    cmd.Parameters.Add("@TotalTime", OleDbType.Integer).Value = record.GetValue(3);
                    cmd.Parameters.Add("@StationID", OleDbType.VarChar).Value = record.GetValue(4);
                    cmd.Parameters.Add("@StartFileId", OleDbType.SmallInt).Value = record.GetValue(5);
                    cmd.Parameters.Add("@EndFileId", OleDbType.SmallInt).Value = record.GetValue(6);
                    cmd.Parameters.Add("@StartFilePos", OleDbType.Integer).Value = record.GetValue(7);
                    cmd.Parameters.Add("@EndFilePos", OleDbType.Integer).Value = record.GetValue(8);
                    cmd.Parameters.Add("@Verrou", OleDbType.SmallInt).Value = record.GetValue(9);
                    cmd.Parameters.Add("@UserName", OleDbType.VarChar).Value = record.GetValue(10);
                    cmd.Parameters.Add("@StartTime", OleDbType.VarChar).Value = record.GetValue(11);
                    cmd.Parameters.Add("@EndTime", OleDbType.VarChar).Value = record.GetValue(12);
                    cmd.Parameters.Add("@NoSalle", OleDbType.VarChar).Value = record.GetValue(13);
                    cmd.Parameters.Add("@PVDocFile", OleDbType.VarChar).Value = record.GetValue(14);
                    // CommandText is set after the parameters; both are read only when
                    // ExecuteNonQuery runs, so the order of these two steps does not matter.
                    cmd.CommandText = "Insert into Dossiers values (@NoDossier, @LastFileId, @DateCreated, @TotalTime, @StationID, @StartFileId, @EndFileId, @StartFilePos, @EndFilePos, @Verrou, @UserName, @StartTime, @EndTime, @NoSalle, @PVDocFile)";
                    // Only the last insert's count is kept, so a failure of an earlier row is not
                    // reflected in the return value.
                    retour = cmd.ExecuteNonQuery();                    
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return retour;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table Dossiers", e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Works like InsertionDossier, but on ANNOTATIONS with thirteen positional columns. Column
        /// 0 is swapped for the real number, it returns the last insert's count or 1 when there
        /// were no source rows, and -1 on an exception.
        /// </summary>
        public static int InsertionAnnotations(ref OleDbCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Insertion du dossier groupé dans la table ANNOTATIONS");
            try
            {
                int retour = 1;
                List<object[]> ls = new List<object[]>();
                cmd.CommandText = "SELECT * from Annotations where NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;

                // The rows are read fully before inserting, for the same open-reader reason as in
                // InsertionDossier.
                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        object[] record = new object[dr.FieldCount];
                        dr.GetValues(record);
                        ls.Add(record);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");

                foreach (object[] record in ls)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@NoDossier", OleDbType.VarChar).Value = strNoDossier;
                    // Index i of the record feeds the (i+1)th placeholder. The OleDbType values
                    // here must be compatible with the actual column types, or the insert throws
                    // and the method returns -1.
                    cmd.Parameters.Add("@FileId", OleDbType.SmallInt).Value = record.GetValue(1);
                    cmd.Parameters.Add("@Description", OleDbType.VarChar).Value = record.GetValue(2);
                    cmd.Parameters.Add("@TagTime", OleDbType.Integer).Value = record.GetValue(3);
                    cmd.Parameters.Add("@DateCreated", OleDbType.VarChar).Value = record.GetValue(4);
                    cmd.Parameters.Add("@StationID", OleDbType.VarChar).Value = record.GetValue(5);
                    cmd.Parameters.Add("@TagHour", OleDbType.Date).Value = record.GetValue(6);
                    cmd.Parameters.Add("@FileName", OleDbType.VarChar).Value = record.GetValue(7);
                    cmd.Parameters.Add("@StartTime", OleDbType.VarChar).Value = record.GetValue(8);
                    cmd.Parameters.Add("@DateAnno", OleDbType.VarChar).Value = record.GetValue(9);
                    cmd.Parameters.Add("@NoSalle", OleDbType.VarChar).Value = record.GetValue(10);
                    cmd.Parameters.Add("@Modified", OleDbType.SmallInt).Value = record.GetValue(11);
                    cmd.Parameters.Add("@PVSuite", OleDbType.VarChar).Value = record.GetValue(12);
                    cmd.CommandText = "Insert into Annotations values(@NoDossier, @FileId, @Description, @TagTime, @DateCreated, @StationID, @TagHour, @FileName, @StartTime, @DateAnno, @NoSalle, @Modified, @PVSuite)";
                    retour = cmd.ExecuteNonQuery();
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return retour;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table Annotations", e.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Works like InsertionDossier, but on RESTRICTIONS with four positional columns: the real
        /// number, then DateCreated, StartTime and UserName copied from indices 1 to 3.
        /// </summary>
        public static int InsertionRestriction(ref OleDbCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Insertion du dossier groupé dans la table RESTRICTIONS");
            try
            {
                int retour = 1;
                List<object[]> ls = new List<object[]>();
                cmd.CommandText = "SELECT * from Restrictions where NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        object[] record = new object[dr.FieldCount];
                        dr.GetValues(record);
                        ls.Add(record);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");

                foreach (object[] record in ls)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@NoDossier", OleDbType.VarChar).Value = strNoDossier;
                    cmd.Parameters.Add("@DateCreated", OleDbType.VarChar).Value = record.GetValue(1);
                    cmd.Parameters.Add("@StartTime", OleDbType.VarChar).Value = record.GetValue(2);
                    cmd.Parameters.Add("@UserName", OleDbType.VarChar).Value = record.GetValue(3);
                    cmd.CommandText = "Insert into Restrictions values(@NoDossier, @DateCreated, @StartTime, @UserName)";
                    retour = cmd.ExecuteNonQuery();
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return retour;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table restriction", e.ToString());
                return -1;
            }
        }
        /// <summary>
        /// Copies DOSSIERSEX rows of the placeholder to the real number, but only the NoDossier,
        /// DateCreated and StartTime columns. A row is skipped when one with the same three values
        /// already exists, so running the method twice adds no duplicates.
        /// </summary>
        public static int InsertionDossiersex(ref OleDbCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Insertion du dossier groupé dans la table DOSSIERSEX");
            try
            {
                int retour = 1;
                List<object[]> ls = new List<object[]>();
                cmd.CommandText = "SELECT * from DOSSIERSEX where NoDossier = @DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("@DossierFictif", OleDbType.VarChar).Value = strDossierFictif;

                using (OleDbDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        object[] record = new object[dr.FieldCount];
                        dr.GetValues(record);
                        ls.Add(record);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");

                foreach (object[] record in ls)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@NoDossier", OleDbType.VarChar).Value = strNoDossier;
                    cmd.Parameters.Add("@DateCreated", OleDbType.VarChar).Value = record.GetValue(1);
                    cmd.Parameters.Add("@StartTime", OleDbType.VarChar).Value = record.GetValue(2);
                    // The existence check reuses the three parameters just added. Both this query
                    // and the INSERT below use them in the same order, so one parameter set serves
                    // both statements.
                    cmd.CommandText = "Select Count(*) from DOSSIERSEX WHERE NoDossier = @NoDossier and DateCreated = @DateCreated and StartTime = @StartTime";
                    // A null or DBNull scalar converts to 0, so such a result is treated as "not
                    // present" and the row is inserted.
                    if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                    {
                        cmd.CommandText = "Insert into DOSSIERSEX(NoDossier,DateCreated,STARTTIME) values(@NoDossier, @DateCreated, @StartTime)";   
                        // retour changes only when an insert runs, so when every row already
                        // exists the method still returns 1.
                        retour = cmd.ExecuteNonQuery();
                    }
                    
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return retour;
            }
            catch (Exception e)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table dossiersex", e.ToString());
                return -1;
            }
        }

    }
}
