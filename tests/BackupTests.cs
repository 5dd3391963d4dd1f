/*
 * Tests the database backup. A Yes answer writes one new .sql dump into the databasePath folder
 * and a No writes nothing. A failed dump offers a retry, and UpdateBackup dumps without any
 * question. Dialogs.Answer records each MessageBox text and answers them in order, and the
 * inherited Database constructor resets the tables before each test. Settings changed by a test
 * are restored in finally blocks, so later tests see the original path and connection string.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Ventilations_rapport.Tests
{
    public class BackupTests : Database
    {
        readonly BLL bll = new BLL();
        readonly string databasePath = Properties.Settings.Default["databasePath"].ToString();

        [Fact]
        public void backup_answered_Yes_dumps_the_database_to_a_new_file_and_answered_No_writes_nothing()
        {
            // CreateDirectory keeps GetFiles from throwing when the folder does not exist yet. The
            // list taken here is what the new dump is later found against.
            Directory.CreateDirectory(databasePath);
            string[] before = Directory.GetFiles(databasePath);
            Assert.Equal(new[] { "Vil du gerne lave en backup af database?" }, Dialogs.Answer(bll.backup, DialogResult.No));
            Assert.Equal(before, Directory.GetFiles(databasePath));

            Assert.Equal(new[] { "Vil du gerne lave en backup af database?", "Backuppen er nu blevet gemt" }, Dialogs.Answer(bll.backup, DialogResult.Yes));
            // Single fails the test unless exactly one new file appeared.
            string dump = Directory.GetFiles(databasePath).Except(before).Single();
            try
            {
                Assert.EndsWith(".sql", dump);
                string text = File.ReadAllText(dump);
                Assert.Contains("CREATE TABLE `case_row`", text);
                // The seeded admin row must be in the dump, so data is dumped as well as the
                // schema.
                Assert.Contains("'admin','W+jMnDN4xdl9QJ6phboo6XT5sw13z6s/JbNPiPKf/vs='", text);
            }
            finally
            {
                File.Delete(dump);
            }
        }

        [Fact]
        public void A_failed_backup_offers_a_retry()
        {
            // A temporary file with a slash appended names a path under a file, which cannot be a
            // folder, so every dump attempt there fails.
            string file = Path.GetTempFileName();
            Properties.Settings.Default["databasePath"] = file + "/";
            try
            {
                // Each try: the question, the error, the offer to retry; Yes to that tries again.
                var texts = Dialogs.Answer(bll.backup, DialogResult.Yes, DialogResult.OK, DialogResult.Yes, DialogResult.Yes, DialogResult.OK, DialogResult.No);
                string question = "Vil du gerne lave en backup af database?", retry = "Noget gik galt da vi prøvet at gemme databasen, vil du prøve igen?";
                // Indices 1 and 4 are the two error messages. Only the second is checked, for the
                // failing path.
                Assert.Equal(new[] { question, retry, question, retry }, new[] { texts[0], texts[2], texts[3], texts[5] });
                Assert.Contains(file, texts[4]);
            }
            finally
            {
                Properties.Settings.Default["databasePath"] = databasePath;
                File.Delete(file);
            }
        }

        [Fact]
        public void UpdateBackup_dumps_the_database_without_questions()
        {
            Directory.CreateDirectory(databasePath);
            string[] before = Directory.GetFiles(databasePath);
            bool done = false;
            // done is set inside the lambda because Answer takes an Action. An empty list means no
            // MessageBox appeared at all.
            Assert.Empty(Dialogs.Answer(() => done = bll.UpdateBackup()));
            Assert.True(done);
            string dump = Directory.GetFiles(databasePath).Except(before).Single();
            Assert.Contains("CREATE TABLE `user`", File.ReadAllText(dump));
            File.Delete(dump);

            // A dump the database refuses is no backup.
            string connectionString = Properties.Settings.Default["connectionString"].ToString();
            // Prefixing the password value makes the sign-in to the database fail while keeping
            // the rest of the connection string.
            Properties.Settings.Default["connectionString"] = connectionString.Replace("Pwd=", "Pwd=forkert");
            try
            {
                Assert.False(new BLL().UpdateBackup());
            }
            finally
            {
                Properties.Settings.Default["connectionString"] = connectionString;
                // Removes any file the refused dump left behind, so the folder is as it was.
                foreach (string file in Directory.GetFiles(databasePath).Except(before)) File.Delete(file);
            }
        }
    }
}
