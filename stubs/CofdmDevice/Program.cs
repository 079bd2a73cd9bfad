// Stand-in for the COFDM radio: a telnet AT-command device on 127.0.0.1, port 23.
// Usage: CofdmDevice <password> [mimo]
// It logs in the user "admin" with the given password, then answers one AT command a line;
// with "mimo" it is the MIMO model. Its settings last while it runs, across connections.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace CofdmDevice
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: CofdmDevice <password> [mimo]");
                return 2;
            }
            string password = args[0];
            Radio radio = new Radio(args.Length > 1 && args[1] == "mimo");
            TcpListener listener = new TcpListener(IPAddress.Loopback, 23);
            listener.Start();
            Console.WriteLine("COFDM radio stand-in on 127.0.0.1:23");
            while (true)
            {
                TcpClient tcp = await listener.AcceptTcpClientAsync();
                _ = Serve(tcp, radio, password);
            }
        }

        private static async Task Serve(TcpClient tcp, Radio radio, string password)
        {
            using (tcp)
            {
                try
                {
                    NetworkStream stream = tcp.GetStream();
                    LineReader input = new LineReader(stream);
                    await Send(stream, "login: ");
                    string user = await input.ReadLine();
                    await Send(stream, "Password: ");
                    string given = await input.ReadLine();
                    if (user != "admin" || given != password)
                    {
                        await Send(stream, "\r\nLogin failed\r\n");
                        return;
                    }
                    await Send(stream, "\r\n>");
                    string line;
                    while ((line = await input.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length == 0)
                        {
                            await Send(stream, "\r\n>");
                            continue;
                        }
                        string answer;
                        lock (radio)
                        {
                            answer = radio.Answer(line);
                        }
                        Console.WriteLine(line + " -> " + answer.Replace("\r\n", " | "));
                        await Send(stream, "\r\n" + answer + "\r\n>");
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static async Task Send(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            await stream.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
