/*
 * Builds the SQLite fixture file for the tests and reads tables back as sorted text. It also
 * drives a grouping clean-up through the grouping TCP listener and waits on ThreadGrouping's
 * static flag so that each test sees a finished run.
 */
using System;
using System.IO;
using System.Threading;
using Mono.Data.Sqlite;
using VLToolServices.Threads;

namespace VLToolServices.Tests
{
    /// <summary>
    /// A SQLite file made from the shipped schema, holding placeholder folder F whose recordings
    /// belong to the grouped folders A and B.
    /// </summary>
    internal static class TestDatabase
    {
        public static string Create(string name)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".sqlite");
            // The schema is applied only when the file is new, so later calls reuse the same file
            // and its tables.
            if (!File.Exists(file))
                Execute(file, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Base_de_donn_es", "Schema.sql")));
            // Every call drops the refuse trigger, empties the tables and inserts the same rows
            // again, so each test starts from identical data.
            Execute(file, @"DROP TRIGGER IF EXISTS refuse; DELETE FROM Grouping; DELETE FROM Dossiers;
                DELETE FROM Annotations; DELETE FROM Restrictions; DELETE FROM DOSSIERSEX;
                INSERT INTO Grouping VALUES ('F','Group','A',2),('F','Group','B',2);
                INSERT INTO Dossiers VALUES ('F',3,'2026-12-01',120,1,3,0,500,0,'marie','10:00:00','10:02:00','S1','pv.doc');
                INSERT INTO Annotations VALUES ('F',1,'note',30,'2026-12-01','2026-12-01 10:00:30','f1.wav','10:00:00','2026-12-01','S1',0,'suite');
                INSERT INTO Restrictions VALUES ('F','2026-12-01','10:00:00','marie');
                INSERT INTO DOSSIERSEX VALUES ('F','2026-12-01','10:00:00');");
            return file;
        }

        public static void Execute(string file, string sql)
        {
            // Each call opens its own connection, and the whole script runs as one non-query
            // command.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>The rows of a table, one "col|col|..." line each, sorted.</summary>
        public static string Rows(string file, string table)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand("SELECT * FROM " + table, connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    var rows = new System.Collections.Generic.List<string>();
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        // Each row becomes its values joined by "|", and the ordinal sort makes
                        // the result independent of the order the rows come back in.
                        rows.Add(string.Join("|", values));
                    }
                    rows.Sort(StringComparer.Ordinal);
                    return string.Join("\n", rows);
                }
            }
        }

        /// <summary>Asks the grouping listener for a clean-up and waits until the run has ended.</summary>
        public static string RunCleanUp()
        {
            // A run still going would only set threadQueue, so this wait makes the request start a
            // fresh run.
            WaitForRunEnd();
            string answer = TestService.Send(TestService.PortGrouping, "clean-up");
            // The listener answers as soon as the run is started, so the run's end has to be
            // awaited separately.
            WaitForRunEnd();
            return answer;
        }

        // The flag clears at the end of bw_DoWork, the worker a moment later.
        public static void WaitForRunEnd()
        {
            // Polls at most 300 times every 100 ms, about 30 seconds, and returns even if the run
            // is still marked as started.
            for (int wait = 0; ThreadGrouping.threadDemarrer && wait < 300; wait++)
                Thread.Sleep(100);
            Thread.Sleep(200);
        }
    }
}
