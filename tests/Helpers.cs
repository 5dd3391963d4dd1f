using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ventilations_rapport.Tests
{
    /// <summary>
    /// Answers the MessageBoxes that the code under test shows on the test's thread: a WinForms
    /// Timer made here ticks inside the dialog's own loop, records the dialog's text and closes it
    /// with the next answer given (OK once none is left).
    /// </summary>
    static class Dialogs
    {
        public static List<string> Answer(Action action, params DialogResult[] answers)
        {
            var texts = new List<string>();
            var queue = new Queue<DialogResult>(answers);
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text == null || !form.Visible || form.DialogResult != DialogResult.None) continue;
                        texts.Add((string)text.GetValue(form));
                        form.DialogResult = queue.Count > 0 ? queue.Dequeue() : DialogResult.OK;
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }
    }

    /// <summary>
    /// Reads and writes the program's database directly, with parameters @p0, @p1, ... Each test
    /// starts and leaves it as the schema seeds it.
    /// </summary>
    public class Database : IDisposable
    {
        static readonly string[] Tables = { "exhaust_fan_type", "valve_type", "fresh_air_valve_type", "management_type", "installation_type",
            "measuring_instrument_type", "management_placement", "installation_placement", "case_number", "floor", "case_info", "case_row" };

        public static object Scalar(string sql, params object[] values)
        {
            using (var db = new MySqlConnection(Properties.Settings.Default["connectionString"].ToString()))
            {
                var command = new MySqlCommand(sql, db);
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                db.Open();
                return command.ExecuteScalar();
            }
        }

        public static int Insert(string sql, params object[] values)
        {
            return Convert.ToInt32(Scalar(sql + "; select last_insert_id()", values));
        }

        public Database()
        {
            Dispose();
        }

        public void Dispose()
        {
            foreach (string table in Tables)
                Scalar("truncate table " + table);
            Scalar("delete from user where username <> 'admin'");
        }
    }
}
