using System;
using CaltaFen.Framework;

namespace FrameworkExample
{
    /// <summary>
    /// Sends a message through part 002's Utility.EmailNotification (email.config in the working folder).
    ///   mono FrameworkExample.exe TO SUBJECT BODY
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: FrameworkExample TO SUBJECT BODY");
                return;
            }
            var mail = new Utility.EmailNotification { To = args[0], Subject = args[1], Body = args[2], IsBodyHTML = false };
            mail.Send();
            Console.WriteLine(mail.SendMsg + " to " + mail.To);
        }
    }
}
