/*
 * Checks that the seeded administrator signs in with admin rights, and that jobs looked up by name
 * and argument count run against the database and return their results.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace Ventilations_rapport.Tests
{
    public class ProgramTests : Database
    {
        [Fact]
        public void The_seeded_administrator_signs_in_and_runs_the_jobs_named()
        {
            Assert.True(Program.SignIn("admin", "admin123"));
            Assert.True(BLL.Admin);

            // The count given to FindJob equals the length of the argument array passed to RunJob:
            // one for the add, none for the read.
            Assert.Equal(true, Program.RunJob(Program.FindJob("AddExhaustFan", 1), new[] { "Nilan VP 18" }));
            var fans = (DataTable)Program.RunJob(Program.FindJob("GetAllExhaustFan", 0), new string[0]);
            Assert.Equal("Nilan VP 18", fans.Rows.Cast<DataRow>().Single()[1]);
        }
    }
}
