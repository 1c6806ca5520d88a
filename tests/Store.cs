/*
 * Test data helpers. Each one opens its own connection, runs a single statement without a
 * transaction and closes the connection again, so a test's writes are visible at once to the
 * engine's own connections. Values bind by position: the first one to :P0, the second to :P1.
 */
using System;
using System.Data;
using System.Linq;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Workflow.ProcessRepositoryEngines.Tests
{
    /// <summary>
    /// Stores and reads the rows a test needs, under a process code of its own. Values go in as :P0, :P1...
    /// </summary>
    static class Store
    {
        public static string NewCode()
        {
            // Builds a code from "t" and the first 12 hex digits of a new GUID, 13 characters in
            // all.
            return "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Two units, three subscribers: one has no script, one an event name with a quote.
        /// </summary>
        public static string Define(string code, string name = "Leave")
        {
            // The code is also used inside each event name, so every test's events belong to it
            // alone; the parser reads &gt; back as ">".
            return $@"<Process Code=""{code}"" Version=""1"" Status=""Developing"" Name=""{name}"">
  <Unit Code=""apply""><Subscriber Event=""{code}.submitted"" Condition=""days &gt; 0"" Trigger=""start"" Script=""notify()""/></Unit>
  <Unit Code=""approve""><Subscriber Event=""{code}'s end"" Trigger=""complete"" Script=""close()""/><Subscriber Event=""{code}.rejected"" Trigger=""complete""/></Unit>
</Process>";
        }

        public static void Version(string code, int version, string status, string define = null)
        {
            // INSERT IGNORE keeps the first process row for a code, so a later call leaves that
            // row's status and module as they were first stored.
            Execute("INSERT IGNORE INTO T_WF_PROCESS(F_PROCESS_CODE, F_MODULE_FCODE, F_MODULE_FNAME, F_STATUS) VALUES(:P0, 'hr.leave', 'Leave module', :P1)", code, status);
            // When no definition is given, the default Define(code) is stored.
            Execute("INSERT INTO T_WF_PROCESS_VERSION(F_PROCESS_CODE, F_PROCESS_VER, F_STATUS, F_DEFINE) VALUES(:P0, :P1, :P2, :P3)", code, version, status, define ?? Define(code));
        }

        public static string Scalar(string sql, params object[] values)
        {
            DataTable table = Query(sql, values);
            // A database null in the first cell gives an empty string, since DBNull converts to
            // empty text.
            return table.Rows.Count == 0 ? null : table.Rows[0][0].ToString();
        }

        public static DataTable Query(string sql, params object[] values)
        {
            return Run(db => db.SelectDataSet(sql, Parameters(values)).Tables[0]);
        }

        public static int Execute(string sql, params object[] values)
        {
            return Run(db => db.ExecuteNonQuery(sql, Parameters(values)));
        }

        private static T Run<T>(Func<GSqlDataAccess, T> work)
        {
            GSqlDataAccess db = GSqlDataAccessFactory.GetDataAccess("valrelio_workflow");
            db.OpenDatabase();
            try
            {
                return work(db);
            }
            finally
            {
                // The connection is closed even when the statement throws.
                db.CloseDatabase();
            }
        }

        private static DataParameter[] Parameters(object[] values)
        {
            // The index from Select numbers the values from zero, giving :P0, :P1 and so on.
            return values.Select((value, i) => new DataParameter() { ParameterName = ":P" + i, Value = value }).ToArray();
        }
    }
}
