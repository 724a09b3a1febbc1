using System;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// The confirmation before a save goes to the cloud or comes back from it: the play time of
    /// the copy in the cloud (none when there is no readable copy), when that copy was saved, and
    /// the play time of the save on this device.
    /// </summary>
    public class CloudSaveAndRestoreDialogModel : BindableBase
    {
        /// <summary>
        /// True to save this device's data to the cloud, false to restore the cloud's copy here.
        /// </summary>
        public bool IsSaveToCloud { get; private set; }

        public TimeSpan? CloudPlayTime { get; private set; }

        public DateTimeOffset? CloudModifiedTime { get; private set; }

        public TimeSpan LocalPlayTime { get; private set; }

        public CloudSaveAndRestoreDialogModel(bool isSaveToCloud, TimeSpan? cloudPlayTime, DateTimeOffset? cloudModifiedTime, TimeSpan localPlayTime)
        {
            IsSaveToCloud = isSaveToCloud;
            CloudPlayTime = cloudPlayTime;
            CloudModifiedTime = cloudModifiedTime;
            LocalPlayTime = localPlayTime;
        }
    }
}
