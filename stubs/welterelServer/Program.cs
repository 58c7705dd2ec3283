// Plain stand-in for the frp client (frpc) that Welterel runs as welterelServer.exe -c <config>: the
// tunnel server is not rebuilt here. It reads the config, reports each proxy in it as started, the way
// frpc logs it (Lib/frps.cs waits for "[name] start proxy success"), and runs until it is stopped.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

class Program
{
    static int Main(string[] args)
    {
        int at = Array.IndexOf(args, "-c");
        if (at < 0 || at + 1 >= args.Length || !File.Exists(args[at + 1]))
        {
            Console.WriteLine("[E] config file not found, use -c <file>");
            return 1;
        }
        foreach (string line in File.ReadAllLines(args[at + 1]))
        {
            Match setting = Regex.Match(line, @"^\s*server_addr\s*=\s*(\S+)");
            Match proxy = Regex.Match(line, @"^\s*\[(.+)\]\s*$");
            if (setting.Success)
            {
                Console.WriteLine("[I] login to server " + setting.Groups[1].Value + " success");
            }
            else if (proxy.Success && proxy.Groups[1].Value != "common")
            {
                Console.WriteLine("[I] [" + proxy.Groups[1].Value + "] start proxy success");
            }
        }
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
