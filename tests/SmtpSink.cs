/*
 * Stands in for a mail server in tests: it accepts SMTP sessions on a background thread and
 * records envelope recipients and message bodies in two lists, which tests read after Stop. The
 * constructor starts listening before the thread runs, so connections made straight away wait in
 * the queue. Every command gets a fixed success reply, so any client sequence is accepted.
 */
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SelsaRo.U8.HR.Performance.Web.BL.Tests
{
    // 127.0.0.1:25 上的 SMTP 收信端，记下每封信的收件人与正文；最多收 messages 封，或等 10 秒后停止
    public sealed class SmtpSink
    {
        private readonly TcpListener _Listener = new TcpListener(IPAddress.Loopback, 25);
        private readonly Thread _Thread;
        public readonly ArrayList Recipients = new ArrayList();
        public readonly ArrayList Bodies = new ArrayList();

        public SmtpSink(int messages)
        {
            _Listener.Start();
            _Thread = new Thread(() => Serve(messages));
            _Thread.IsBackground = true;
            _Thread.Start();
        }

        private void Serve(int messages)
        {
            _Listener.Server.ReceiveTimeout = 10000;
            // Poll waits up to 10,000,000 microseconds (10 s) for a pending connection; the loop
            // ends after the requested count or after the first 10-second gap.
            for (int i = 0; i < messages && _Listener.Server.Poll(10000000, SelectMode.SelectRead); i++)
            {
                using (TcpClient client = _Listener.AcceptTcpClient())
                {
                    client.ReceiveTimeout = 10000;
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
                    writer.AutoFlush = true;
                    writer.Write("220 sink\r\n");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Commands are matched on their first four characters regardless of case;
                        // shorter lines are used whole.
                        string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpper() : line.ToUpper();
                        // Keeps the text after the colon with spaces and angle brackets trimmed.
                        if (verb == "RCPT") Recipients.Add(line.Substring(line.IndexOf(':') + 1).Trim(' ', '<', '>'));
                        if (verb == "DATA")
                        {
                            writer.Write("354 go\r\n");
                            StringBuilder body = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".") body.AppendLine(line);
                            Bodies.Add(body.ToString());
                        }
                        if (verb == "QUIT")
                        {
                            writer.Write("221 bye\r\n");
                            break;
                        }
                        // This also answers the end of DATA with 250, which the client waits for;
                        // EHLO gets a two-line reply.
                        writer.Write(verb == "EHLO" ? "250-sink\r\n250 OK\r\n" : "250 OK\r\n");
                    }
                }
            }
        }

        public void Stop()
        {
            // Waits up to 15 s for the serving loop to end, then closes the listener.
            _Thread.Join(15000);
            _Listener.Stop();
        }
    }
}
