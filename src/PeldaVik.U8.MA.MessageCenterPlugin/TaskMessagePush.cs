/*
 * Builds a task notification for a voucher and pushes it to the audit web app on the login's
 * application server. PushEx resolves the login token into session data. It uses that session's
 * connection string to map the incoming person number to a user id and the voucher type to an app
 * id, then wraps everything in a message XML element. GetIISPort reads the IIS configuration to
 * find the app's port, and MessagePush.Push posts the XML. Both helpers catch their own errors and
 * return a default, so a failed lookup becomes a null field or port 80 rather than an exception.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using UFSoft.U8.Framework.Login.UI;
using System.Xml.Linq;
namespace PeldaVik.U8.MA.MessageCenterPlugin
{
    public class TaskMessagePush
    {

        
 
        /// <summary>
        /// The response string from PushEx is discarded, so callers of Push cannot see whether
        /// delivery failed.
        /// </summary>
        public static void Push(string taskId, string voucherType, string message, string loginToken, string account, string userId)
        {

            PushEx(taskId, voucherType, message, loginToken, account, userId);
        }



        public static string PushEx(string taskId, string voucherType, string message, string loginToken, string account, string userId)
        {
            System.Diagnostics.Debugger.Log(0, "MAPUSH", "####################PushEx");
             UFSoft.U8.Framework.LoginContext.UserData loginInfo = (new clsLogin()).GetLoginInfo(loginToken);
             // The userId argument is used as a person number and then replaced by the mapped user
             // id. If no row matches, it becomes null, and the user element is written empty
             // because XElement ignores null content.
             userId = GetDataFromDb<string>(loginInfo.ConnString, "select cuser_id from UserHrPersonContro where cPsn_num = ?", userId);
          
               string appid = GetDataFromDb<string>(loginInfo.ConnString,
                    "select ProcessAppID  from VouchAPPMappingTable where cBizObjectID = ?", voucherType);

            XElement x = new XElement("message");

            x.Add(new XElement("type", 0));
            x.Add(new XElement("user", userId));
            x.Add(new XElement("account", account ?? string.Empty));
            x.Add(new XElement("content", message));
            x.Add(new XElement("app", appid ?? string.Empty));
            x.Add(new XElement("parameter", taskId));
            x.Add(new XElement("statusflag", voucherType));
            // The host is the login's AppServer, and the port is looked up for the U8Auditwebsite
            // app on that host, defaulting to 80.
            string url = string.Format("http://{0}:{1}/U8Auditwebsite/MAPush.ashx", loginInfo.AppServer, GetIISPort(loginInfo.AppServer, "U8Auditwebsite"));
            System.Diagnostics.Debugger.Log(0, "MAPUSH", "####################PushEx URL:"+url);
            return MessagePush.Push(x.ToString(), url);
        }
        /// <summary>
        /// GetDataFromDb 从U8中查询数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="connectString"></param>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static T GetDataFromDb<T>(string connectString, string sql, params object[] parameters)
        {
           
            // The connection is disposed when the method returns, including the DataTable path,
            // because the adapter has already filled the table by then.
            using (OleDbConnection con = new OleDbConnection(connectString))
            {
                try
                {
                    con.Open();

                    #region Data

                    OleDbCommand command = con.CreateCommand();
                    command.CommandText = sql; 
                    if (parameters != null)
                    {
                        // OleDb binds "?" placeholders by position, so values bind in array order
                        // and the "?" name is irrelevant. A null value is sent as an empty string.
                        foreach (object value in parameters)
                            command.Parameters.AddWithValue("?", value ?? string.Empty);
                    }
                    // Asking for a DataTable returns the first table of the filled DataSet. Any
                    // other T takes ExecuteScalar's first column of the first row, which is null
                    // when there are no rows. A cast that fails, such as to a value type, falls to
                    // the catch.
                    if (typeof(T) == typeof(System.Data.DataTable))
                    {
                        OleDbDataAdapter dataAdapter = new OleDbDataAdapter(command);
                        DataSet dataSet = new DataSet();
                        dataAdapter.Fill(dataSet);
                        return (T)((object)dataSet.Tables[0]);
                    }
                    else
                    {
                        return (T)command.ExecuteScalar();
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("U8MA PUSH ERROR: SQL Error :" + ex.ToString());
                    // Connection, SQL and cast errors are only logged, so callers receive null for
                    // strings instead of an exception.
                    return default(T);
                }
            }
        }

        #region GetIISPort
        private static int GetIISPort(string hostName, string appName = null)
        {
            int port = 80;
            if (string.IsNullOrEmpty(hostName))
                hostName = "localhost";
            if (string.IsNullOrEmpty(appName))
                appName = "EIS";
            // The path addresses the IIS metabase web service on the host through
            // DirectoryServices. Each site below it is scanned for the app.
            string adPath = string.Format("IIS://{0}/w3svc", hostName);
            try
            {
                System.DirectoryServices.DirectoryEntry entry = new System.DirectoryServices.DirectoryEntry(adPath);

                foreach (System.DirectoryServices.DirectoryEntry site in entry.Children)
                {
                    if (!site.SchemaClassName.Equals("IIsWebServer", StringComparison.OrdinalIgnoreCase))
                        continue;
                    foreach (System.DirectoryServices.DirectoryEntry child in site.Children)
                    {

                        if (!child.SchemaClassName.Equals("IIsWebVirtualDir", StringComparison.OrdinalIgnoreCase))
                            continue;
                        // The app name is matched case-insensitively against entries beneath each
                        // virtual directory of a site, and the first match decides the result.
                        foreach (System.DirectoryServices.DirectoryEntry root in child.Children)
                        {
                            if (!root.Name.Equals(appName, StringComparison.OrdinalIgnoreCase))
                                continue;
                            // The port comes from the enclosing site's bindings, and only the
                            // first binding is used when there are several.
                            var bindings = site.Properties["ServerBindings"].Value;
                            var bindingString = string.Empty;
                            if (bindings is Array)
                            {
                                var ss = (object[])bindings;
                                //绑定信息
                                bindingString = ss[0].ToString();
                            }
                            else
                            {
                                bindingString = bindings.ToString()   ; 
                            }
                            try
                            {
                                // Bracketed text is removed first, and the second colon-separated
                                // part is the port. For example, ":8080:" splits into "", "8080",
                                // "" and gives 8080, and "[h]:81:" becomes ":81:" and gives 81.
                                var splStr = System.Text.RegularExpressions.Regex.Replace(bindingString, "\\[.*\\]", "").Split(':');

                                return int.Parse(splStr[1]);
                            }
                            catch (Exception)
                            {
                                // A binding with no parsable port falls back to 80.
                                return port;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Log(0, null, ex.Message);
            }
            // When no site holds the app, or reading the IIS configuration fails, the result is
            // 80.
            return port;
        }
        #endregion
    }
}
