// Stand-in for the Telnet package (PrimS.Telnet), which the registry here does not serve.
// It holds only what MainWindow.xaml.cs calls: a telnet client over a real TCP connection
// that logs in and sends and reads text lines. Telnet option bytes from the server are dropped.
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PrimS.Telnet
{
    public class Client
    {
        private const byte Iac = 255, Will = 251, Dont = 254, Sb = 250, Se = 240;

        private readonly TcpClient tcp;
        private readonly NetworkStream stream;
        private readonly StringBuilder received = new StringBuilder();
        private volatile bool closed = false;

        // Connects at once; throws when the host can't be reached.
        public Client(string host, int port, CancellationToken token)
        {
            tcp = new TcpClient(host, port);
            stream = tcp.GetStream();
            Task.Run(() => ReadLoop(token));
        }

        public bool IsConnected
        {
            get { return !closed && tcp.Connected; }
        }

        public async Task<bool> TryLoginAsync(string userName, string password, int loginTimeoutMs)
        {
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(loginTimeoutMs);
                if (await ReadAsync(":", true, timeout) == null)
                    return false;
                await WriteLine(userName);
                if (await ReadAsync(":", true, timeout) == null)
                    return false;
                await WriteLine(password);
                return await ReadAsync(">", true, timeout) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task WriteLine(string command)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(command + "\n");
            await stream.WriteAsync(bytes, 0, bytes.Length);
        }

        // The text received until it ends with the terminator, or what came before the timeout.
        public async Task<string> TerminatedReadAsync(string terminator, TimeSpan timeout)
        {
            string text = await ReadAsync(terminator, false, timeout);
            if (text != null)
                return text;
            lock (received)
            {
                text = received.ToString();
                received.Clear();
            }
            return text;
        }

        // Takes the text through the terminator, with the white space after it, once it has come:
        // its first place, or, when atEnd, only the end of all that came. Null on timeout or close.
        private async Task<string> ReadAsync(string terminator, bool atEnd, TimeSpan timeout)
        {
            DateTime deadline = DateTime.Now + timeout;
            while (true)
            {
                lock (received)
                {
                    string text = received.ToString();
                    string trimmed = text.TrimEnd();
                    int at = atEnd ? (trimmed.EndsWith(terminator, StringComparison.Ordinal) ? trimmed.Length - terminator.Length : -1)
                                   : text.IndexOf(terminator, StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        int end = at + terminator.Length;
                        while (end < text.Length && char.IsWhiteSpace(text[end]))
                            end++;
                        received.Remove(0, end);
                        return text.Substring(0, end);
                    }
                }
                if (closed || DateTime.Now >= deadline)
                    return null;
                await Task.Delay(10);
            }
        }

        private async Task ReadLoop(CancellationToken token)
        {
            byte[] buffer = new byte[4096];
            int skip = 0;           // option bytes still to drop
            bool inSub = false;     // inside a subnegotiation, dropped up to IAC SE
            bool iac = false;       // the byte before was IAC
            try
            {
                int n;
                while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    StringBuilder text = new StringBuilder();
                    for (int i = 0; i < n; i++)
                    {
                        byte b = buffer[i];
                        if (skip > 0)
                        {
                            skip--;
                        }
                        else if (iac)
                        {
                            iac = false;
                            if (b == Iac && !inSub)
                                text.Append((char)b);
                            else if (b == Sb)
                                inSub = true;
                            else if (b == Se)
                                inSub = false;
                            else if (b >= Will && b <= Dont)
                                skip = 1;
                        }
                        else if (b == Iac)
                        {
                            iac = true;
                        }
                        else if (!inSub && b != 0)
                        {
                            text.Append((char)b);
                        }
                    }
                    lock (received)
                    {
                        received.Append(text);
                    }
                }
            }
            catch (Exception)
            {
            }
            closed = true;
        }
    }
}
