// Part of the COFDM radio stand-in: reads text lines from a telnet client.
// CR, LF or both end a line; telnet option bytes and NUL are dropped.
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace CofdmDevice
{
    public class LineReader
    {
        private const int Iac = 255, Will = 251, Dont = 254, Sb = 250, Se = 240;

        private readonly Stream input;
        private bool lastCr = false;

        public LineReader(Stream stream)
        {
            input = new BufferedStream(stream);
        }

        // The next line, or null when the client has closed the connection.
        public async Task<string> ReadLine()
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = await ReadByte()) >= 0)
            {
                if (b == Iac)
                {
                    await SkipOption();
                    continue;
                }
                bool afterCr = lastCr;
                lastCr = b == '\r';
                if (b == '\n' && afterCr)
                    continue;
                if (b == '\r' || b == '\n')
                    return line.ToString();
                if (b != 0)
                    line.Append((char)b);
            }
            return null;
        }

        private async Task SkipOption()
        {
            int b = await ReadByte();
            if (b >= Will && b <= Dont)
            {
                await ReadByte();
            }
            else if (b == Sb)
            {
                int before = 0;
                while ((b = await ReadByte()) >= 0 && !(before == Iac && b == Se))
                    before = b;
            }
        }

        private async Task<int> ReadByte()
        {
            byte[] one = new byte[1];
            return await input.ReadAsync(one, 0, 1) == 1 ? one[0] : -1;
        }
    }
}
