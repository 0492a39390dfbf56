/*
 * Writes timestamped text, optionally tagged with an id, to errors.log, and also to the console
 * when a debugger is attached. The exception overloads first flatten an exception chain into text,
 * and every path ends in Log(string, string).
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace Prilerel
{
    public static class Logger
    {
        public static void Log(Exception e)
        {
            Log(e, null);
        }

        /// <summary>
        /// Collects the message of the exception and of each inner exception, one per line. Because
        /// e is reassigned while walking the chain, only the innermost stack trace is added.
        /// </summary>
        public static void Log(Exception e, string troubleId)
        {
            var errorMessageBuilder = new StringBuilder(200);
            errorMessageBuilder.AppendLine(e.Message);

            while (e.InnerException != null)
            {
                e = e.InnerException;
                errorMessageBuilder.AppendLine(e.Message);
            }

            Log(string.Format("{0}{1}", errorMessageBuilder, e.StackTrace), troubleId);
        }

        public static void Log(string text)
        {
            Log(text, null);
        }

        public static void Log(string text, string troubleId)
        {
            // The layout is "[time] ", then " <id>" when an id is given, then the text.
            var message = new StringBuilder(200);
            message.Append("[");
            message.Append(DateTime.Now);
            message.Append("] ");
            if (troubleId != null)
            {
                message.Append(" <");
                message.Append(troubleId);
                message.Append(">");
            }
            message.Append(text);

            if (Debugger.IsAttached)
            {
                Console.WriteLine(message);
            }

            // Seeking to the end makes OpenOrCreate append, and any write failure is swallowed so
            // logging never throws to the caller.
            try
            {
                using (FileStream stream = File.Open("errors.log", FileMode.OpenOrCreate))
                {
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        stream.Position = stream.Length;
                        sw.WriteLine(message);
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
