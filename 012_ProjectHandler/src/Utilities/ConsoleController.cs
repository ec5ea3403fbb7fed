/*
 * Sends a message and a newline to standard output.
 */
using System;

namespace Project.Handler.Utilities
{
    class ConsoleController
    {
        public static void WriteLine(string msg)
        {
            Console.WriteLine(msg);
        }
    }
}
