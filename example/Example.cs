// The example: in the ASP.NET application over web/, adds one news item and prints the count and the first page.
// Usage: mono web/bin/Example.exe title content category (Newsletter, Financial, Fun or Sports)
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace NewsInfo {
    public class Example : MarshalByRefObject {
        public static void Main(string[] args) {
            Example host = (Example)ApplicationHost.CreateApplicationHost(typeof(Example), "/", Path.GetFullPath("web"));
            host.Run(args);
        }

        public void Run(string[] args) {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", Console.Out));
            NewsInfoControl.Insert(new NewsInfo {
                NewsTitle = args[0],
                NewsData = args[1],
                NewsDate = DateTime.Now,
                NewsCategory = (NewsCatgory.NewsCatgoryType)Enum.Parse(typeof(NewsCatgory.NewsCatgoryType), args[2])
            });
            Console.WriteLine("count: " + NewsInfoControl.GetCount(null));
            foreach (NewsInfo n in NewsInfoControl.GetList(1, 10, null)) {
                string label = new NewsCatgory { NewsCategory = n.NewsCategory }.NewsCatgoryTypeChinese;
                Console.WriteLine("{0}  {1:yyyy-MM-dd HH:mm}  {2}  {3}", n.NewsID, n.NewsDate, label, n.NewsTitle);
            }
        }
    }
}
