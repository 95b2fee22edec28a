// Stand-in for the Google Play services binding's Stats_LoadPlayerStatsResultObject: only
// declared so that src/Com compiles; nothing uses it at run time.
namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
