/*
 * Unity component that stores the DailyRewardController passed to SetDailyRewardController and
 * holds no other state.
 */
using UnityEngine;

public class DailyRewardModel : MonoBehaviour {
    private DailyRewardController m_dailyRewardController;
    public DailyRewardModel() {
    }

    public void SetDailyRewardController(DailyRewardController controller) {
        m_dailyRewardController = controller;
    }
}
