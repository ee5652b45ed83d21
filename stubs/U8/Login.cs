// Stand-in for U8's sign-in framework (UFSoft.U8.Framework), which can't be had here: GetLoginInfo hands back
// the login that U8 would give for the token, from the settings U8_CONNSTRING and U8_APPSERVER.
using System;
using UFSoft.U8.Framework.LoginContext;

namespace UFSoft.U8.Framework.LoginContext
{
    public class UserData
    {
        public string ConnString { get; set; }
        public string AppServer { get; set; }
    }
}

namespace UFSoft.U8.Framework.Login.UI
{
    public class clsLogin
    {
        public UserData GetLoginInfo(string loginToken)
        {
            return new UserData
            {
                ConnString = Environment.GetEnvironmentVariable("U8_CONNSTRING"),
                AppServer = Environment.GetEnvironmentVariable("U8_APPSERVER")
            };
        }
    }
}
