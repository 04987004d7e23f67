using System;
using System.Threading;
using VLToolServices.Threads;
using Xunit;

namespace VLToolServices.Tests
{
    public class GroupingTests
    {
        private const int SqlServerPort = 47103;
        private static bool sqlServerStarted;

        private static string StartSqlServer()
        {
            string file = TestDatabase.Create("sqlserver");
            if (!sqlServerStarted)
            {
                sqlServerStarted = true;
                new Thread(() => SqlServerStandIn.Program.Main(new[] { SqlServerPort.ToString(), file })) { IsBackground = true }.Start();
            }
            // A run holds two pooled connections at most: one that is not released blocks the next run.
            TestService.Start("SQLSERVER", "Data Source=127.0.0.1," + SqlServerPort + ";User ID=sa;Password=x;Encrypt=false;Max Pool Size=2");
            return file;
        }

        private static string StartOracle()
        {
            string file = TestDatabase.Create("oracle");
            TestService.Start("ORACLE", "Data Source=" + file);
            return file;
        }

        private static string Start(string dbType)
        {
            return dbType == "ORACLE" ? StartOracle() : StartSqlServer();
        }

        // A has a copy of each of F's rows, F's rows now carry B, both Grouping rows are at 3.
        private static void AssertGroupedFoldersIntegrated(string file)
        {
            Assert.Equal("F|Group|A|3\nF|Group|B|3", TestDatabase.Rows(file, "Grouping"));
            Assert.Equal("A|2026-12-01|10:00:00|marie\nB|2026-12-01|10:00:00|marie", TestDatabase.Rows(file, "Restrictions"));
            Assert.Equal("A|2026-12-01|10:00:00\nB|2026-12-01|10:00:00", TestDatabase.Rows(file, "DOSSIERSEX"));
            string dossiers = TestDatabase.Rows(file, "Dossiers");
            Assert.Equal("A|3|2026-12-01|120|1|3|0|500|0|marie|10:00:00|10:02:00|S1|pv.doc", dossiers.Split('\n')[0]);
            // Substring(1) drops each row's first character, so the copies for A and B must agree
            // in every other column: "A|3|..." and "B|3|..." both become "|3|...".
            Assert.Equal(dossiers.Split('\n')[0].Substring(1), dossiers.Split('\n')[1].Substring(1));
            Assert.StartsWith("A|1|note|30|2026-12-01|", TestDatabase.Rows(file, "Annotations"));
        }

        [Theory]
        [InlineData("SQLSERVER")]
        [InlineData("ORACLE")]
        public void CleanUpIntegratesTheGroupedFoldersThenDeletesTheGroupingRows(string dbType)
        {
            string file = Start(dbType);
            Assert.Equal("SUCCESS", TestDatabase.RunCleanUp());
            AssertGroupedFoldersIntegrated(file);
            // The first run only copies the rows and marks the Grouping rows with 3; the Grouping
            // rows are deleted by this second run.
            TestDatabase.RunCleanUp();
            Assert.Equal("", TestDatabase.Rows(file, "Grouping"));
        }

        [Fact]
        public void PeriodicCheckIntegratesTheGroupedFoldersOnlyBetween7And21()
        {
            string file = TestDatabase.Create("oracle");
            TestService.Start("ORACLE", "Data Source=" + file, "0");
            string before = TestDatabase.Rows(file, "Grouping");
            int hour = DateTime.Now.Hour;
            // Started once per test run: after its first check the worker sleeps 65 minutes.
            ThreadGrouping.startThread2();
            Thread.Sleep(1000);
            TestDatabase.WaitForRunEnd();
            // Hours 7 to 21 expect integration. At hour 21 the tables must be integrated; at hour
            // 22 Grouping must be unchanged.
            if (hour > 6 && hour < 22)
                AssertGroupedFoldersIntegrated(file);
            else
                Assert.Equal(before, TestDatabase.Rows(file, "Grouping"));
        }

        [Fact]
        public void RequestDuringARunGivesOneMoreRun()
        {
            string file = StartSqlServer();
            // The two requests are sent back to back. The table empties only after a second run,
            // because the first run integrates and the deletion takes another run.
            TestService.Send(TestService.PortGrouping, "clean-up");
            TestService.Send(TestService.PortGrouping, "clean-up");
            for (int wait = 0; TestDatabase.Rows(file, "Grouping") != "" && wait < 100; wait++)
                Thread.Sleep(100);
            Assert.Equal("", TestDatabase.Rows(file, "Grouping"));
            TestDatabase.WaitForRunEnd();
        }

        [Theory]
        [InlineData("SQLSERVER")]
        [InlineData("ORACLE")]
        public void CleanUpRollsBackAndReleasesTheDatabaseWhenAnInsertOrTheDeleteIsRefused(string dbType)
        {
            string file = Start(dbType);
            TestDatabase.Execute(file, "INSERT INTO Grouping VALUES ('G','Group','C',3);");
            string Snapshot() => TestDatabase.Rows(file, "Grouping") + TestDatabase.Rows(file, "Dossiers") + TestDatabase.Rows(file, "Annotations") + TestDatabase.Rows(file, "DOSSIERSEX");
            string before = Snapshot();
            // Each trigger makes one statement of the run fail through RAISE(ABORT). The four
            // tables must come back exactly as before, so every earlier write of that run must
            // have been undone.
            foreach (string refused in new[] { "INSERT ON Restrictions", "DELETE ON Grouping" })
            {
                TestDatabase.Execute(file, "CREATE TRIGGER refuse BEFORE " + refused + " BEGIN SELECT RAISE(ABORT, 'refused'); END;");
                TestDatabase.RunCleanUp();
                Assert.Equal(before, Snapshot());
                TestDatabase.Execute(file, "DROP TRIGGER refuse;");
            }
            // With no trigger left, this run must succeed, which it can only do if the refused
            // runs released their connection and transaction.
            TestDatabase.RunCleanUp();
            AssertGroupedFoldersIntegrated(file);
        }
    }
}
