/*
 * Frames Message objects over a TCP stream as a 4-byte length prefix followed by MessagePack
 * bytes. Sends go onto a queue that a background loop, started in the constructor, drains; a
 * semaphore counts the pending messages. Receives are read directly by the caller. An optional
 * callback may drop messages when the queue backs up, and a failure in the send loop disposes the
 * instance.
 */
using Data;
using MessagePack;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Transporter;

public class DataTransporter : IDisposable
{
    /// <summary>
    /// Backlog at which CanMessageDrop is consulted, counted after the current message is dequeued.
    /// </summary>
    private const int MAX_QUEUE_SIZE = 5; // 定义最大队列大小
    private readonly TcpClient _client;
    private readonly CancellationToken _token;
    private readonly NetworkStream _stream;
    private readonly ConcurrentQueue<Message> _messageQueue = new ();
    /// <summary>
    /// Starts at zero and is released once per enqueued message, so the send loop wakes once for
    /// each.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new (0);
    private bool _disposed;
    public string Id { get; } = Guid.NewGuid().ToString();

    public DataTransporter(TcpClient client, CancellationToken token)
    {
        _client = client ?? throw new ArgumentNullException(nameof(client));
        _token = token;
        _stream = _client.GetStream();
        // Fire-and-forget send loop that runs until the token is cancelled or a send throws.
        _ = Task.Run(ProcessQueueAsync);
    }

    public void EnqueueMessage(Message message)
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(DataTransporter));

        _messageQueue.Enqueue(message);
        _semaphore.Release();
    }

    public async Task<Message> ReceiveMessage()
    {
        var lengthBytes = await _stream.ReadLength(4, _token);
        // The prefix is in BitConverter's platform byte order, matching SendMessageInternal.
        var length = BitConverter.ToInt32(lengthBytes, 0);
        if (length < 0)
            throw new InvalidDataException("消息长度无效。");
        var data = await _stream.ReadLength(length, _token);
        return MessagePackSerializer.Deserialize<Message>(data);
    }

    public void Enqueue<TBody>(TBody body)
    {
        var message = new Message
        {
            Name = typeof(TBody).Name,
            Body = MessagePackSerializer.Serialize(body)
        };
        EnqueueMessage(message);
    }

    public async Task<TMessage> Receive<TMessage>()
    {
        var message = await ReceiveMessage();
        // Name is not checked; Body is deserialized as TMessage whatever type produced it.
        return MessagePackSerializer.Deserialize<TMessage>(message.Body);
    }

    private async Task ProcessQueueAsync()
    {
        try
        {
            while (!_token.IsCancellationRequested)
            {
                await _semaphore.WaitAsync(_token);
                if (_messageQueue.TryDequeue(out var message))
                {
                    // Example: with six queued, dequeuing one leaves five, so the callback
                    // decides; a null callback yields null rather than true, so the message is
                    // still sent.
                    if (_messageQueue.Count >= MAX_QUEUE_SIZE)
                    {
                        if (CanMessageDrop?.Invoke(message) == true)
                            continue;
                         
                    }
                    await SendMessageInternal(message);
                }
            }
        }
        catch (Exception)
        {
            // Cancellation during WaitAsync or a send throws and lands here, so it also disposes
            // the transporter.
            Dispose();
        }
    }

    private async Task SendMessageInternal(Message message)
    {
        var serializedData = MessagePackSerializer.Serialize(message);
        var lengthBytes = BitConverter.GetBytes(serializedData.Length);

        await _stream.WriteAsync(lengthBytes, 0, lengthBytes.Length, _token);
        await _stream.WriteAsync(serializedData, 0, serializedData.Length, _token);
        await _stream.FlushAsync(_token);
    }

    public Func<Message,bool>? CanMessageDrop;
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            // The finalizer passes false, so it only marks the instance disposed.
            if (disposing)
            {
                _stream?.Dispose();
                _semaphore?.Dispose();
            }
            _disposed = true;
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~DataTransporter() => Dispose(false);
}
