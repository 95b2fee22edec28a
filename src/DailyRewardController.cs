/// <summary>
/// Keeps the DailyReward view passed to SetDailyRewardView; OnCollect has an empty body.
/// </summary>
public class DailyRewardController {
    private DailyReward m_dailyRewardView;
    public DailyRewardController() {
    }

    public void SetDailyRewardView(DailyReward view) {
        m_dailyRewardView = view;
    }

    public void OnCollect() {

    }
}
