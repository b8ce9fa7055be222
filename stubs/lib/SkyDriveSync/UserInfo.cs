// Stand-in for the sync library of the notebook's cloud service, which can't be had here: the
// signed-in user as the program and its data file know it.
using System;

namespace SkyDriveSyncUtil
{
    public class UserInfo
    {
        public string CID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsLogin { get; set; }
        public int SyncStatus { get; set; }
        public DateTime SyncDateTime { get; set; }
    }

    /// <summary>
    /// The sync states: the login stages, the three stages of a sync with their before and after,
    /// and HasNew for local changes that haven't been synced.
    /// </summary>
    public enum NWLSyncState
    {
        WaitingSignIn,
        OnLine,
        NeedReSignIn,
        SyncError,
        HasNew,
        NeedDownLoad,
        DownLoading,
        DownLoaded,
        NeedMerge,
        Merging,
        Merged,
        NeedUpload,
        Uploading,
        Uploaded
    }

    public enum NWLSyncErrors
    {
        OK,
        SyncError
    }
}
