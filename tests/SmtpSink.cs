/*
 * Accepts SMTP connections on a background thread, one at a time. For each DATA command it records
 * the commands received so far on that connection together with the message lines. Every other
 * command gets a 250 reply, except QUIT, which gets 221 and closes the connection; DATA gets 354
 * and then 250 after the lone dot. Dispose stops the listener, which makes the blocked accept
 * throw; the exception is caught and the thread ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OCSCM.Tests
{
    /// <summary>
    /// A mail server on 127.0.0.1:25 for the notification tests: it takes each message and keeps
    /// its envelope and data.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 25);
        /// <summary>
        /// The server thread adds to Messages under a lock on the list itself.
        /// </summary>
        public readonly List<string> Messages = new List<string>();

        public SmtpSink()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                // Connections are served one after another. The loop ends only through one of the
                // caught exceptions.
                while (true)
                    using (TcpClient client = _listener.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                    using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        StringBuilder message = new StringBuilder();
                        writer.WriteLine("220 localhost");
                        for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                        {
                            message.AppendLine(line);
                            // The verb is the first space-separated word, upper-cased, so
                            // lowercase commands match too.
                            string verb = line.Split(' ')[0].ToUpperInvariant();
                            if (verb == "DATA")
                            {
                                writer.WriteLine("354 go on");
                                // Message lines are read up to the lone dot, which is not
                                // recorded. Because message already holds the envelope, tests find
                                // the RCPT TO lines in the same text as the body.
                                for (line = reader.ReadLine(); line != null && line != "."; line = reader.ReadLine())
                                    message.AppendLine(line);
                                lock (Messages)
                                    Messages.Add(message.ToString());
                                writer.WriteLine("250 queued");
                            }
                            else if (verb == "QUIT")
                            {
                                writer.WriteLine("221 bye");
                                break;
                            }
                            else
                                writer.WriteLine(verb == "EHLO" ? "250 localhost" : "250 ok");
                        }
                    }
            }
            catch (Exception ex) when (ex is SocketException || ex is IOException || ex is ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
