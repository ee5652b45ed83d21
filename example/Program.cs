// The start: does U8's part and no more, calling the plug-in as U8 would and printing the endpoint's reply.
using System;
using PeldaVik.U8.MA.MessageCenterPlugin;

class Program
{
    static void Main(string[] args)
    {
        // Six or more arguments take the task path, and any past the sixth are ignored. With one
        // argument the URL is passed as null.
        if (args.Length >= 6)
            Console.WriteLine(TaskMessagePush.PushEx(args[0], args[1], args[2], args[3], args[4], args[5]));
        else if (args.Length >= 1)
            Console.WriteLine(MessagePush.Push(args[0], args.Length > 1 ? args[1] : null));
        else
            Console.WriteLine("usage: example <message> [<url>] | example <taskId> <voucherType> <message> <loginToken> <account> <psnNum>");
    }
}
