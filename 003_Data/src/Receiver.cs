/*
 * Connects to a TCP server and, on a background task, reads frames made of a 4-byte length prefix
 * followed by a MessagePack body. Each body is deserialized as FrameDataDTO and handed to
 * DataReceived subscribers on that background thread. The loop stops when Close runs, the external
 * token is cancelled, or any read or deserialize step throws, and then disposes the receiver.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Data.DTO;
using MessagePack;

namespace Data;

public class Receiver : IDisposable
{
    /// <summary>
    /// Cancelled by Close; checked together with the optional external token before each frame.
    /// </summary>
    private readonly CancellationTokenSource _innerCts = new();
    private readonly TcpClient _client;
    private readonly NetworkStream _stream;
    private readonly CancellationToken? _token;
    private bool _disposed;

    public event EventHandler<FrameDataDTO> DataReceived;

    public Receiver(string serverIp, int port, CancellationToken? token = null)
    {
        _client = new TcpClient(serverIp, port);
        _stream = _client.GetStream();
        _token = token;
        // 外部令牌取消时同样关闭连接
        token?.Register(Close);
        // The connection is opened before this starts, so the receive loop begins as soon as
        // construction ends.
        Task.Run(StartReceiving); // 启动接收任务
    }

    private void StartReceiving()
    {
        // The pattern is true when no external token was given or it is not yet cancelled.
        while (_token is not { IsCancellationRequested: true } && !_innerCts.Token.IsCancellationRequested)
        {
            try
            {
                // 1. 读取4字节长度前缀
                var lengthBuffer = new byte[4];
                ReadFully(lengthBuffer);
                // BitConverter uses the host's byte order; on a little-endian host the prefix
                // bytes 10 00 00 00 give 16.
                int bodyLength = BitConverter.ToInt32(lengthBuffer, 0);

                // 2. 读取Body
                var body = ReadBody(bodyLength);

                // 3. 反序列化Body
                var fd = MessagePackSerializer.Deserialize<FrameDataDTO>(body);

                // 触发事件
                DataReceived?.Invoke(this, fd);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Error receiving data: {e.Message}");
                // 当出现异常时，关闭连接并退出循环
                _client.Close();
                // Any failure ends the loop for good; no reconnect is attempted.
                break;
            }
        }

        // Runs on every exit path, whether from cancellation or an exception.
        Dispose();
    }

    private byte[] ReadBody(int length)
    {
        if (length < 0) throw new InvalidDataException($"Invalid body length: {length}");

        // 按实际到达的数据分块读取，避免按长度前缀一次性分配
        using var ms = new MemoryStream();
        // The buffer is capped at 81920 bytes; a 200000-byte body is copied in at least three
        // reads.
        var chunk = new byte[Math.Min(length, 81920)];
        var remaining = length;
        while (remaining > 0)
        {
            var read = _stream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
            // A read of zero means the stream ended, so a shorter body than announced is returned.
            if (read == 0) break;
            ms.Write(chunk, 0, read);
            remaining -= read;
        }

        return ms.ToArray();
    }

    private void ReadFully(byte[] buffer)
    {
        var offset = 0;
        while (offset < buffer.Length)
        {
            var read = _stream.Read(buffer, offset, buffer.Length - offset);
            // A closed stream stops the loop early, leaving the unread bytes of the buffer as
            // zero.
            if (read == 0) break;
            offset += read;
        }
    }

    public void Close()
    {
        // Cancellation is checked only between frames, so the connection is closed too: that
        // ends a read that is waiting for data.
        _innerCts.Cancel(); // 停止接收任务
        _client.Close();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Dispose can be reached from both the receive loop and the caller, so repeated calls do
        // nothing.
        if (_disposed) return;

        // The finalizer passes false and skips the managed stream and client.
        if (disposing)
        {
            // 清理管理资源
            _stream?.Close();
            _client?.Close();
        }

        _disposed = true;
    }

    ~Receiver()
    {
        // 确保在对象回收时也进行资源清理 (以防Dispose未被调用)
        Dispose(false);
    }
}
