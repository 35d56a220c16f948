// The phone stand-in at the console: it starts the app and shows its screens as text; type one command a line.
using System;
using System.Collections.Generic;

namespace Handset
{
    static class Program
    {
        static void Main()
        {
            using (var phone = PhoneApp.Launch(new Dictionary<string, string>()))
            {
                Console.WriteLine(phone.Screen);
                string command;
                while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
                {
                    if (command.Trim().Length > 0)
                        Console.WriteLine(phone.Send(command));
                }
            }
        }
    }
}
