// Stand-in for EasyMobile's Privacy: the default consent dialog with the game's three toggles and
// its accept button.
namespace EasyMobile
{
    public static class Privacy
    {
        public static ConsentDialog GetDefaultConsentDialog()
        {
            return new ConsentDialog(
                "Privacy Consent",
                string.Empty,
                new ConsentDialog.Toggle[]
                {
                    new ConsentDialog.Toggle("advertising.toggle", "Advertising"),
                    new ConsentDialog.Toggle("analytics.toggle", "Analytics"),
                    new ConsentDialog.Toggle("marketing.toggle", "Marketing")
                },
                new ConsentDialog.Button[]
                {
                    new ConsentDialog.Button("accept.button", "Accept")
                });
        }
    }
}
