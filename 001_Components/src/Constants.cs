/*
 * Holds the category and subcategory strings that components pass to the Grasshopper base
 * constructor to place themselves in the toolbar.
 */
namespace Components
{
    internal static class Constants
    {
        public const string CATEGORY_NAME = "BodyAnalytics";
        public const string SUBCATEGORY_NAME_DATA = "Data";
        public const string SUBCATEGORY_NAME_CONNECTION = "Connection";

        public const string SUBCATEGORY_NAME_L1 = "L1-GeneralBody";

        public const string SUBCATEGORY_NAME_L2 = "L2-MacroBody";

        public const string SUBCATEGORY_NAME_L3 = "L3-MicroBody";

        /// <summary>
        /// All three keypoint parser components register under this subcategory.
        /// </summary>
        public const string SUBCATEGORY_NAME_PROCESSING = "Processing";
    }
}
