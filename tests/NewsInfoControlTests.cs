// Tests of NewsInfoControl's jobs, run inside the ASP.NET application over web/ against the SQL Server stand-in.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using NUnit.Framework;

namespace NewsInfo {
    using Category = NewsCatgory.NewsCatgoryType;

    /// <summary>
    /// The ASP.NET host's part: runs a test's body in the application, inside a request.
    /// </summary>
    public class Host : MarshalByRefObject {
        /// <summary>
        /// A fresh SimpleWorkerRequest makes each call look like its own request, and its output is
        /// thrown away, so a test body sees only the state that request sets up.
        /// </summary>
        public void Run(Action test) {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", TextWriter.Null));
            test();
        }
    }

    [TestFixture]
    public class NewsInfoControlTests {
        static Host host;

        [TestFixtureSetUp]
        public void StartHost() {
            // The application root is the parent of the test assembly's directory, so the tests
            // must be built into the application's bin folder.
            string web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            // The returned Host lives in the application's domain; as a MarshalByRefObject it is
            // used through a proxy, so Run executes the test body there.
            host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", web);
        }

        // Every test shares one database: each tells its own rows by a title no other has.
        static string Mark() {
            return Guid.NewGuid().ToString("N");
        }

        static NewsInfo Add(string title, Category category) {
            // The fixed date carries seconds, so the round trip through the date column is checked
            // to the second; Insert fills NewsID on this same object, which callers read back.
            NewsInfo n = new NewsInfo { NewsTitle = title, NewsData = "data", NewsDate = new DateTime(2026, 12, 13, 10, 30, 15), NewsImageUrl = "/a.png", NewsCategory = category };
            NewsInfoControl.Insert(n);
            return n;
        }

        static int[] Ids(List<NewsInfo> list) {
            return list.Select(n => n.NewsID).ToArray();
        }

        [Test]
        public void InsertReturnsTheNewIdAndStoresEveryField() {
            host.Run(() => {
                Assert.Catch(() => NewsInfoControl.Insert(new NewsInfo { NewsTitle = Mark() }));   // no date: out of SQL Server's range
                int before = Add(Mark(), Category.Sports).NewsID;
                // Five thousand characters exceed the 4000-character nvarchar limit, so the text
                // goes to the server as nvarchar(max) and its full length must survive.
                NewsInfo n = new NewsInfo { NewsTitle = Mark(), NewsData = new string('新', 5000), NewsDate = new DateTime(2026, 1, 2, 3, 4, 5), NewsCategory = Category.Fun };
                int id = NewsInfoControl.Insert(n);
                // This relies on identities growing with each insert, so a later row always has a
                // larger id.
                Assert.Greater(id, before);
                // A count of exactly one shows that every field came back as written, including
                // the image URL left null.
                Assert.AreEqual(1, NewsInfoControl.GetCount(m => m.NewsID == id && m.NewsTitle == n.NewsTitle && m.NewsData == n.NewsData
                    && m.NewsDate == n.NewsDate && m.NewsImageUrl == null && m.NewsCategory == Category.Fun));
            });
        }

        [Test]
        public void GetModelFindsTheRowOrNull() {
            host.Run(() => {
                NewsInfo n = Add(Mark(), Category.Newsletter);
                Assert.AreEqual(n.NewsTitle, NewsInfoControl.GetModel(n.NewsID).NewsTitle);
                // No row has id -1, so the lookup must give null rather than throw.
                Assert.IsNull(NewsInfoControl.GetModel(-1));
            });
        }

        [Test]
        public void GetCountCountsAllOrOnlyMatches() {
            host.Run(() => {
                // all + 2 holds only while nothing else inserts between the two counts; the
                // filtered count is checked against this test's own mark alone.
                int all = NewsInfoControl.GetCount(null);
                string mark = Mark();
                Add(mark, Category.Sports);
                Add(mark, Category.Fun);
                Assert.AreEqual(all + 2, NewsInfoControl.GetCount(null));
                Assert.AreEqual(1, NewsInfoControl.GetCount(m => m.NewsTitle == mark && m.NewsCategory == Category.Sports));
            });
        }

