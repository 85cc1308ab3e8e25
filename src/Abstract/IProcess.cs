namespace Server.Helmets.Query.Repository.Abstract;

/// <summary>
/// A background process; the caller starts it and stops it through the token.
/// </summary>
public interface IProcess
{
    Task Start(CancellationToken token);
}
