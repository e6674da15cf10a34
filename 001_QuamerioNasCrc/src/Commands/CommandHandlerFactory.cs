using Ninject;
using Ninject.Syntax;

namespace Quamerio.Nas.Crc.Commands;

/// <summary>
/// Finds the class in this assembly that handles a command's type and creates it through the
/// container; null when no class handles it.
/// </summary>
public class CommandHandlerFactory : ICommandHandlerFactory
{
    private static readonly Lazy<Dictionary<Type, Type>> sHandlerTypes = new(() => typeof(ICommand).Assembly.GetTypes()
        .Where(t => t is { IsClass: true, IsAbstract: false })
        .SelectMany(t => t.GetInterfaces()
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICommandHandler<>))
            .Select(i => (Command: i.GetGenericArguments()[0], Handler: t)))
        .ToDictionary(p => p.Command, p => p.Handler));

    private readonly IResolutionRoot mResolutionRoot;

    public CommandHandlerFactory(IResolutionRoot resolutionRoot)
    {
        mResolutionRoot = resolutionRoot;
    }

    public object CreateHandler(ICommand command)
    {
        return sHandlerTypes.Value.TryGetValue(command.GetType(), out var handlerType) ? mResolutionRoot.Get(handlerType) : null!;
    }
}
