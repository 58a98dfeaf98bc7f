// Stand-in for the web query page that RetrieveWeb posts to, which can't be reached from here.
// It answers every path on the prefix given (default http://127.0.0.1:8080/) with a short
// GB2312 page naming the request's method, its JSESSIONID (issuing a new one when it has none)
// and each field of its form body.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace QueryHost
{
	public class Program
	{
		public static void Main(string[] args)
		{
			string prefix=args.Length>0?args[0]:"http://127.0.0.1:8080/";
			Encoding charset=Encoding.GetEncoding("GB2312");
			HttpListener listener=new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.WriteLine("QueryHost listening on "+prefix);
			while(true)
			{
				HttpListenerContext ctx=listener.GetContext();
				HttpListenerRequest req=ctx.Request;
				HttpListenerResponse resp=ctx.Response;
				Cookie session=req.Cookies["JSESSIONID"];
				if(session==null)
					resp.AppendCookie(new Cookie("JSESSIONID",Guid.NewGuid().ToString("N"),"/"));
				StringBuilder page=new StringBuilder("<html><body>\n");
				page.Append("method: "+req.HttpMethod+"<br>\n");
				page.Append("session: "+(session==null?"none":session.Value)+"<br>\n");
				string body=new StreamReader(req.InputStream,charset).ReadToEnd();
				var fields=System.Web.HttpUtility.ParseQueryString(body,charset);
				foreach(string name in fields.AllKeys)
					page.Append(name+"="+fields[name]+"<br>\n");
				page.Append("</body></html>\n");
				byte[] data=charset.GetBytes(page.ToString());
				resp.ContentType="text/html; charset=GB2312";
				resp.ContentLength64=data.Length;
				resp.OutputStream.Write(data,0,data.Length);
				resp.Close();
			}
		}
	}
}
