/*
 * Copies lap and clear data out of one result: elapsed seconds become a TimeSpan, the lap seconds
 * share the result's own array, and cleared means GameClear only.
 */
using System;
using GeneratedCommon.Data;
using UniRx;

namespace BrateVo.DotRike
{
    public class AdventureResultLapRecordDialogModelBase : BindableBase
    {
        public int[] LapRecordsSeconds;
        public bool DungeonCleared { get; private set; }
        public TimeSpan TotalTime;

        public AdventureResultLapRecordDialogModelBase(AdventureResult adventureResult)
        {
            TotalTime = new TimeSpan(0, 0, adventureResult.ElapsedSeconds);
            LapRecordsSeconds = adventureResult.LapRecordsSeconds;
            DungeonCleared = adventureResult.ResultType == DungeonResultType.GameClear;
        }
    }
}
