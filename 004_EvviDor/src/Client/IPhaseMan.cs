/*
 * Exposes a current phase number and an event whose handlers receive the manager.
 */
namespace EvviDor.Client
{
    /// <summary>
    /// 阶段管理器
    /// </summary>
    public interface IPhaseMan
    {
        int phase { get; }
        event System.Action<IPhaseMan> onPhase;
    }
}
