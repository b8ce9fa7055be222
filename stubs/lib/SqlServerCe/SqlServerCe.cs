// Stand-in for the embedded database engine, which can't be had here: the few classes the
// program uses, handing on to SQLite (Mono.Data.Sqlite). Columns declared DATETIME read as
// DateTime, BIT as bool, INT as int; a DateTime value is stored as text ("yyyy-MM-dd HH:mm:ss.ffffff").
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        /// <summary>
        /// Takes the engine's connection string; only Data Source is kept (encryption and password
        /// have no meaning for SQLite). As with the engine, opening a missing file fails.
        /// </summary>
        public SqlCeConnection(string connectionString)
        {
            DbConnectionStringBuilder given = new DbConnectionStringBuilder();
            given.ConnectionString = connectionString;
            object file;
            given.TryGetValue("Data Source", out file);
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            sqlite.DataSource = Convert.ToString(file);
            sqlite.FailIfMissing = true;
            Inner = new SqliteConnection(sqlite.ToString());
        }

        public void Open()
        {
            Inner.Open();
        }

        public SqlCeTransaction BeginTransaction()
        {
            return new SqlCeTransaction(Inner.BeginTransaction());
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class SqlCeTransaction : IDisposable
    {
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqliteTransaction inner)
        {
            Inner = inner;
        }

        public void Commit()
        {
            Inner.Commit();
        }

        public void Rollback()
        {
            Inner.Rollback();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class SqlCeCommand
    {
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();

        public SqlCeConnection Connection { get; set; }
        public SqlCeTransaction Transaction { get; set; }
        public string CommandText { get; set; }

        public SqlCeParameterCollection Parameters
        {
            get { return _parameters; }
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = ToSqlite())
                return command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = ToSqlite())
                return command.ExecuteScalar();
        }

        /// <summary>
        /// A SQLite command with this command's text, connection, transaction and parameter values
        /// (null is passed as DBNull).
        /// </summary>
        internal SqliteCommand ToSqlite()
        {
            SqliteCommand command = new SqliteCommand(CommandText, Connection.Inner);
            if (Transaction != null)
                command.Transaction = Transaction.Inner;
            foreach (SqlCeParameter p in _parameters.Items)
                command.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value ?? DBNull.Value));
            return command;
        }
    }

    public class SqlCeParameterCollection
    {
        internal readonly List<SqlCeParameter> Items = new List<SqlCeParameter>();

        public SqlCeParameter Add(string parameterName, object value)
        {
            SqlCeParameter p = new SqlCeParameter(parameterName, value);
            Items.Add(p);
            return p;
        }

        public SqlCeParameter this[string parameterName]
        {
            get
            {
                SqlCeParameter p = Items.Find(x => x.ParameterName == parameterName);
                if (p == null)
                    throw new IndexOutOfRangeException(parameterName);
                return p;
            }
        }
    }

    public class SqlCeParameter
    {
        internal SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; private set; }
        public object Value { get; set; }
    }

    public class SqlCeDataAdapter
    {
        private readonly SqlCeCommand _selectCommand;

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            _selectCommand = selectCommand;
        }

        public int Fill(DataTable dataTable)
        {
            using (SqliteCommand command = _selectCommand.ToSqlite())
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
                return adapter.Fill(dataTable);
        }
    }
}
