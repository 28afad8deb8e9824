/*
 * Stands in for an SMTP server on loopback. The constructor starts listening and a background task
 * serves one connection at a time, keeping each message's text in Mails. Dispose stops the
 * listener, which makes the blocked accept throw and ends the task through the catch blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ePEP.Tests
{
    /// <summary>
    /// Receives the mails the code under test sends to 127.0.0.1:25250 (the test run's mail settings)
    /// while a test runs.
    /// </summary>
    sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// The port is fixed, so a second sink started while one is still open fails in Start with
        /// a SocketException.
        /// </summary>
        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 25250);
        public readonly List<string> Mails = new List<string>();

        public SmtpSink()
        {
            _listener.Start();
            Task.Run(() =>
            {
                try
                {
                    while (true)
                        using (TcpClient client = _listener.AcceptTcpClient())
                            Receive(client.GetStream());
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            });
        }

        void Receive(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 sink");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string verb = line.Split(' ')[0].ToUpperInvariant();
                if (verb == "QUIT") { writer.WriteLine("221 bye"); return; }
                // Every command other than DATA and QUIT gets 250, with no check of its arguments.
                if (verb != "DATA") { writer.WriteLine("250 ok"); continue; }
                writer.WriteLine("354 go on");
                var mail = new StringBuilder();
                // The message ends at a line holding only "."; a closed stream also ends it.
                while ((line = reader.ReadLine()) != null && line != ".")
                    mail.AppendLine(line);
                // The lock guards the list against readers on the test thread. The mail is added
                // before "250 queued" is sent, so a client that waits for that reply finds its
                // mail already in Mails.
                lock (Mails) Mails.Add(mail.ToString());
                writer.WriteLine("250 queued");
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
