// Stand-in for the Magnetic Scroll View plug-in's MagneticScrollRect: the shop's horizontal
// scroll view of category panels. There is no dragging or layout; it keeps the index of the
// aligned panel, and ScrollTo aligns a panel at once and reports it to the ShopController.
using UnityEngine;

namespace MagneticScrollView
{
    public class MagneticScrollRect : MonoBehaviour
    {
        public ShopController ShopController { get; set; }

        private int m_currentIndex;

        private bool m_scrollDetection = true;

        // Back to the first panel without reporting it; the shop selects its first category
        // itself.
        public void ResetScroll()
        {
            m_currentIndex = 0;
        }

        public void ScrollTo(int index)
        {
            if (index < 0)
            {
                return;
            }

            m_currentIndex = index;

            if (ShopController != null)
            {
                ShopController.MoveIndicator(m_currentIndex, false);
                ShopController.OnFinishedAlignment();
            }
        }

        // Turns the reaction to drags on or off; the host never drags, so it is only kept.
        public void SetScrollDetection(bool detect)
        {
            m_scrollDetection = detect;
        }
    }
}
