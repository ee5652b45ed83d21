/*
 * Checks MessagePush.Push against a listener on a free loopback port. A 200 reply comes back
 * unchanged together with the method, content type and body that were sent, while an error status
 * becomes a flag -1 reply.
 */
using System.Net;
using System.Net.Sockets;
using PeldaVik.U8.MA.MessageCenterPlugin;
using Xunit;

public class MessagePushTests
{
    private static string FreePrefix()
    {
        // Port 0 lets the OS pick an unused port; the probe stops at once so HttpListener can then
        // bind that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://localhost:" + port + "/U8Auditwebsite/";
    }

    [Fact]
    public void PostsTheMessageAsUtf8XmlAndReturnsTheReply()
    {
        string prefix = FreePrefix();
        // The Chinese content shows that the body goes out and is read back as UTF-8, byte for
        // byte.
        string message = "<message><user>u1</user><content>请审批</content></message>";
        var seen = Endpoint.Exchange(prefix, 200, "{\"flag\":\"0\"}", () => MessagePush.Push(message, prefix + "MAPush.ashx"));
        Assert.Equal("{\"flag\":\"0\"}", seen.Reply);
        Assert.Equal("POST", seen.Method);
        Assert.Equal("application/xml;charset=utf-8", seen.ContentType);
        Assert.Equal(message, seen.Body);
    }

    [Fact]
    public void AnErrorStatusReturnsFlagMinusOne()
    {
        string prefix = FreePrefix();
        var seen = Endpoint.Exchange(prefix, 400, "bad", () => MessagePush.Push("hello", prefix + "MAPush.ashx"));
        Assert.Equal("{\"flag\":\"-1\"}", seen.Reply);
    }
}
