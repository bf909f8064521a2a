/// <summary>
/// Lifecycle contract for managers: initialize, finalize and reset.
/// </summary>
public interface IManager
{
    void Initialize();

    void Finallize();

    void Reset();
}