        [Test]
        public void GetListPagesNewestFirstAfterFiltering() {
            host.Run(() => {
                string mark = Mark();
                // b gets its own title, so it drops out of the filtered pages but sits between c
                // and a in the unfiltered list, where these four are the newest rows.
                int a = Add(mark, Category.Fun).NewsID, b = Add(Mark(), Category.Fun).NewsID;
                int c = Add(mark, Category.Fun).NewsID, d = Add(mark, Category.Fun).NewsID;
                CollectionAssert.AreEqual(new[] { d, c }, Ids(NewsInfoControl.GetList(1, 2, m => m.NewsTitle == mark)));
                CollectionAssert.AreEqual(new[] { a }, Ids(NewsInfoControl.GetList(3, 2, m => m.NewsTitle == mark)));
                CollectionAssert.AreEqual(new[] { c, b }, Ids(NewsInfoControl.GetList(2, 2, null)));
            });
        }

        [Test]
        public void GetListListsAllNewestFirst() {
            host.Run(() => {
                string mark = Mark();
                int a = Add(mark, Category.Sports).NewsID, b = Add(mark, Category.Sports).NewsID;
                // Without paging, the filtered list still comes newest first: b before a.
                CollectionAssert.AreEqual(new[] { b, a }, Ids(NewsInfoControl.GetList(m => m.NewsTitle == mark)));
                int[] all = Ids(NewsInfoControl.GetList(null));
                // The unfiltered list must hold every row and be ordered by descending id.
                Assert.AreEqual(NewsInfoControl.GetCount(null), all.Length);
                CollectionAssert.AreEqual(all.OrderByDescending(id => id), all);
            });
        }

        [Test]
        public void UpdateSavesTheEdit() {
            host.Run(() => {
                int id = Add(Mark(), Category.Fun).NewsID;
                // The entity is loaded and then updated within one request, so Update works on an
                // object the same request read.
                NewsInfo n = NewsInfoControl.GetModel(id);
                string title = Mark();
                n.NewsTitle = title;
                n.NewsCategory = Category.Financial;
                NewsInfoControl.Update(n);
                Assert.AreEqual(1, NewsInfoControl.GetCount(m => m.NewsID == id && m.NewsTitle == title && m.NewsCategory == Category.Financial));
                n.NewsTitle = Mark();   // an edit this request leaves unsaved
                new Host().Run(() => {   // the next request saves an entity built anew, and no other request's edits
                    NewsInfoControl.Update(new NewsInfo { NewsID = id, NewsTitle = title, NewsData = "new", NewsDate = n.NewsDate, NewsCategory = Category.Fun });
                    Assert.AreEqual(1, NewsInfoControl.GetCount(m => m.NewsID == id && m.NewsTitle == title && m.NewsData == "new" && m.NewsCategory == Category.Fun));
                });
            });
        }

        [Test]
        public void UpdateAfterAChangeBehindTheContextSavesBoth() {
            host.Run(() => {
                int id = Add(Mark(), Category.Fun).NewsID;
                NewsInfo n = NewsInfoControl.GetModel(id);
                // This update goes through a separate ADO.NET connection, outside the context that
                // loaded n, using the application's configured connection string.
                using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["DalneVel_SqlConnection"].ConnectionString)) {
                    SqlCommand command = new SqlCommand("UPDATE [dbo].[NewsInfo] SET [NewsImageUrl] = @url WHERE [NewsID] = @id", connection);
                    command.Parameters.AddWithValue("@url", "/other.png");
                    command.Parameters.AddWithValue("@id", id);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
                string title = Mark();
                n.NewsTitle = title;
                NewsInfoControl.Update(n);
                // n still holds /a.png, so this assertion needs Update to write the changed title
                // without putting back the stale image URL.
                Assert.AreEqual(1, NewsInfoControl.GetCount(m => m.NewsID == id && m.NewsTitle == title && m.NewsImageUrl == "/other.png"));
            });
        }

        [Test]
        public void DeleteRemovesTheRowOrReturnsNull() {
            host.Run(() => {
                int id = Add(Mark(), Category.Sports).NewsID;
                // Delete hands back the removed entity, and a second Delete of the same id gives
                // null.
                Assert.AreEqual(id, NewsInfoControl.Delete(id).NewsID);
                Assert.AreEqual(0, NewsInfoControl.GetCount(m => m.NewsID == id));
                Assert.IsNull(NewsInfoControl.GetModel(id));
                Assert.IsNull(NewsInfoControl.Delete(id));
            });
        }

        [Test]
        public void CategoryLabels() {
            // Index i is cast straight to the category; the last case, 4, expects an empty label.
            string[] labels = { "时事新闻", "财经新闻", "娱乐新闻", "体育新闻", "" };
            for (int i = 0; i < labels.Length; i++) {
                Assert.AreEqual(labels[i], new NewsCatgory { NewsCategory = (Category)i }.NewsCatgoryTypeChinese);
            }
        }
    }
}
