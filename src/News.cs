using System;
using System.Data;
using System.Data.Linq;
using System.Configuration;
using System.Data.Linq.Mapping;
using System.IO;
using System.Web;
using System.Runtime.CompilerServices;

namespace NewsInfo {
    public sealed class News : System.Data.Linq.DataContext {
 

        /// <summary>
        /// Static initializers run on first use of the type and need the named connection string
        /// and a live HttpContext; outside a request, or with the string absent, type
        /// initialization fails.
        /// </summary>
        static string conn = ConfigurationManager.ConnectionStrings["DalneVel_SqlConnection"].ConnectionString;
        /// <summary>
        /// The table and column mapping comes from this XML file, not from attributes, so renamed
        /// properties must also be renamed there.
        /// </summary>
        static XmlMappingSource xms = XmlMappingSource.FromXml(File.ReadAllText(HttpContext.Current.Server.MapPath("~/App_Code/NewsInfo.map")));
 

        public News(string connection, MappingSource mappingSource) :
            base(connection, mappingSource) {
        }

        public News(IDbConnection connection, MappingSource mappingSource) : 
                base(connection, mappingSource) {
        }


        /// <summary>
        /// 新闻内容
        /// </summary>
        public System.Data.Linq.Table<NewsInfo> NewsInfo {
            get {
                return this.GetTable<NewsInfo>();
            }
        }


        /// <summary>
        /// One context a request, kept in its Items: a DataContext is not thread-safe, so no two
        /// requests share its connection, its identity cache or its pending changes.
        /// </summary>
        public static News Instance {
            get {
                News instance = (News)HttpContext.Current.Items[typeof(News)];
                if (instance == null) {
                    instance = new News(conn,xms);
                    HttpContext.Current.Items[typeof(News)] = instance;
                }
                return instance;
            }
        }

    }
}
