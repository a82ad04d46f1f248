/*
 * Starts the host, then runs each trimmed console line as a command until input ends.
 */
using System;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
                Host.Run(line.Trim(), Console.Out);
        }
    }
}
