// Stand-in for CAT_Checker.exe, the separate checker program that Starter launches; its source is
// not part of this project. It only reports that it started and where.
using System;
using System.IO;

namespace CAT_Checker
{
    static class Program
    {
        public static void Main()
        {
            Console.WriteLine("CAT_Checker stand-in started in " + Directory.GetCurrentDirectory());
        }
    }
}
