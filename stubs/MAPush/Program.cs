// Stand-in for the MAPush.ashx endpoint of U8Auditwebsite, U8's mobile-approval server, which pushes messages on to
// phones. For each POST it prints the <message> and answers {"flag":"0"}; a body that is not a <message> gets status 400.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

class Program
{
    static void Main()
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://+:80/U8Auditwebsite/");
        listener.Start();
        Console.WriteLine("MAPush stand-in listening on http://+:80/U8Auditwebsite/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string reply = "{\"flag\":\"0\"}";
            try
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    XElement x = XElement.Parse(reader.ReadToEnd());
                    if (x.Name != "message")
                        throw new FormatException("not a <message>: " + x.Name);
                    Console.WriteLine("user={0} account={1} app={2} parameter={3} statusflag={4} content={5}",
                        (string)x.Element("user"), (string)x.Element("account"), (string)x.Element("app"),
                        (string)x.Element("parameter"), (string)x.Element("statusflag"), (string)x.Element("content"));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("rejected: " + ex.Message);
                context.Response.StatusCode = 400;
                reply = ex.Message;
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
