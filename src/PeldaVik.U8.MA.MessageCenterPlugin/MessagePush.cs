/*
 * Sends a message body to an HTTP endpoint as a UTF-8 XML POST and returns the response text. If
 * no endpoint is given it uses a fixed local one. A non-OK status or any exception returns the
 * same JSON failure string, so callers can only detect failure by that string.
 */
using System;
using System.IO;

using System.Net;
using System.Text;

namespace PeldaVik.U8.MA.MessageCenterPlugin
{
    public class MessagePush
    {
        public static string Push(string message, string url = null)
        {
            try
            {
                // A null or empty url both select the built-in local endpoint.
                if(string.IsNullOrEmpty(url))
                    url = "http://127.0.0.1/U8Auditwebsite/MAPush.ashx";
                HttpWebRequest req = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
                req.Method = "POST";
                req.KeepAlive = false;
                req.ContentType = "application/xml;charset=utf-8";
                // Disposing the writer closes the request stream, and that must happen before
                // GetResponse sends the request.
                using (StreamWriter writer = new StreamWriter(req.GetRequestStream(), Encoding.UTF8))
                {
                    writer.Write(message);
                }
                req.Timeout = 60000;

                // GetResponse throws WebException for most error statuses, so those cases go to
                // the catch rather than the else branch.
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();


                if (res.StatusCode == HttpStatusCode.OK)
                {
                    using (StreamReader reader = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                    {
                        return reader.ReadToEnd();

                    }
                }
                else
                { // 发送失败
                    return "{\"flag\":\"-1\"}";             
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debugger.Log(0, "MAPUSH", "############ PUSH" + ex.Message);
                return "{\"flag\":\"-1\"}";
            }
        }
    }
}
