// Plain stand-in for the Crystal Reports runtime: a table's logon (server and database of its connection).
namespace CrystalDecisions.Shared
{
	public class TableLogOnInfo
	{
		internal TableLogOnInfo() { }
		public ConnectionInfo ConnectionInfo { get; private set; } = new ConnectionInfo();

		internal TableLogOnInfo Copy()
		{
			var copy = new TableLogOnInfo();
			copy.ConnectionInfo.ServerName = ConnectionInfo.ServerName;
			copy.ConnectionInfo.DatabaseName = ConnectionInfo.DatabaseName;
			return copy;
		}
	}

	public class ConnectionInfo
	{
		internal ConnectionInfo() { }
		public string ServerName { get; set; } = "";
		public string DatabaseName { get; set; } = "";
	}
}
