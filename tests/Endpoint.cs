/*
 * Gives each test a one-shot fake endpoint. Exchange binds the prefix, serves a single request on
 * a pool thread and runs push on the calling thread meanwhile, so the push's HTTP call finds a
 * listener already waiting.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

static class Endpoint
{
    // Serves one request on prefix while push runs, answering status and reply; gives back what push returned and the request.
    public static (string Reply, string Method, string ContentType, string Body) Exchange(string prefix, int status, string reply, Func<string> push)
    {
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task<(string, string, string)> served = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply));
                context.Response.Close();
                return (context.Request.HttpMethod, context.Request.ContentType, body);
            });
            string answer = push();
            // A push that never reaches the endpoint leaves GetContext blocked, so this bounded
            // wait raises TimeoutException instead of hanging the test.
            if (!served.Wait(TimeSpan.FromSeconds(10)))
                throw new TimeoutException("the endpoint got no request");
            return (answer, served.Result.Item1, served.Result.Item2, served.Result.Item3);
        }
    }
}
