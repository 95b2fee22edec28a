// Stand-in for the Google Play services binding's GoogleApiClient: only declared so that
// src/Com compiles; nothing uses it at run time.
namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient
    {
    }
}
