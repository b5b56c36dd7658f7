/*
 * Runs a SQL query on a remote service and returns the rows as a DataTable. The SQL is wrapped in
 * an AdoxcRequest and posted as JSON, and the call blocks until the reply arrives. The reply is
 * read as an AdoxcResponse envelope: any transport failure or service error becomes an exception,
 * otherwise the ResultValue JSON string is turned into the table.
 */
using System;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Net.Http;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace Test.AdoxcWCF
{
    public class AdoxcRequest
    {
        private string formatSQL = "";
        public string FormatSQL
        {
            get { return formatSQL; }
            set { formatSQL = value; }
        }
        private string[] tableNames;
        public string[] TableNames
        {
            get { return tableNames; }
            set { tableNames = value; }
        }
    }

    /// <summary>
    /// The caller throws when Error is non-empty, and otherwise reads ResultValue as the table's
    /// JSON.
    /// </summary>
    public class AdoxcResponse
    {
        private string error = "";
        public string Error
        {
            get { return error; }
            set { error = value; }
        }
        private string resultValue = "";
        public string ResultValue
        {
            get { return resultValue; }
            set { resultValue = value; }
        }
    }

    static class  CMGlobal
    {
        /// <summary>
        /// One shared client serves every call, so connections are reused across queries.
        /// </summary>
        static internal HttpClient fHttpClient = new HttpClient();

        static internal DataTable GetDataFromJaldeFen(string str_JaldeFenServer, string str_SQL)
        {
            string requestUri = string.Format("http://{0}/JaldeFenAdox/AdoxcService.svc/QueryTable", str_JaldeFenServer);

            DataTable dt = new DataTable();

            var cContent = new StringContent(JsonConvert.SerializeObject(new AdoxcRequest { FormatSQL = str_SQL }),
                                      Encoding.UTF8,
                                      "application/json");

            // Blocks the calling thread on the async post until the response arrives.
            var response = fHttpClient.PostAsync(requestUri, cContent).GetAwaiter().GetResult();

            string cResult = string.Empty;
            string cErrorMsg = string.Empty;
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    cResult = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    cErrorMsg = ex.Message;
                }
            }
            else
            {
                // A failed status leaves cResult empty, so the else branch below throws with this
                // message.
                cErrorMsg = "Error!";
            }
            response.Dispose();

            string strError = string.Empty;
            string strResultValue = string.Empty;
            // A successful reply with an empty body also throws, with an empty message.
            if (!string.IsNullOrEmpty(cResult))
            {
                AdoxcResponse cAdoxcResponse = JsonConvert.DeserializeObject<AdoxcResponse>(cResult);
                strError = cAdoxcResponse.Error;
                strResultValue = cAdoxcResponse.ResultValue;
            }
            else
            {
                throw new HttpRequestException(cErrorMsg);
            }

            // A service-side error takes precedence over any result value.
            if (!string.IsNullOrEmpty(strError))
            {
                throw new Exception(strError);
            }

            // With no error and no ResultValue, the empty DataTable created above is returned,
            // without columns.
            if (!string.IsNullOrEmpty(strResultValue))
            {
                dt = JsonConvert.DeserializeObject<DataTable>(strResultValue);
            }

            return dt;
        }
    }
}
