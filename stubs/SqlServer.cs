// Stand-in for SQL Server, which can't run here: the same SQL runs on SQLite in the file NAME.db
// in the working directory, NAME being the connection string's database value, and the result
// pipe writes its rows to standard output. These classes shadow the package's of the same names.
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.Server;

namespace System.Data.SqlClient
{
	public class SqlConnection : IDisposable
	{
		internal SqliteConnection Sqlite;

		public SqlConnection(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			Sqlite = new SqliteConnection("Data Source=" + builder["database"] + ".db");
		}

		public void Open()
		{
			Sqlite.Open();
		}

		public void Dispose()
		{
			Sqlite.Dispose();
		}
	}

	public class SqlCommand : IDisposable
	{
		private SqliteCommand command;

		public SqlConnection Connection { get; set; }
		public string CommandText { get; set; }

		public SqlDataReader ExecuteReader()
		{
			command = Connection.Sqlite.CreateCommand();
			command.CommandText = CommandText;
			return new SqlDataReader(command.ExecuteReader());
		}

		public void Dispose()
		{
			if (command != null) command.Dispose();
		}
	}

	public class SqlDataReader
	{
		private SqliteDataReader reader;

		internal SqlDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		public bool Read()
		{
			return reader.Read();
		}

		public void Close()
		{
			reader.Close();
		}

		public int GetInt32(int i)
		{
			return reader.GetInt32(i);
		}

		public SqlChars GetSqlChars(int i)
		{
			return new SqlChars(reader.GetString(i).ToCharArray());
		}

		public SqlDateTime GetSqlDateTime(int i)
		{
			return new SqlDateTime(reader.GetDateTime(i));
		}
	}
}

namespace Microsoft.SqlServer.Server
{
	public static class SqlContext
	{
		public static SqlPipe Pipe { get; } = new SqlPipe();
	}

	public class SqlPipe
	{
		public void SendResultsStart(SqlDataRecord record)
		{
			string[] names = new string[record.FieldCount];
			for (int i = 0; i < names.Length; i++) names[i] = record.GetName(i);
			Console.WriteLine(string.Join("\t", names));
		}

		public void SendResultsRow(SqlDataRecord record)
		{
			object[] values = new object[record.FieldCount];
			record.GetValues(values);
			Console.WriteLine(string.Join("\t", values));
		}

		public void SendResultsEnd()
		{
		}
	}
}
