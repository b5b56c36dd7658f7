// Stand-in for the AdoxcService.svc server, which can't be had here: it serves QueryTable
// by running the posted FormatSQL on a SQLite database file.
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using Test.AdoxcWCF;

namespace AdoxcService
{
    public static class Server
    {
        static void Main(string[] args)
        {
            Start(args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on str_HostPort, then answers QueryTable from the database file str_Database on a background thread.
        /// </summary>
        public static void Start(string str_HostPort, string str_Database)
        {
            var cListener = new HttpListener();
            cListener.Prefixes.Add(string.Format("http://{0}/JaldeFenAdox/AdoxcService.svc/QueryTable/", str_HostPort));
            cListener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var cContext = cListener.GetContext();
                    if (cContext.Request.Url.AbsolutePath.TrimEnd('/') != "/JaldeFenAdox/AdoxcService.svc/QueryTable")
                    {
                        cContext.Response.StatusCode = 404;
                        cContext.Response.Close();
                        continue;
                    }
                    // Like the service, Error is null unless the query fails.
                    var cResponse = new AdoxcResponse { Error = null };
                    try
                    {
                        var cRequest = JsonConvert.DeserializeObject<AdoxcRequest>(new StreamReader(cContext.Request.InputStream).ReadToEnd());
                        var cTable = new DataTable();
                        using (var cConnection = new SqliteConnection("Data Source=" + str_Database))
                        {
                            new SqliteDataAdapter(cRequest.FormatSQL, cConnection).Fill(cTable);
                        }
                        cResponse.ResultValue = JsonConvert.SerializeObject(cTable);
                    }
                    catch (Exception ex)
                    {
                        cResponse.Error = ex.Message;
                    }
                    byte[] cBody = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(cResponse));
                    cContext.Response.OutputStream.Write(cBody, 0, cBody.Length);
                    cContext.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }
    }
}
