/*
 * Reads exactly the requested number of bytes from a stream and throws if the stream ends early.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Transporter;

internal static class Extensions
{
    private const int InitialBufferSize = 81920;
    public static async Task<byte[]> ReadLength(this Stream stream, int length, CancellationToken token)
    {
        // A length of zero returns an empty array without reading.
        var buffer = new byte[Math.Min(length, InitialBufferSize)];
        int bytesRead = 0;

        while (bytesRead < length)
        {
            if (bytesRead == buffer.Length)
                Array.Resize(ref buffer, (int)Math.Min(length, (long)buffer.Length * 2));
            int read = await stream.ReadAsync(buffer, bytesRead, buffer.Length - bytesRead, token);
            if (read == 0)
                throw new Exception("客户端已断开连接。");
            bytesRead += read;
        }
        return buffer;
    }
}
