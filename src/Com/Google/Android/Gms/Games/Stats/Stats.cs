/*
 * Declares a stats loader whose loadPlayerStats takes a GoogleApiClient and a forceReload flag and
 * returns a pending result. Stats_LoadPlayerStatsResult extends Result, so it carries a Status
 * alongside getPlayerStats.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats {
public interface Stats {
  Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats( Com.Google.Android.Gms.Common.Api.GoogleApiClient apiClient, bool forceReload );
}

public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result {
  global::Com.Google.Android.Gms.Games.Stats.PlayerStats getPlayerStats();
}

} //end of Com.Google.Android.Gms.Games.Stats
