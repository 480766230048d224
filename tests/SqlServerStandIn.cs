using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Common.DataAccess;
using Common.Framework;

namespace Common.Tests
{
    /// <summary>
    /// The SQL Server stand-in (stubs/SqlServer) for the data tests: started once per test domain, in
    /// that domain, on a free loopback port with a new SQLite file; the configured "SqlServer"
    /// provider is pointed at it. Call from inside WebDomain.Run.
    /// </summary>
    internal static class SqlServerStandIn
    {
        private static string connectionString;

        /// <summary>A site's helper for the configured provider, talking to the stand-in.</summary>
        public static SqlHelper<SqlDataProvider> Db()
        {
            lock (typeof(SqlServerStandIn))
            {
                if (connectionString == null)
                {
                    string file = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N") + ".db");
                    TcpListener listener = SqlServerStub.Server.Start(0, file);
                    EventHandler stop = (sender, e) =>
                    {
                        listener.Stop();
                        File.Delete(file);
                    };
                    AppDomain.CurrentDomain.DomainUnload += stop;
                    AppDomain.CurrentDomain.ProcessExit += stop;
                    // The configuration names port 1433; put the stand-in's port in its place. Every
                    // SqlHelper.Instance re-reads it, so helpers made by other tests meanwhile agree.
                    Provider provider = ProviderConfiguration.GetProviderConfiguration("dataGroup", "data").Providers["SqlServer"];
                    connectionString = provider.Attributes["connectionString"].Replace(",1433;", "," + ((IPEndPoint)listener.LocalEndpoint).Port + ";");
                    provider.Attributes["connectionString"] = connectionString;
                }
            }
            SqlHelper<SqlDataProvider> db = SqlHelper<SqlDataProvider>.Instance("SqlServer");
            db.SetConnectionString(connectionString);
            return db;
        }
    }
}
