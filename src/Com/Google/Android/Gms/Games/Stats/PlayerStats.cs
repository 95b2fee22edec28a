/*
 * Declares read-only accessors for one player's statistics: session length and count, days since
 * last play, purchases, and spend and churn percentiles and probabilities.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Games.Stats {
public interface PlayerStats {
  float getAverageSessionLength();

  float getChurnProbability();

  int getDaysSinceLastPlayed();

  int getNumberOfPurchases();

  int getNumberOfSessions();

  float getSessionPercentile();

  float getSpendPercentile();

  float getSpendProbability();

  float getHighSpenderProbability();

  float getTotalSpendNext28Days();
}

} //end of Com.Google.Android.Gms.Games.Stats
