/*
 * Collects tagged debug lines in a queue that holds at most 500, dropping the oldest first, and
 * joins them into one newline-separated text. Adding and reading both lock the queue, so they
 * never interleave.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Siphon_Spirit
{
    // Keeps the latest debug messages for the crash report.
    public class Debugger
    {
        public enum DebugType { General, ImageLoading, MousePositioning }

        private const int maxMessages = 500;

        private Queue<string> messages = new Queue<string>();

        // Screen and scaling details, set each frame in fullscreen
        public string SpecialMessage = "";

        public void AddDebugMessage(string message, DebugType type)
        {
            lock (messages)
            {
                // Each entry is the type name, a tab, then the text, for example "ImageLoading:\t"
                // followed by the message.
                messages.Enqueue(type + ":\t" + message);
                if (messages.Count > maxMessages)
                {
                    messages.Dequeue();
                }
            }
        }

        public override string ToString()
        {
            lock (messages)
            {
                return string.Join(Environment.NewLine, messages);
            }
        }
    }
}
