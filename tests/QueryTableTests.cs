/*
 * These tests start one in-process server for the class, on a free loopback port with a fresh
 * temporary database file, then check three cases: returned rows, a server-side query error thrown
 * as Exception, and a failed HTTP status thrown as HttpRequestException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Test.AdoxcWCF;
using Xunit;

namespace Tests
{
    public class QueryTableTests
    {
        static readonly string cServer = StartServer();

        static string StartServer()
        {
            // Port 0 makes the system pick a free port; stopping the listener releases it for the
            // server.
            var cPort = new TcpListener(IPAddress.Loopback, 0);
            cPort.Start();
            string cHostPort = "127.0.0.1:" + ((IPEndPoint)cPort.LocalEndpoint).Port;
            cPort.Stop();
            AdoxcService.Server.Start(cHostPort, Path.GetTempFileName());
            return cHostPort;
        }

        [Fact]
        public void ReturnsSelectedRows()
        {
            // The shared database starts empty, so only these two tables are listed, and ORDER BY
            // puts a before b despite creation order.
            var cTable = CMGlobal.GetDataFromJaldeFen(cServer, "CREATE TABLE b(x); CREATE TABLE a(x); SELECT name FROM sqlite_master ORDER BY name");
            Assert.Equal(2, cTable.Rows.Count);
            Assert.Equal("a", cTable.Rows[0]["name"]);
            Assert.Equal("b", cTable.Rows[1]["name"]);
        }

        [Fact]
        public void ServerErrorIsThrown()
        {
            var ex = Assert.Throws<Exception>(() => CMGlobal.GetDataFromJaldeFen(cServer, "SELECT * FROM missing"));
            Assert.Contains("no such table: missing", ex.Message);
        }

        [Fact]
        public void FailedStatusIsHttpRequestException()
        {
            var ex = Assert.Throws<HttpRequestException>(() => CMGlobal.GetDataFromJaldeFen(cServer + "/other", "SELECT 1"));
            Assert.Equal("Error!", ex.Message);
        }
    }
}
