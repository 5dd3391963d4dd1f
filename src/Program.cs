using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Ventilations_rapport
{
    /// <summary>
    /// The start: signs in as the login form would, then runs the job named on the command line,
    /// a public method of BLL, CreateReport or CreateActiveCaseReport, and shows what it returned.
    /// Use: Ventilations_rapport.exe BRUGERNAVN ADGANGSKODE JOB [ARGUMENTER...]
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();

            if (args.Length < 3)
            {
                MessageBox.Show("Brug: Ventilations_rapport.exe BRUGERNAVN ADGANGSKODE JOB [ARGUMENTER...]");
                return;
            }

            // BLL.login has already told the user why, when it returns false.
            if (!SignIn(args[0], args[1])) return;

            MethodInfo job = FindJob(args[2], args.Length - 3);
            if (job == null)
            {
                MessageBox.Show("Ukendt job: " + args[2]);
                return;
            }

            // The window stands where the main window does in the full program: it is up before
            // the job, so the job's own windows open over it, and its message loop runs the
            // loading bar and the refused report's timer.
            Form window = new Form { Text = args[2], Width = 800, Height = 500 };
            window.Show();

            object result = RunJob(job, args.Skip(3).ToArray());
            Console.WriteLine(ToText(result));

            if (result is DataTable)
                window.Controls.Add(new DataGridView { DataSource = result, Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false });
            else
                window.Controls.Add(new TextBox { Text = ToText(result), Dock = DockStyle.Fill, Multiline = true, ReadOnly = true });
            Application.Run(window);
        }

        /// <summary>
        /// Hashes the password with the salt from GetSalt by the scheme of BLL.AddNewUser, then
        /// signs in. An unknown user has no salt row, so an empty salt is used and login answers
        /// that the user name or password is wrong.
        /// </summary>
        public static bool SignIn(string username, string password)
        {
            BLL bll = new BLL();
            DataTable salt = bll.GetSalt(username);
            if (salt == null) return false;

            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes("HMAC_KEY_PLACEHOLDER")))
            {
                password = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(password + (salt.Rows.Count > 0 ? salt.Rows[0][0].ToString() : ""))));
            }

            return bll.login(username, password);
        }

        /// <summary>
        /// The public method of that name and number of parameters, or null.
        /// </summary>
        public static MethodInfo FindJob(string name, int argumentCount)
        {
            return new[] { typeof(BLL), typeof(CreateReport), typeof(CreateActiveCaseReport) }
                .SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .FirstOrDefault(method => method.Name == name && method.GetParameters().Length == argumentCount);
        }

        /// <summary>
        /// Converts the arguments to the method's parameter types and runs it on a new instance of
        /// its class: int, bool and DateTime are parsed, List&lt;int&gt; is read from comma-separated
        /// ids and byte[] from the file named.
        /// </summary>
        public static object RunJob(MethodInfo job, string[] arguments)
        {
            object[] values = job.GetParameters().Select((parameter, i) =>
            {
                Type type = parameter.ParameterType;
                if (type == typeof(List<int>)) return arguments[i].Split(',').Select(int.Parse).ToList();
                if (type == typeof(byte[])) return File.ReadAllBytes(arguments[i]);
                return Convert.ChangeType(arguments[i], type, CultureInfo.InvariantCulture);
            }).ToArray();

            return job.Invoke(Activator.CreateInstance(job.DeclaringType), values);
        }

        /// <summary>
        /// A table as a line of column names and a line per row, tab-separated; otherwise the value.
        /// </summary>
        static string ToText(object result)
        {
            DataTable table = result as DataTable;
            if (table == null) return Convert.ToString(result);

            return string.Join(Environment.NewLine, new[] { string.Join("\t", table.Columns.Cast<DataColumn>().Select(column => column.ColumnName)) }
                .Concat(table.Rows.Cast<DataRow>().Select(row => string.Join("\t", row.ItemArray))));
        }
    }
}
