/*
 * Holds one news category as a value of a four-member enum and turns it into a fixed Chinese
 * display label through a switch.
 */
namespace NewsInfo {
    /// <summary>
    /// 新闻分类
    /// </summary>
    public class NewsCatgory {
        /// <summary>
        /// 分类枚举
        /// </summary>
        public enum NewsCatgoryType {
            Newsletter,
            Financial,
            Fun,
            Sports
        }


        /// <summary>
        /// Starts as Newsletter, the member with value 0, until something sets it.
        /// </summary>
        private NewsCatgoryType _NewsCategory;

        /// <summary>
        /// 新闻分类枚举
        /// </summary>
        public NewsCatgoryType NewsCategory
        {
            get { return _NewsCategory; }
            set { _NewsCategory = value; }
        }

        /// <summary>
        /// 新闻分类中文
        /// </summary>
        public string NewsCatgoryTypeChinese {
            get {
                switch (NewsCategory) {
                    case NewsCatgoryType.Newsletter:
                        return "时事新闻";
                    case NewsCatgoryType.Financial:
                        return "财经新闻";
                    case NewsCatgoryType.Fun:
                        return "娱乐新闻";
                    case NewsCatgoryType.Sports:
                        return "体育新闻";
                    // Any value outside the four members, such as (NewsCatgoryType)7, returns an
                    // empty string rather than throwing.
                    default:
                        return "";
                }
            }
        }


    }
}
