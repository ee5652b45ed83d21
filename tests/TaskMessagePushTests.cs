using System;
using System.IO;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using PeldaVik.U8.MA.MessageCenterPlugin;
using Xunit;

// Both tests bind port 80, the port that the plug-in's IIS look-up answers here, so they stay in one class.
public class TaskMessagePushTests : IDisposable
{
    private const string Prefix = "http://localhost:80/U8Auditwebsite/";
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test seeds and deletes its own
    /// database file.
    /// </summary>
    private readonly string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

    public TaskMessagePushTests()
    {
        using (SqliteConnection con = new SqliteConnection("Data Source=" + db))
        {
            con.Open();
            SqliteCommand command = con.CreateCommand();
            // These rows map person P001 to user demo and voucher type PU01 to app app-pu; the
            // first test depends on both.
            command.CommandText = File.ReadAllText("u8.sql")
                + "INSERT INTO UserHrPersonContro VALUES ('P001', 'demo');"
                + "INSERT INTO VouchAPPMappingTable VALUES ('PU01', 'app-pu');";
            command.ExecuteNonQuery();
        }
        Environment.SetEnvironmentVariable("U8_CONNSTRING", "Data Source=" + db);
        Environment.SetEnvironmentVariable("U8_APPSERVER", "localhost");
    }

    public void Dispose()
    {
        // Pooled SQLite connections may still hold the file open; clearing the pools first lets
        // File.Delete remove it.
        SqliteConnection.ClearAllPools();
        File.Delete(db);
    }

    [Fact]
    public void PushesTheTaskWithTheMappedUserAndApp()
    {
        // PU01 and P001 match the seeded rows, so user and app come from the database, while
        // account, taskId and voucher type pass straight into account, parameter and statusflag.
        var seen = Endpoint.Exchange(Prefix, 200, "{\"flag\":\"0\"}",
            () => TaskMessagePush.PushEx("T1", "PU01", "请审批", "token", "001", "P001"));
        XElement x = XElement.Parse(seen.Body);
        Assert.Equal("{\"flag\":\"0\"}", seen.Reply);
        Assert.Equal("message", x.Name.LocalName);
        Assert.Equal("0", (string)x.Element("type"));
        Assert.Equal("demo", (string)x.Element("user"));
        Assert.Equal("001", (string)x.Element("account"));
        Assert.Equal("请审批", (string)x.Element("content"));
        Assert.Equal("app-pu", (string)x.Element("app"));
        Assert.Equal("T1", (string)x.Element("parameter"));
        Assert.Equal("PU01", (string)x.Element("statusflag"));
    }

    [Fact]
    public void UnmappedPersonAndVoucherStillPushWithEmptyUserAccountAndApp()
    {
        var seen = Endpoint.Exchange(Prefix, 200, "{\"flag\":\"0\"}",
            () => TaskMessagePush.PushEx("T2", "XX", "x", "token", null, "P999"));
        XElement x = XElement.Parse(seen.Body);
        Assert.Equal("", (string)x.Element("user"));
        Assert.Equal("", (string)x.Element("account"));
        Assert.Equal("", (string)x.Element("app"));
    }
}
