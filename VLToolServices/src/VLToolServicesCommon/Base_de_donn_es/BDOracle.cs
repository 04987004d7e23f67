/*
 * Moves grouped recordings from a fictitious dossier to their real dossier number in an Oracle
 * database. In the GROUPING table, column NoDossier holds the fictitious dossier and Value holds
 * the real number; rows move through the statuses of ThreadGrouping.StatutGrouping. CheckGrouping
 * opens its own connection. Every method besides ConnectToOracleDB and CheckGrouping reuses an
 * OracleCommand passed by ref and already bound to a connection: it clears the parameters and
 * replaces the CommandText. GetDossiersClosed yields the Closed pairs that the Insertion and
 * Update methods take as strNoDossier and strDossierFictif. UpdateGrouping moves a pair to
 * ReadyForDelete, the status that DeleteGrouping removes and DossierFictifStillInUse counts
 * against. Failures are logged and returned as -1 or null rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using VLToolServices.Classes_Statiques_Générales;
using VLToolServices.Threads;

namespace VLToolServicesCommon.Base_de_données
{
    public static class BDOracle
    {
        #region Connexion Base de données
        /// <summary>
        /// ConnectToOracleDB()
        ///  Ouvre une connexion à la base de données Oracle  
        /// </summary>
        /// <returns> Retourne un objet de la classe System.Data.OracleClient.OracleConnection</returns>
        public static OracleConnection ConnectToOracleDB()
        {
            // The caller owns the returned open connection and must dispose it; on failure the
            // exception is logged and null is returned, so callers have to check for null.
            OracleConnection dbConnection = new OracleConnection(Variables.ConnectionString);
            try
            {
                // Open is inside the try, so a bad connection string or an unreachable server is
                // logged and turned into null instead of propagating.
                dbConnection.Open();
                return dbConnection;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Une erreur s'est produite lors de la connexion à la base de données Oracle.", ex.ToString());
                return null;
            }
        }
        #endregion

        #region Grouping

        public static bool CheckingGrouping { get; set; }

        /// <summary>
        /// Vérifie que la table grouping n'est pas vide.
        /// </summary>
        public static int CheckGrouping()
        {
            try
            {
                OracleCommand cmd = new OracleCommand();
                Log.WriteToTrace("Vérifie la table Grouping");
                // Counts Group rows whose status is anything but Recording. For example, three
                // Group rows with statuses Recording, Closed and ReadyForDelete give 2.
                cmd.CommandText = "SELECT Count(*) from Grouping where RecordStatus != :StatutDossier and FIELDREF = :Fieldref";
                cmd.Parameters.Add("StatutDossier", OracleType.Int32).Value = ThreadGrouping.StatutGrouping.Recording;
                cmd.Parameters.Add("Fieldref", OracleType.VarChar).Value = "Group";
                cmd.CommandType = CommandType.Text;
                using OracleConnection connection = ConnectToOracleDB();
                cmd.Connection = connection;
                object resultat = cmd.ExecuteScalar();
                // The command is disposed as soon as the scalar is read, while the connection
                // stays open until the using declaration closes it at method exit.
                cmd.Dispose();
                // Return codes are the count (0 or more), -2 when the scalar is null, and -1 when
                // anything threw.
                if (resultat != null)
                {
                    Log.WriteToTrace("Nombre de résultat qu'on doit traiter dans la table : " + Convert.ToInt32(resultat));
                    return Convert.ToInt32(resultat);
                }
                Log.WriteToTrace("La requête n'a rien retourné.");
                return -2;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de la vérification de la table Grouping", ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Vérifie si le dossier fictif est encore associé à des enregistrements non intégrés.
        /// </summary>
        public static int DossierFictifStillInUse(ref OracleCommand cmd, string strDossierFictif)
        {
            try
            {
                Log.WriteToTrace("Vérifie si le dossier fictif est encore associé à des enregistrements groupés non intégré");
                // The < comparison treats every status numerically below ReadyForDelete as not yet
                // integrated, so it relies on the numeric order of StatutGrouping; unlike
                // CheckGrouping, there is no Fieldref filter. A result of 0 means every row of
                // this fictitious dossier has reached ReadyForDelete or beyond.
                cmd.CommandText = "SELECT Count(*) from Grouping where RecordStatus < :StatutDossier and NoDossier = :DossierFictif";
                // Clearing first drops the parameters left over from the command's previous use;
                // every method that takes cmd by ref does the same.
                cmd.Parameters.Clear();
                cmd.Parameters.Add("StatutDossier", OracleType.Int32).Value = ThreadGrouping.StatutGrouping.ReadyForDelete;
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
                object resultat = cmd.ExecuteScalar();
                if (resultat != null)
                {
                    Log.WriteToTrace("Résultat de la requête : " + Convert.ToInt32(resultat));
                    return Convert.ToInt32(resultat);
                }
                Log.WriteToTrace("La requête n'a rien retournée.");
                return -2;
            }
            catch (Exception ex)
            {
                // An error maps to -1, so callers can tell it apart from a count of 0 and from a
                // null scalar (-2).
                Log.WriteToLog("Problème lors de la vérification du dossier fictif dans la table Grouping", ex.ToString());
                return -1;
            }
        }

        public static Dictionary<string, string> GetDossiersClosed(ref OracleCommand cmd)
        {
            int i = 0;
            Log.WriteToTrace("Obtient la liste des dossiers qu'on doit intégrer dans la base de données.");
            try
            {
                Dictionary<string, string> dicoDossierGroup = new Dictionary<string, string>();
                cmd.CommandText = "Select NoDossier,Value from Grouping where RecordStatus = :RecordClosed and Fieldref = :Fieldref";
                cmd.Parameters.Clear();
                // Only Closed rows with Fieldref Group are listed; NoDossier is read as column 0
                // and Value as column 1, following the SELECT order.
                cmd.Parameters.Add("RecordClosed", OracleType.Int32).Value = ThreadGrouping.StatutGrouping.Closed;
                cmd.Parameters.Add("Fieldref", OracleType.VarChar).Value = "Group";
                using (OracleDataReader oradr = cmd.ExecuteReader())
                {
                    // With no Closed rows the loop is skipped and an empty dictionary, not null,
                    // is returned; null comes only from the catch.
                    if (oradr != null && oradr.HasRows)
                    {
                        // GetString throws on a NULL NoDossier or Value, which ends in the catch
                        // and a null result.
                        while (oradr.Read())
                        {
                            // The key is a running index, the separator (&)&& and the real number
                            // from Value; the value is the fictitious NoDossier. The index keeps
                            // keys distinct, since Dictionary.Add throws on a repeated key. For
                            // example, rows (F1, 123) and (F1, 456) give keys 0(&)&&123 and
                            // 1(&)&&456, both mapped to F1.
                            dicoDossierGroup.Add(i++ + "(&)&&" + oradr.GetString(1), oradr.GetString(0));
                        }
                    }
                }

                foreach (KeyValuePair<string, string> kvp in dicoDossierGroup)
                {
                    // Splitting on the separator and taking index 1 recovers the real number; any
                    // reader of these keys must strip the prefix the same way.
                    Log.WriteToTrace("Fichier a intégré : " + kvp.Key.Split(new[] { "(&)&&" }, StringSplitOptions.None)[1] + "| Fichier fictif : " + kvp.Value);
                }
                return dicoDossierGroup;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de l'obtention des dossiers qui sont fermé", ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Modifie le dossier fictif lors de l'intégration du dossier pour ne pas avoir le statut [ReadyForDelete] avant la fin de l'intégration du dossier
        /// </summary>
        public static int UpdateGrouping(ref OracleCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Modifie le statut des enregistrements qu'on a intégrés.");
            try
            {
                int intResultat = 1;
                // Only a row still at Closed, for exactly this fictitious and real pair, moves to
                // ReadyForDelete, so a second call for the same pair matches nothing.
                cmd.CommandText = "UPDATE GROUPING SET RecordStatus = :ReadyForDelete where RecordStatus = :Closed and NoDossier = :DossierFictif and Value = :NoDossier";
                cmd.Parameters.Clear();
                // Parameters are bound by name, so the order in which they are added need not
                // follow their position in the SQL.
                cmd.Parameters.Add("ReadyForDelete", OracleType.Int32).Value = ThreadGrouping.StatutGrouping.ReadyForDelete;
                cmd.Parameters.Add("Closed", OracleType.Int32).Value = ThreadGrouping.StatutGrouping.Closed;
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
                cmd.Parameters.Add("NoDossier", OracleType.VarChar).Value = strNoDossier;
                // The result is 1 when at least one row changed, 0 when none matched, and -1 on
                // error.
                if (cmd.ExecuteNonQuery() < 1)
                {
                    Log.WriteToTrace("Problème lors de l'update.");
                    intResultat = 0;
                }
                return intResultat;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de l'update de la table grouping", ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Supprime tous les dossiers fictifs (RecordStatu = ReadyForDeleted)
        /// </summary>
        public static int DeleteGrouping(ref OracleCommand cmd)
        {
            Log.WriteToTrace("Supprime les enregistrements de la table Grouping qui doivent être supprimés.");
            try
            {
                int intResultat = 1;
                // Removes every ReadyForDelete row in the table, whatever dossier it belongs to;
                // it returns 1 if any row was deleted, 0 if none, and -1 on error.
                cmd.CommandText = "DELETE FROM GROUPING WHERE RecordStatus = :ReadyForDelete";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("ReadyForDelete", OracleType.Int32).Value = ThreadGrouping.StatutGrouping.ReadyForDelete;
                if (cmd.ExecuteNonQuery() < 1)
                {
                    intResultat = 0;
                }
                return intResultat;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Erreur lors de la suppresion du dossier fictif dans la table grouping", ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// MAJ du numéro de dossier dans la table DOSSIERS
        /// </summary>
        public static int UpdateDossiers(ref OracleCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table DOSSIER par celui du dernier dossier a intégré");
            try
            {
                // Renames the fictitious dossier to the real number in place. The affected-row
                // count is ignored, so 1 comes back even when no row carried the fictitious
                // number; only an exception yields -1. UpdateDossiersex, UpdateAnnotations and
                // UpdateRestrictions follow the same rule.
                cmd.CommandText = "UPDATE DOSSIERS SET NoDossier = :NoDossier WHERE NoDossier = :DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("NoDossier", OracleType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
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

        /// <summary>
        /// MAJ du numéro de dossier dans la table DOSSIERSEX
        /// </summary>
        public static int UpdateDossiersex(ref OracleCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table DOSSIERSEX par celui du dernier dossier a intégré");
            try
            {
                cmd.CommandText = "UPDATE DOSSIERSEX SET NoDossier = :NoDossier WHERE NoDossier = :DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("NoDossier", OracleType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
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

        /// <summary>
        /// MAJ du numéro de dossier dans la table ANNOTATIONS
        /// </summary>
        public static int UpdateAnnotations(ref OracleCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table ANNOTATIONS par celui du dernier dossier a intégré");
            try
            {
                // ANNOTATIONS rows are renamed in place; as in UpdateDossiers, an unmatched
                // fictitious number still returns 1.
                cmd.CommandText = "UPDATE ANNOTATIONS SET NoDossier = :NoDossier WHERE NoDossier = :DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("NoDossier", OracleType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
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

        /// <summary>
        /// MAJ du numéro de dossier dans la table RESTRICTIONS
        /// </summary>
        public static int UpdateRestrictions(ref OracleCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Update le NODOSSIERS du dossier fictif dans la table RESTRICTIONS par celui du dernier dossier a intégré");
            try
            {
                cmd.CommandText = "UPDATE RESTRICTIONS SET NoDossier = :NoDossier WHERE NoDossier = :DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("NoDossier", OracleType.VarChar).Value = strNoDossier;
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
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

        /// <summary>
        /// INSERT Dossier 
        /// </summary>
        public static int InsertionDossier(ref OracleCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Insertion du dossier groupé dans la table DOSSIERS");
            try
            {
                int intResultat = 1;
                // Rows are buffered in full and the reader is disposed before any insert, so the
                // same command object can then be reused for the inserts.
                List<object[]> lstInsertDossier = new List<object[]>();
                // SELECT * returns every row of the fictitious dossier; when there are none, no
                // insert runs.
                cmd.CommandText = "SELECT * from Dossiers where NoDossier = :DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
                using (OracleDataReader oradr = cmd.ExecuteReader())
                {
                    while (oradr.Read())
                    {
                        // GetValues fills the array in the column order of SELECT *, so each index
                        // follows the table's column order.
                        var itemValue = new object[oradr.FieldCount];
                        oradr.GetValues(itemValue);
                        lstInsertDossier.Add(itemValue);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");
                foreach (object[] o in lstInsertDossier)
                {
                    cmd.Parameters.Clear();
                    // Column 0, the fictitious NoDossier, is replaced by strNoDossier, and columns
                    // 1 to 13 are copied by position. Since the INSERT lists no column names, both
                    // the indices and the VALUES order must match the DOSSIERS column order
                    // exactly.
                    cmd.Parameters.Add("NoDossier", OracleType.VarChar).Value = strNoDossier;
                    cmd.Parameters.Add("LastFileId", OracleType.Int16).Value = o.GetValue(1);
                    cmd.Parameters.Add("DateCreated", OracleType.VarChar).Value = o.GetValue(2);
                    cmd.Parameters.Add("TotalTime", OracleType.Int32).Value = o.GetValue(3);
                    cmd.Parameters.Add("StartFileId", OracleType.Int16).Value = o.GetValue(4);
                    cmd.Parameters.Add("EndFileId", OracleType.Int16).Value = o.GetValue(5);
                    cmd.Parameters.Add("StartFilePos", OracleType.Int32).Value = o.GetValue(6);
                    cmd.Parameters.Add("EndFilePos", OracleType.Int32).Value = o.GetValue(7);
                    cmd.Parameters.Add("Verrou", OracleType.Int16).Value = o.GetValue(8);
                    cmd.Parameters.Add("UserName", OracleType.VarChar).Value = o.GetValue(9);
                    cmd.Parameters.Add("StartTime", OracleType.VarChar).Value = o.GetValue(10);
                    cmd.Parameters.Add("EndTime", OracleType.VarChar).Value = o.GetValue(11);
                    cmd.Parameters.Add("NoSalle", OracleType.VarChar).Value = o.GetValue(12);
                    cmd.Parameters.Add("PVDocFile", OracleType.VarChar).Value = o.GetValue(13);
                    // CommandText is reassigned on every pass, replacing the SELECT from above;
                    // parameters are matched by name, so adding them before the text is set works.
                    cmd.CommandText = "Insert Into Dossiers values " +
                    "(:NoDossier, :LastFileId, :DateCreated, :TotalTime, :StartFileId, :EndFileId, " +
                    ":StartFilePos, :EndFilePos, :Verrou, :UserName, :StartTime, :EndTime, :NoSalle, :PVDocFile)";
                    // intResultat keeps only the last insert's row count, and it stays 1 when
                    // there are no source rows. For example, two source rows give two inserts and
                    // a return of 1.
                    intResultat = cmd.ExecuteNonQuery();
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return intResultat;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table Dossiers", ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// INSERT Annotation de la table annotation
        /// </summary>
        public static int InsertionAnnotations(ref OracleCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Insertion du dossier groupé dans la table ANNOTATIONS");
            try
            {
                int intResultat = 1;
                List<object[]> lstInsertDossier = new List<object[]>();
                // Reads the fictitious dossier's annotations into memory before any insert, as
                // InsertionDossier does.
                cmd.CommandText = "SELECT * from Annotations where NoDossier = :DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
                using (OracleDataReader oradr = cmd.ExecuteReader())
                {
                    while (oradr.Read())
                    {
                        var itemValue = new object[oradr.FieldCount];
                        oradr.GetValues(itemValue);
                        lstInsertDossier.Add(itemValue);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");
                foreach (object[] o in lstInsertDossier)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("NoDossier", OracleType.VarChar).Value = strNoDossier;
                    // This is the same positional copy as in InsertionDossier: column 0 is
                    // replaced and columns 1 to 11 fill the rest of the twelve-value INSERT, so
                    // the ANNOTATIONS column order must not change.
                    cmd.Parameters.Add("FileId", OracleType.Int16).Value = o.GetValue(1);
                    cmd.Parameters.Add("Description", OracleType.VarChar).Value = o.GetValue(2);
                    cmd.Parameters.Add("TagTime", OracleType.Int32).Value = o.GetValue(3);
                    cmd.Parameters.Add("DateCreated", OracleType.VarChar).Value = o.GetValue(4);
                    // TagHour is bound as DateTime, unlike the other date-like columns, which are
                    // passed as VarChar.
                    cmd.Parameters.Add("TagHour", OracleType.DateTime).Value = o.GetValue(5);
                    cmd.Parameters.Add("FileName", OracleType.VarChar).Value = o.GetValue(6);
                    cmd.Parameters.Add("StartTime", OracleType.VarChar).Value = o.GetValue(7);
                    cmd.Parameters.Add("DateAnno", OracleType.VarChar).Value = o.GetValue(8);
                    cmd.Parameters.Add("NoSalle", OracleType.VarChar).Value = o.GetValue(9);
                    cmd.Parameters.Add("Modified", OracleType.Int16).Value = o.GetValue(10);
                    cmd.Parameters.Add("PVSuite", OracleType.VarChar).Value = o.GetValue(11);
                    cmd.CommandText = "Insert Into Annotations values" +
                    "(:NoDossier, :FileId, :Description, :TagTime, :DateCreated, :TagHour, :FileName, :StartTime, :DateAnno, :NoSalle, :Modified, :PVSuite)";
                    // The return value follows InsertionDossier: the last insert's count, 1 with
                    // no source rows, or -1 on error.
                    intResultat = cmd.ExecuteNonQuery();
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return intResultat;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table Annotations", ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// INSERT Restriction de la table de restriction
        /// </summary>
        public static int InsertionRestriction(ref OracleCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Insertion du dossier groupé dans la table RESTRICTIONS");
            try
            {
                int intResultat = 1;
                List<object[]> lstInsertDossier = new List<object[]>();
                cmd.CommandText = "SELECT * from Restrictions where NoDossier = :DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
                using (OracleDataReader oradr = cmd.ExecuteReader())
                {
                    while (oradr.Read())
                    {
                        var itemValue = new object[oradr.FieldCount];
                        oradr.GetValues(itemValue);
                        lstInsertDossier.Add(itemValue);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");
                foreach (object[] o in lstInsertDossier)
                {
                    cmd.Parameters.Clear();
                    // Only columns 1 to 3 are copied after the replaced NoDossier, matching the
                    // four-value INSERT into RESTRICTIONS.
                    cmd.Parameters.Add("NoDossier", OracleType.VarChar).Value = strNoDossier;
                    cmd.Parameters.Add("DateCreated", OracleType.VarChar).Value = o.GetValue(1);
                    cmd.Parameters.Add("StartTime", OracleType.VarChar).Value = o.GetValue(2);
                    cmd.Parameters.Add("UserName", OracleType.VarChar).Value = o.GetValue(3);
                    cmd.CommandText = "Insert Into Restrictions values" +
                    "(:NoDossier, :DateCreated, :StartTime, :UserName)";
                    // Returns the last insert's count, 1 when the fictitious dossier has no
                    // restriction rows, or -1 on error.
                    intResultat = cmd.ExecuteNonQuery();
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return intResultat;
            }
            catch (Exception ex)
            {
                Log.WriteToLog("Problème lors de l'insertion dans la table restriction", ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// INSERT DossierSEX de la table de DOSSIERSEX
        /// </summary>
        public static int InsertionDossiersex(ref OracleCommand cmd, string strNoDossier, string strDossierFictif)
        {
            Log.WriteToTrace("Insertion du dossier groupé dans la table DOSSIERSEX");
            try
            {
                int intResultat = 1;
                List<object[]> lstInsertDossier = new List<object[]>();
                // The rows are buffered like in the other Insertion methods, so the command is
                // free for the count and insert queries in the loop.
                cmd.CommandText = "SELECT * from DOSSIERSEX where NoDossier = :DossierFictif";
                cmd.Parameters.Clear();
                cmd.Parameters.Add("DossierFictif", OracleType.VarChar).Value = strDossierFictif;
                using (OracleDataReader oradr = cmd.ExecuteReader())
                {
                    while (oradr.Read())
                    {
                        var itemValue = new object[oradr.FieldCount];
                        oradr.GetValues(itemValue);
                        lstInsertDossier.Add(itemValue);
                    }
                }
                Log.WriteToTrace("Obtenu les informations du dossier fictif pour l'insertion du dossier groupé.");
                foreach (object[] o in lstInsertDossier)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("NoDossier", OracleType.VarChar).Value = strNoDossier;
                    // Only DateCreated and StartTime are copied; other DOSSIERSEX columns are left
                    // out of the INSERT column list.
                    cmd.Parameters.Add("DateCreated", OracleType.VarChar).Value = o.GetValue(1);
                    cmd.Parameters.Add("StartTime", OracleType.VarChar).Value = o.GetValue(2);
                    // The count query and the insert share these three parameters. A row already
                    // present for the same real number, DateCreated and StartTime is skipped, so a
                    // repeated run adds no duplicate.
                    cmd.CommandText = "Select Count(*) from DOSSIERSEX WHERE NoDossier = :NoDossier and DateCreated = :DateCreated and StartTime = :StartTime";
                    // Convert.ToInt32 turns the COUNT(*) scalar into an int; a value below 1 means
                    // no matching row exists yet.
                    if (Convert.ToInt32(cmd.ExecuteScalar()) < 1)
                    {
                        cmd.CommandText = "Insert Into DOSSIERSEX(NoDossier,DateCreated,STARTTIME) values" +
                                          "(:NoDossier, :DateCreated, :StartTime)";
                        // When every row is skipped, intResultat keeps its earlier value, so a
                        // return of 1 can mean nothing was inserted.
                        intResultat = cmd.ExecuteNonQuery();
                    }
                }
                Log.WriteToTrace("Dossier a été ajouté : " + strNoDossier);
                return intResultat;
            }
            catch (Exception ex)
            {
                // Returns -1 on any error, including a failed count query.
                Log.WriteToLog("Problème lors de l'insertion dans la table dossiersex", ex.ToString());
                return -1;
            }
        }
        #endregion
    }
}
