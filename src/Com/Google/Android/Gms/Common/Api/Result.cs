/*
 * Declares a result exposing its Status, and a callback receiving such results.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api {
public interface Result {
  Status getStatus();
}

public interface ResultCallback<R> where R : Result {
  void onResult( R result );
}

} //end of Com.Google.Android.Gms.Common.Api
