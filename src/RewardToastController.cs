/*
 * Queues reward notifications so that one RewardToast view plays them one at a time. The head of
 * m_rewardsQueueCache is the reward on screen. OnToastComplete dequeues it and shows the next. The
 * handler is subscribed only for the toast in flight, so it is attached once at a time.
 * SetRewardToastView must be called before Show or ShowSingle.
 */
using EasyMobile;
using System.Collections.Generic;

public class RewardToastController
{
    private GameController            m_gameController;
    private RewardToast               m_rewardToast;

    /// <summary>
    /// Non-empty exactly while a toast is playing, and its head is the reward being shown.
    /// </summary>
    private Queue<RewardType>         m_rewardsQueueCache;

    //---------------------------------------------------------------------------------------------
    public RewardToastController()
    {
        m_rewardsQueueCache = new Queue<RewardType>();
    }

    //---------------------------------------------------------------------------------------------
    public void SetRewardToastView(RewardToast view)
    {
        m_rewardToast = view;
    }

    //---------------------------------------------------------------------------------------------
    public void Show(Queue<RewardType> rewards)
    {
        // An empty queue does nothing.
        if (rewards.Count > 0)
        {
            if (m_rewardsQueueCache.Count > 0)
            {
                // A toast is playing: the rewards wait behind it, and its completion shows them.
                while (rewards != m_rewardsQueueCache && rewards.Count > 0)
                {
                    // The caller's queue is drained into the cache. The identity check stops the
                    // loop when the cache itself is passed in, since that queue would never empty.
                    m_rewardsQueueCache.Enqueue(rewards.Dequeue());
                }
            }
            else
            {
                // The caller's queue object is adopted, not copied, so later changes the caller
                // makes to it change what is shown.
                m_rewardsQueueCache = rewards;

                m_rewardToast.ToastComplete += OnToastComplete;
                m_rewardToast.Show(m_rewardsQueueCache.Peek());
            }
        }
    }

    //---------------------------------------------------------------------------------------------
    public void ShowSingle(RewardType reward)
    {
        m_rewardsQueueCache.Enqueue(reward);

        // A count of 1 means the queue was empty before this call, so nothing is playing and this
        // reward starts now.
        if (m_rewardsQueueCache.Count == 1)
        {
            m_rewardToast.ToastComplete += OnToastComplete;
            m_rewardToast.Show(m_rewardsQueueCache.Peek());
        }
    }

    //---------------------------------------------------------------------------------------------
    void OnToastComplete()
    {
        // Removes the reward that just finished.
        m_rewardsQueueCache.Dequeue();

        // Unsubscribed before any re-subscribe, so the handler is never attached twice.
        m_rewardToast.ToastComplete -= OnToastComplete;

        if (m_rewardsQueueCache.Count > 0)
        {
            m_rewardToast.ToastComplete += OnToastComplete;
            m_rewardToast.Show(m_rewardsQueueCache.Peek());
        }
    }
}
