using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Data.Linq;

namespace NewsInfo {
    /// <summary>
    /// 新闻内容控制
    /// </summary>
    public static class NewsInfoControl {
        #region 增加
        /// <summary>
        /// 新闻内容增加
        /// </summary>
        public static int Insert(NewsInfo b) {
            try {
                News.Instance.NewsInfo.InsertOnSubmit(b);  //增
                News.Instance.SubmitChanges();   //提交
                // Valid only after SubmitChanges, when the generated key has been written back
                // into the object.
                return b.NewsID;
            } catch (Exception ex) {
                // A failed insert is taken back, so that no later SubmitChanges tries it again.
                if (News.Instance.GetChangeSet().Inserts.Contains(b)) {
                    News.Instance.NewsInfo.DeleteOnSubmit(b);
                }
                throw ex;
            }
        }
        #endregion


        #region 修改
        /// <summary>
        /// 新闻内容修改
        /// </summary>
        public static void Update(NewsInfo b) {
            try {
                // An entity this request's context does not track (built anew, or read in another
                // request) is attached with the database's values as its original ones. Every
                // tracked change of this request is then submitted; ContinueOnConflict tries every
                // row before reporting conflicts.
                if (News.Instance.NewsInfo.GetOriginalEntityState(b) == null) {
                    News.Instance.NewsInfo.Attach(b);
                    News.Instance.Refresh(RefreshMode.KeepCurrentValues, b);
                }
                News.Instance.SubmitChanges(ConflictMode.ContinueOnConflict);//改
                //提交SQL语句
            }
            catch (ChangeConflictException) {
                foreach (ObjectChangeConflict occ in News.Instance.ChangeConflicts) {
                    // KeepChanges keeps this side's edited values and takes database values for
                    // the rest; the kept changes are then submitted again.
                    occ.Resolve(RefreshMode.KeepChanges);
                }
                News.Instance.SubmitChanges();
            }
            catch (Exception ex) {
                throw ex;
            }

        }
        #endregion

        #region 删除
        /// <summary>
        /// 新闻内容删除
        /// </summary>
        /// <param name="id">Table.ID</param>
        public static NewsInfo Delete(int id) {
            try {
                // Null when no row has this id: nothing is deleted, and null is returned.
                NewsInfo b = NewsInfoControl.GetModel(id);
                if (b == null) {
                    return null;
                }
                News.Instance.NewsInfo.DeleteOnSubmit(b);  //删
                News.Instance.SubmitChanges();   //提交
                return b;
            } catch (Exception ex) {
                throw ex;
            }

        }
        #endregion


        #region 取得Model对象
        /// <summary>
        /// 新闻内容取得
        /// </summary>
        /// <param name="id">Table.ID</param>
        /// <returns></returns>
        public static NewsInfo GetModel(int id) {
            try {
                return (from n in News.Instance.NewsInfo
                        where n.NewsID == id
                        select n).FirstOrDefault();
            } catch (Exception ex) {
                throw ex;
            }
        }
        #endregion 取得Model对象

        #region 取得个数
        /// <summary>
        /// 新闻内容取得总共数
        /// </summary>
        public static int GetCount(Expression<Func<NewsInfo, bool>> predicate) {
            try {
                // Null means no filter, so the whole table is counted.
                if (predicate == null) {
                    //没有参数
                    return News.Instance.NewsInfo.Count();
                } else {
                    return News.Instance.NewsInfo.Where(predicate).Count();
                }
            } catch (Exception ex) {
                throw ex;
            }
        }
        #endregion 取得个数

        #region 取得符合范围的List对象
        /// <summary>
        /// 新闻内容取得List对象
        /// </summary>
        /// <param name="startIndex">开始索引</param>
        /// <param name="pageSize">返回条数</param>
        /// <param name="predicate">条件匿名Lamda表达式</param>
        public static List<NewsInfo> GetList(int startIndex,int pageSize, Expression<Func<NewsInfo, bool>> predicate) {
            try {
                if (predicate == null) {
                    //没有参数
                    return (from m in News.Instance.NewsInfo
                            select m).OrderByDescending(m => m.NewsID).Skip(startIndex-1).Take(pageSize).ToList<NewsInfo>();
                }
                else {
                    // The predicate is an expression tree, so it is translated to SQL and must use
                    // only members and calls the provider can translate.
                    return News.Instance.NewsInfo.Where(predicate).OrderByDescending(m => m.NewsID).Skip(startIndex - 1).Take(pageSize).ToList<NewsInfo>();
                }
            } catch (Exception ex) {
                throw ex;
            }
        }
        #endregion 取得符合范围的List对象

        #region 取得List对象
        /// <summary>
        /// 新闻内容取得List对象
        /// </summary>
        /// <param name="predicate">条件匿名Lamda表达式</param>
        public static List<NewsInfo> GetList(Expression<Func<NewsInfo, bool>> predicate) {
            try {
                if (predicate == null) {
                    //没有参数
                    return (from m in News.Instance.NewsInfo
                            select m).OrderByDescending(m => m.NewsID).ToList<NewsInfo>();
                }
                else {
                    // No paging here: every matching row is loaded into memory.
                    return News.Instance.NewsInfo.Where(predicate).OrderByDescending(m => m.NewsID).ToList<NewsInfo>();
                }
            } catch (Exception ex) {
                throw ex;
            }
        }
        #endregion 取得List对象

        
    }
}
