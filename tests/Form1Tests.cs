/*
 * Exercises Form1 through its buttons against a QueryHost server started once on a free loopback
 * port, then reads back the text boxes. Open points tbUrl at that host, and Click presses a button
 * and returns one box's text. The tests cover a GB2312 POST, a GET-then-POST session round trip,
 * and URL encoding.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using RetrieveWeb;
using Xunit;

namespace RetrieveWeb.Tests
{
	public class Form1Tests
	{
		static readonly string Url=StartQueryHost()+"as/queryforwgq4/search/comm/contgoods.jsp";

		// Starts the stand-in of the query page on a free loopback port.
		static string StartQueryHost()
		{
			// Port 0 makes the OS pick a free port, and stopping the probe frees it so the host
			// thread can bind it.
			TcpListener probe=new TcpListener(IPAddress.Loopback,0);
			probe.Start();
			int port=((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string prefix="http://127.0.0.1:"+port+"/";
			// Background, so the host's endless loop does not keep the test process alive.
			new Thread(()=>QueryHost.Program.Main(new[]{prefix})){IsBackground=true}.Start();
			// Retries every 50 ms until a connect succeeds, meaning the listener is up; there is
			// no timeout.
			while(true)
			{
				try { new TcpClient("127.0.0.1",port).Close(); return prefix; }
				catch(SocketException) { Thread.Sleep(50); }
			}
		}

		static Form1 Open()
		{
			Form1 form=new Form1();
			form.Show();
			form.Controls["tbUrl"].Text=Url;
			return form;
		}

		static string Click(Form1 form,string button,string box)
		{
			((Button)form.Controls[button]).PerformClick();
			return form.Controls[box].Text;
		}

		[Fact]
		public void TestPostsGb2312AndShowsCookies()
		{
			using(Form1 form=Open())
			{
				form.Controls["tbPostData"].Text="billno=测试&choice=2";
				string result=Click(form,"btnTest","tbResult");
				Assert.Contains("method: POST",result);
				Assert.Contains("billno=测试<br>",result);
				Assert.Contains("choice=2<br>",result);
				// The pattern allows exactly one cookie line, the JSESSIONID the host issued.
				Assert.Matches("^second send....\nJSESSIONID : \\w+\n$",form.Controls["tbOthers"].Text);
				// A third click waits for a pooled connection if a response is left open.
				Click(form,"btnTest","tbResult");
				Assert.Contains("billno=测试<br>",Click(form,"btnTest","tbResult"));
			}
		}

		[Fact]
		public void SubmitGetsCookieThenPostsItBack()
		{
			using(Form1 form=Open())
			{
				string result=Click(form,"btnSubmit","tbResult");
				// The session shown after the GET must come back in the POST, proving the cookie
				// was resent.
				string session=Regex.Match(form.Controls["tbOthers"].Text,"JSESSIONID : (\\w+)").Groups[1].Value;
				Assert.Contains("method: GET",form.Controls["tbContent"].Text);
				Assert.Contains("session: none",form.Controls["tbContent"].Text);
				Assert.Contains("method: POST",result);
				Assert.Contains("session: "+session+"<br>",result);
				Assert.Contains("billno=WHLT0184<br>\nchoice=2<br>\nSubmit22.x=21<br>\nSubmit22.y=8<br>",result);
				Click(form,"btnSubmit","tbResult");
				Assert.Contains("method: POST",Click(form,"btnSubmit","tbResult"));
			}
		}

		[Fact]
		public void EncodeUrlEncodesSource()
		{
			using(Form1 form=Open())
			{
				Assert.Equal("%2b-%2f%3d",Click(form,"btnEncode","tbDest"));
				form.Controls["tbSource"].Text="a b测试";
				// Spaces become + and each Chinese character becomes three UTF-8 byte escapes.
				Assert.Equal("a+b%e6%b5%8b%e8%af%95",Click(form,"btnEncode","tbDest"));
			}
		}
	}
}
