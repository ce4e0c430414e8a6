/*
 * Represents one news item as a change-notifying object with six private fields: id, title, body
 * text, date, image URL and category. Each field has a property whose setter acts only when the
 * new value differs. It then raises PropertyChanging, writes the field, and raises PropertyChanged
 * with the property's name. The category uses the enum nested in NewsCatgory, so both classes
 * share its four values.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Runtime.CompilerServices;

namespace NewsInfo {
    /// <summary>
    /// 新闻内容
    /// </summary>
    public class NewsInfo : INotifyPropertyChanging, INotifyPropertyChanged {
        /// <summary>
        /// Until set, the id and category hold their zero value (the enum's first member), the
        /// strings hold null and _NewsDate holds DateTime.MinValue.
        /// </summary>
        private int _NewsID;
        private string _NewsTitle;
        private string _NewsData;
        private System.DateTime _NewsDate;
        private string _NewsImageUrl;
        private NewsCatgory.NewsCatgoryType _NewsCategory;

        public NewsInfo() {
        }


        /// <summary>
        /// ID
        /// </summary>
        public int NewsID {
            get {
                return this._NewsID;
            }
            set {
                // Assigning an equal value raises no event. Strings compare by content, so a new
                // string with the same characters counts as no change.
                if ((this._NewsID != value)) {
                    // Changing is raised while the field still holds the old value, and Changed
                    // only after the write, so each listener sees the state its event describes.
                    this.SendPropertyChanging();
                    this._NewsID = value;
                    this.SendPropertyChanged("NewsID");
                }
            }
        }

        /// <summary>
        ///  标题
        /// </summary>
        public string NewsTitle {
            get {
                return this._NewsTitle;
            }
            set {
                if ((this._NewsTitle != value)) {
                    this.SendPropertyChanging();
                    this._NewsTitle = value;
                    this.SendPropertyChanged("NewsTitle");
                }
            }
        }

        /// <summary>
        /// 新闻内容
        /// </summary>
        public string NewsData {
            get {
                return this._NewsData;
            }
            set {
                if ((this._NewsData != value)) {
                    this.SendPropertyChanging();
                    this._NewsData = value;
                    this.SendPropertyChanged("NewsData");
                }
            }
        }

        /// <summary>
        /// 创建时间 
        /// </summary>
        public System.DateTime NewsDate {
            get {
                return this._NewsDate;
            }
            set {
                // DateTime inequality compares ticks only, so a value with the same tick count but
                // a different Kind counts as unchanged.
                if ((this._NewsDate != value)) {
                    this.SendPropertyChanging();
                    this._NewsDate = value;
                    this.SendPropertyChanged("NewsDate");
                }
            }
        }

        /// <summary>
        /// 图片
        /// </summary>
        public string NewsImageUrl {
            get {
                return this._NewsImageUrl;
            }
            set {
                if ((this._NewsImageUrl != value)) {
                    this.SendPropertyChanging();
                    this._NewsImageUrl = value;
                    this.SendPropertyChanged("NewsImageUrl");
                }
            }
        }

        /// <summary>
        /// 新闻分类
        /// </summary>
        public NewsCatgory.NewsCatgoryType NewsCategory {
            get {
                return this._NewsCategory;
            }
            set {
                if ((this._NewsCategory != value)) {
                    this.SendPropertyChanging();
                    this._NewsCategory = value;
                    this.SendPropertyChanged("NewsCategory");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One shared args object with an empty name serves every property, so a PropertyChanging
        /// listener cannot tell which property is changing.
        /// </summary>
        static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        protected virtual void SendPropertyChanging() {
            // With no subscribers the event is null, so this check avoids a
            // NullReferenceException. A subclass may override both senders.
            if ((this.PropertyChanging != null)) {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
