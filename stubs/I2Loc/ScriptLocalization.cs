// Stand-in for I2 Localization's generated ScriptLocalization: the terms the scripts read, translated by LocalizationManager.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string term)
        {
            return LocalizationManager.GetTranslation(term);
        }

        public static string EscapeHint { get { return Get("EscapeHint"); } }
        public static string BuyFailHint { get { return Get("BuyFailHint"); } }

        public static class Zen
        {
            public static string NoAD { get { return Get("Zen/NoAD"); } }
            public static string AD { get { return Get("Zen/AD"); } }
            public static string Buy { get { return Get("Zen/Buy"); } }
            public static string BuyHint { get { return Get("Zen/BuyHint"); } }
        }

        public static class Book
        {
            public static string AD { get { return Get("Book/AD"); } }
        }

        public static class Guide
        {
            public static string CannotInput { get { return Get("Guide/CannotInput"); } }
            public static string GuideHint { get { return Get("Guide/GuideHint"); } }
            public static string Up { get { return Get("Guide/Up"); } }
            public static string Down { get { return Get("Guide/Down"); } }
            public static string Left { get { return Get("Guide/Left"); } }
            public static string Right { get { return Get("Guide/Right"); } }
        }
    }
}
