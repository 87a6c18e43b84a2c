using System;

namespace ContentEngine.Core.Interfaces
{
    /// <summary>
    /// Something that aligns local state with a remote source and reports how far it got.
    /// </summary>
    public interface ISyncable
    {
        event Action SyncStarted;
        event Action<float> SyncProgress;
        event Action SyncFailed;
        event Action SyncFinished;
        event Action<string> SyncLog;

        bool IsSyncActive { get; }
        float SyncPercentComplete { get; }
        void Sync(SyncParams parameters);
        void CancelSync();
    }
}
