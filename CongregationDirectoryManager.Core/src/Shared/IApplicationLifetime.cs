namespace CongregationDirectoryManager.Core.Shared;

/// <summary>Ends or restarts the running program (a restore, for one, needs a fresh start).</summary>
public interface IApplicationLifetime
{
    void Shutdown();

    void Restart();
}
