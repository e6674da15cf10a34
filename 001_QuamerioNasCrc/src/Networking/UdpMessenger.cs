/*
 * Keeps a UDP channel to a server for one connection ID and turns MessagePack messages from it
 * into entity-received events. Start connects the socket and launches two loops that share one
 * cancellation source. Listen receives and dispatches datagrams, while Send repeats a registration
 * message until the server acknowledges it and then sends keep-alives. The acknowledgment flag set
 * on the receive side is what moves the send side from registering to keep-alives. Stop cancels
 * both loops, waits for them and disposes the client, so an instance cannot be restarted.
 */
using System.Net;
using System.Net.Sockets;
using MessagePack;
using Serilog;
using Quamerio.Nas.Messaging.Udp;

namespace Quamerio.Nas.Crc.Networking;

public class UdpMessenger
{
    private const int CONNECTION_REGISTRATION_INTERVAL_MS = 250;
    private const int MAX_CONNECTION_REGISTRATION_ATTEMPTS = 120; // 30 seconds
    private const int KEEP_ALIVE_INTERVAL_SECONDS = 15;
    
    private readonly string mServerAddress;
    private readonly int mServerPort;
    private          Task   mListenTask;
    private          Task   mSendTask;
    private readonly UdpClient          mClient;

    private readonly CancellationTokenSource mCancellationTokenSource;
    private readonly string                  mConnectionId;
    /// <summary>
    /// Written by the receive loop and read by the send loop; once true, it is never reset.
    /// </summary>
    private          bool mConnectionRegistered;
    private          int  mConnectionRegistrationAttempts;

    private readonly IEntitySubscriptionManager mEntitySubscriptionManager;

    public UdpMessenger(string serverAddress, int serverPort, string connectionId,
                        IEntitySubscriptionManager entitySubscriptionManager)
    {
        mEntitySubscriptionManager = entitySubscriptionManager;
        mServerAddress = serverAddress;
        mServerPort    = serverPort;
        // Turning off exclusive address use lets other sockets bind the same local address.
        mClient        = new UdpClient { ExclusiveAddressUse = false };
        mCancellationTokenSource = new CancellationTokenSource();
        mConnectionId            = connectionId;
    }

    /// <summary>
    /// If connecting throws, Stop runs at once and disposes the client and token source. The error
    /// is logged, not rethrown, so the caller is not told.
    /// </summary>
    public async Task Start()
    {
        try
        {
            Connect();

            mListenTask = Listen();
            mSendTask   = Send();
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error starting UDP messenger");
            await Stop();
        }
    }

    public async Task Stop()
    {
        // Cancelling first makes both loops leave their pending receive or delay, so the awaits
        // below can finish.
        await mCancellationTokenSource.CancelAsync();
        
        try
        {
            // The tasks are still null when Start failed in Connect, hence the null checks.
            if (mListenTask != null) await mListenTask;
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error from UDP listen task");
        }

        try
        {
            if (mSendTask != null) await mSendTask;
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error from UDP send task");
        }

        try
        {
            mClient.Close();
            mClient.Dispose();
            mCancellationTokenSource.Dispose();
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Error closing/disposing UDP client");
        }
    }

    private void Connect()
    {
        mClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
        // bind to ANY
        mClient.Client.Bind(new IPEndPoint(IPAddress.Any, 0));
        // Connecting a UDP client fixes the server as the default destination, so SendAsync needs
        // no endpoint.
        mClient.Connect(mServerAddress, mServerPort);
    }

    private async Task Listen()
    {
        Log.Debug("Starting UDP receive task");

        // A cancelled receive ends the loop, while a socket error is logged and receiving
        // continues.
        while (!mCancellationTokenSource.IsCancellationRequested)
        {
            try
            {
                var result = await mClient.ReceiveAsync(mCancellationTokenSource.Token);
                ProcessData(result);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (SocketException exception)
            {
                Log.Error(exception, "Error receiving UDP message");
            }
        }

        Log.Debug("UDP receive task completed");
    }

    private void ProcessData(UdpReceiveResult result)
    {
        try
        {
            // A cancellation during deserialization is swallowed below. Other bad payloads are
            // logged and dropped without stopping the receive loop.
            var message = MessagePackSerializer.Deserialize<IUdpMessage>(result.Buffer, cancellationToken: mCancellationTokenSource.Token);
            switch (message)
            {
                // The acknowledgment switches the send loop from registering to keep-alives on its
                // next pass.
                case AcknowledgeConnectionRegistration:
                    mConnectionRegistered = true;
                    Log.Debug("Connection successfully registered on UDP socket");
                    break;
                case KeepAlive: break;

                case EntityUpdate entityUpdate:
                    mEntitySubscriptionManager.PublishEntityReceivedEvent(new(entityUpdate.Topic, entityUpdate.Entity, true));
                    break;

                default:
                    Log.Warning("Received unexpected UDP messsage from {EndPoint} of type {Type}", result.RemoteEndPoint, message.GetType());
                    break;
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception exception)
        {
            Log.Error(exception, "Error deserializing received UDP data");
        }
    }

    private async Task Send()
    {
        Log.Debug("Starting UDP send task");

        while (!mCancellationTokenSource.IsCancellationRequested)
        {
            try
            {
                if (!mConnectionRegistered)
                {
                    // The post-increment check lets counts 0 through 120 pass, so up to 121
                    // registration messages go out about 250 ms apart, roughly 30 seconds, before
                    // the loop gives up. Breaking here ends the send loop for good, while
                    // receiving continues.
                    if (mConnectionRegistrationAttempts++ > MAX_CONNECTION_REGISTRATION_ATTEMPTS)
                    {
                        Log.Error("Could not register connection via UDP after {MaxAttempts} attempts, giving up", MAX_CONNECTION_REGISTRATION_ATTEMPTS);
                        break;
                    }

                    await RegisterConnection();
                    // If RegisterConnection throws, this delay is skipped and the next attempt
                    // follows at once, still counted against the limit.
                    await Task.Delay(TimeSpan.FromMilliseconds(CONNECTION_REGISTRATION_INTERVAL_MS),
                                     mCancellationTokenSource.Token);
                    continue;
                }

                await SendKeepAlive();
                await Task.Delay(TimeSpan.FromSeconds(KEEP_ALIVE_INTERVAL_SECONDS), mCancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error sending UDP message");
            }
        }

        Log.Debug("UDP send task completed");
    }

    private async Task SendKeepAlive()
    {
        Log.Debug("Sending UDP keepalive");
        var keepAliveMessage = MessagePackSerializer.Serialize<IUdpMessage>(new KeepAlive());
        await mClient.SendAsync(keepAliveMessage, mCancellationTokenSource.Token);
    }

    private async Task RegisterConnection()
    {
        Log.Debug("Registering connection on UDP socket");
        var registerMessage = MessagePackSerializer.Serialize<IUdpMessage>(new RegisterConnection(mConnectionId));
        await mClient.SendAsync(registerMessage, mCancellationTokenSource.Token);
    }
}
