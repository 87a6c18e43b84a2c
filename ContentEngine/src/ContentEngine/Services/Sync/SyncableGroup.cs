/*
 * Combines several ISyncable components into one, running them either all at once or one after
 * another in array order. The group turns their events into a single event set. The first child
 * SyncStarted starts the group, progress is recomputed as a weighted average, and a finish or
 * failure either waits for every child (parallel) or starts the next child (sequential). The group
 * raises SyncFailed instead of SyncFinished when any child failed.
 */
using System;
using System.Collections.Generic;
using ContentEngine.Core.Interfaces;

namespace ContentEngine.Services.Sync
{
    public class SyncableGroup : ISyncable
    {
        private ISyncable[] syncers;
        private Dictionary<ISyncable, float> weights;
        private float totalWeight;
        private bool isActive;
        private bool syncSequentially;
        /// <summary>
        /// Index of the running child in sequential mode; stays -1 in parallel mode.
        /// </summary>
        private int currentSyncerIndex;
        private SyncParams syncParams;
        private bool syncFailed;

        public SyncableGroup(bool syncAllAtOnce, params ISyncable[] components)
        {
            syncers = components;
            syncSequentially = !syncAllAtOnce;
            currentSyncerIndex = -1;
            weights = new Dictionary<ISyncable, float>();
            totalWeight = 0;
            for (int i = 0; i < components.Length; ++i)
            {
                ISyncable syncer = components[i];
                // Every child starts at weight 1, so progress is an even average until
                // SetProgressWeight changes it.
                weights[syncer] = 1;
                totalWeight += 1;
                syncer.SyncStarted += ThisSyncer_SyncStarted;
                syncer.SyncProgress += ThisSyncer_SyncProgress;
                syncer.SyncFailed += ThisSyncer_SyncFailed;
                syncer.SyncFinished += ThisSyncer_SyncFinished;
                syncer.SyncLog += ThisSyncer_SyncLog;
            }
        }

        public event Action SyncFailed;
        public event Action SyncFinished;
        public event Action<string> SyncLog;
        public event Action<float> SyncProgress;
        public event Action SyncStarted;

        ~SyncableGroup()
        {
            for (int i = 0; i < syncers.Length; ++i)
            {
                ISyncable syncer = syncers[i];
                syncer.SyncStarted -= ThisSyncer_SyncStarted;
                syncer.SyncProgress -= ThisSyncer_SyncProgress;
                syncer.SyncFailed -= ThisSyncer_SyncFailed;
                syncer.SyncFinished -= ThisSyncer_SyncFinished;
                syncer.SyncLog -= ThisSyncer_SyncLog;
            }
        }

        /// <summary>
        /// Syncers not passed to the constructor are ignored. E.g. two children at weights 1 and 3
        /// give totalWeight 4, so 100 and 0 percent combine to (100 + 0) / 4 = 25.
        /// </summary>
        public void SetProgressWeight(ISyncable syncer, float weight)
        {
            if (weights.ContainsKey(syncer))
            {
                totalWeight -= weights[syncer];
                weights[syncer] = weight;
                totalWeight += weight;
            }
        }

        public void Sync(SyncParams parameters)
        {
            if (!IsSyncActive && syncers != null && syncers.Length > 0)
            {
                syncParams = parameters;
                syncFailed = false;
                // _syncStarting keeps IsSyncActive true between this call and the first child's
                // SyncStarted, so a second Sync in that gap is ignored.
                _syncStarting = true;

                if (!syncSequentially)
                {
                    for (int i = 0; i < syncers.Length; ++i)
                    {
                        syncers[i].Sync(parameters);
                    }
                }
                else
                {
                    currentSyncerIndex = 0;
                    syncers[currentSyncerIndex].Sync(parameters);
                }
            }
        }

        public void CancelSync()
        {
            if (IsSyncActive)
            {
                for (int i = 0; i < syncers.Length; ++i)
                {
                    if (syncers[i].IsSyncActive)
                    {
                        syncers[i].CancelSync();
                    }
                }
            }
        }

        public bool IsSyncActive
        {
            get
            {
                return isActive || _syncStarting;
            }
        }

        public float SyncPercentComplete
        {
            get
            {
                float total = 0;
                for (int i = 0; i < syncers.Length; ++i)
                {
                    ISyncable syncer = syncers[i];

                    // In continuous mode, children before the current index count as fully done.
                    // E.g. three equal weights at index 2 with the third child at 40 give (100 +
                    // 100 + 40) / 3 = 80.
                    if (syncParams.IsContinuous && currentSyncerIndex > i)
                    {
                        total += weights[syncer] * 100;
                    }
                    else
                    {
                        total += weights[syncer] * syncer.SyncPercentComplete;
                    }
                }
                total /= totalWeight;
                return total;
            }
        }

        private void ThisSyncer_SyncStarted()
        {
            // Only the first child to start raises the group's SyncStarted; later starts,
            // including each child started in sequence, are absorbed here.
            if (!isActive)
            {
                ThisSyncer_SyncLog("App sync starting");
                if (SyncStarted != null)
                {
                    SyncStarted();
                }
                isActive = true;
                _syncStarting = false;
            }
        }

        private void ThisSyncer_SyncProgress(float obj)
        {
            if (SyncProgress != null)
            {
                // The child's own figure is ignored, and the weighted group total is recomputed
                // each time.
                SyncProgress(SyncPercentComplete);
            }
        }

        private void ThisSyncer_SyncFailed()
        {
            // A failure ends the group like a finish, but the group then reports SyncFailed.
            ThisSyncer_SyncFinished(true);
        }

        private void ThisSyncer_SyncFinished()
        {
            ThisSyncer_SyncFinished(false);
        }

        private bool _syncStarting;

        private void ThisSyncer_SyncFinished(bool failed)
        {
            // Ignored unless the group is active. In parallel mode the loop below returns while
            // any child is still active, so only the last child to end raises the group event.
            if (isActive)
            {
                syncFailed |= failed;
                if (!syncSequentially)
                {
                    for (int i = 0; i < syncers.Length; ++i)
                    {
                        ISyncable syncer = syncers[i];
                        if (syncer.IsSyncActive)
                        {
                            return;
                        }
                    }

                    ThisSyncer_SyncLog("App sync Finished");
                    // syncFailed accumulates across children, so a single failure makes the whole
                    // group end with SyncFailed.
                    Action done = syncFailed ? SyncFailed : SyncFinished;
                    if (done != null)
                    {
                        done();
                    }
                    isActive = false;
                }
                else
                {
                    // Moves on only once the current child reports inactive. Starting the next
                    // child can end it at once: a FileSyncer with nothing queued raises
                    // SyncFinished inside Sync, which re-enters this method and advances again.
                    if (!syncers[currentSyncerIndex].IsSyncActive)
                    {
                        ++currentSyncerIndex;
                        // After any failure the remaining children are skipped and the group ends.
                        if (!syncFailed && currentSyncerIndex < syncers.Length)
                        {
                            syncers[currentSyncerIndex].Sync(syncParams);
                        }
                        else
                        {
                            ThisSyncer_SyncLog("App sync Finished");
                            Action done = syncFailed ? SyncFailed : SyncFinished;
                            if (done != null)
                            {
                                done();
                            }
                            isActive = false;
                        }
                    }
                }
            }
        }

        private void ThisSyncer_SyncLog(string obj)
        {
            if (SyncLog != null)
            {
                SyncLog(obj);
            }
        }
    }
}
