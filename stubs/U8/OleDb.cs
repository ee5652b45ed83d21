// Replacement for System.Data.OleDb, which works on Windows only: the members that TaskMessagePush.GetDataFromDb
// calls, handing the work on to Microsoft.Data.Sqlite (connection strings are SQLite's, such as "Data Source=u8.db").
// OLE DB binds values by position to each '?': the n-th '?' becomes ?n and the n-th value added is bound to it.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        private readonly SqliteConnection connection;

        public OleDbConnection(string connectionString)
        {
            connection = new SqliteConnection(connectionString);
        }

        public void Open()
        {
            connection.Open();
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand(connection.CreateCommand());
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }

    public class OleDbCommand
    {
        internal readonly SqliteCommand Command;

        internal OleDbCommand(SqliteCommand command)
        {
            Command = command;
            Parameters = new OleDbParameterCollection(command);
        }

        public string CommandText
        {
            set
            {
                int n = 0;
                Command.CommandText = Regex.Replace(value, @"\?", m => "?" + ++n);
            }
        }

        public OleDbParameterCollection Parameters { get; }

        public object ExecuteScalar()
        {
            return Command.ExecuteScalar();
        }
    }

    public class OleDbParameterCollection
    {
        private readonly SqliteCommand command;

        internal OleDbParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        public void AddWithValue(string parameterName, object value)
        {
            command.Parameters.AddWithValue("?" + (command.Parameters.Count + 1), value);
        }
    }

    public class OleDbDataAdapter
    {
        private readonly OleDbCommand selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Unlike OleDbDataAdapter, this Fill never opens a closed connection, and it adds a new
        /// table on every call instead of refilling one.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            DataTable table = dataSet.Tables.Add();
            using (SqliteDataReader reader = selectCommand.Command.ExecuteReader())
                table.Load(reader);
            return table.Rows.Count;
        }
    }
}
