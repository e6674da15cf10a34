using System.Reflection;
using Microsoft.AspNetCore.SignalR.Client;
using Quamerio.Nas.Messaging.Clients;

namespace Quamerio.Nas.Crc.Networking;

/// <summary>
/// Calls the hub method of the same name for every IClientHub member, passing the arguments as
/// given and returning the hub's result as the member's task type.
/// </summary>
public class ClientHubProxy : DispatchProxy
{
    private static readonly MethodInfo sCastMethod = typeof(ClientHubProxy).GetMethod(nameof(Cast), BindingFlags.NonPublic | BindingFlags.Static)!;

    private HubConnection mConnection = null!;

    public static IClientHub Create(HubConnection connection)
    {
        var hub = Create<IClientHub, ClientHubProxy>();
        ((ClientHubProxy)(object)hub).mConnection = connection;
        return hub;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        var method = targetMethod!;
        if (!method.ReturnType.IsGenericType)
        {
            return mConnection.InvokeCoreAsync(method.Name, args ?? []);
        }

        var resultType = method.ReturnType.GetGenericArguments()[0];
        var task = mConnection.InvokeCoreAsync(method.Name, resultType, args ?? []);
        return sCastMethod.MakeGenericMethod(resultType).Invoke(null, [task]);
    }

    private static async Task<T> Cast<T>(Task<object?> task) => (T)(await task)!;
}
