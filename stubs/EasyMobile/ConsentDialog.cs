// Stand-in for EasyMobile's ConsentDialog: the dialog has no UI of its own. Show makes it the
// dialog ConsentDialog.Shown; the host answers it with Accept (raises Completed with every toggle's
// value and the accept button's id) or Dismiss (raises Dismissed, only if shown dismissible).
using System;
using System.Collections.Generic;

namespace EasyMobile
{
    public class ConsentDialog
    {
        public class Toggle
        {
            internal Toggle(string id, string title)
            {
                Id = id;
                Title = title;
            }

            public string Id { get; private set; }
            public string Title { get; set; }
            public string OnDescription { get; set; }
            public string OffDescription { get; set; }
            public bool IsOn { get; set; }
        }

        public class Button
        {
            internal Button(string id, string title)
            {
                Id = id;
                Title = title;
            }

            public string Id { get; private set; }
            public string Title { get; set; }
        }

        public class CompletedResults
        {
            public string buttonId;
            public Dictionary<string, bool> toggleValues;
        }

        public event Action<ConsentDialog, CompletedResults> Completed;
        public event Action<ConsentDialog> Dismissed;

        /// <summary>
        /// For the host: the dialog being shown, null when none is.
        /// </summary>
        public static ConsentDialog Shown { get; private set; }

        internal ConsentDialog(string title, string content, Toggle[] toggles, Button[] buttons)
        {
            Title = title;
            Content = content;
            Toggles = toggles;
            Buttons = buttons;
        }

        public string Title { get; set; }
        public string Content { get; set; }
        public Toggle[] Toggles { get; private set; }
        public Button[] Buttons { get; private set; }
        public bool IsDismissible { get; private set; }

        public Toggle FindToggleWithId(string id)
        {
            return Array.Find(Toggles, toggle => toggle.Id == id);
        }

        public Button FindButtonWithId(string id)
        {
            return Array.Find(Buttons, button => button.Id == id);
        }

        public void Show(bool isDismissible)
        {
            IsDismissible = isDismissible;
            Shown = this;
        }

        /// <summary>
        /// For the host: sets the given toggles (by id), then presses the accept button.
        /// </summary>
        public void Accept(Dictionary<string, bool> toggleOverrides)
        {
            CheckShown();
            SetToggles(toggleOverrides);

            var results = new CompletedResults();
            results.buttonId = Buttons[0].Id;
            results.toggleValues = new Dictionary<string, bool>();
            foreach (Toggle toggle in Toggles)
            {
                results.toggleValues[toggle.Id] = toggle.IsOn;
            }

            Shown = null;
            if (Completed != null)
            {
                Completed(this, results);
            }
        }

        /// <summary>
        /// For the host: sets the given toggles (by id, may be null), then dismisses the dialog.
        /// </summary>
        public void Dismiss(Dictionary<string, bool> toggleOverrides = null)
        {
            CheckShown();
            if (!IsDismissible)
            {
                throw new InvalidOperationException("The consent dialog was shown as not dismissible.");
            }

            SetToggles(toggleOverrides);
            Shown = null;
            if (Dismissed != null)
            {
                Dismissed(this);
            }
        }

        private void CheckShown()
        {
            if (Shown != this)
            {
                throw new InvalidOperationException("The consent dialog is not shown.");
            }
        }

        private void SetToggles(Dictionary<string, bool> toggleOverrides)
        {
            if (toggleOverrides == null)
            {
                return;
            }

            foreach (KeyValuePair<string, bool> pair in toggleOverrides)
            {
                Toggle toggle = FindToggleWithId(pair.Key);
                if (toggle == null)
                {
                    throw new ArgumentException("The consent dialog has no toggle " + pair.Key + ".");
                }
                toggle.IsOn = pair.Value;
            }
        }
    }
}
