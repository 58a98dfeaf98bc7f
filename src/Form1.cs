/*
 * A Windows Forms tool that sends HTTP requests to the URL in tbUrl and shows the replies. The
 * test button posts the text of tbPostData as GB2312 in one request and shows the decoded body in
 * tbResult. The submit button first issues a GET and shows that body in tbContent. It then posts a
 * fixed form string as UTF-8 to the same URL, carrying over the first reply's cookies, and shows
 * the answer in tbResult. Cookie names and values from the responses are appended to tbOthers, and
 * request errors appear in a message box; a third button URL-encodes tbSource into tbDest.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;

namespace RetrieveWeb
{
	/// <summary>
	/// Form1 的摘要说明。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnTest;
		private System.Windows.Forms.TextBox tbUrl;
		private System.Windows.Forms.TextBox tbContent;
		private System.Windows.Forms.TextBox tbResult;
		private System.Windows.Forms.Button btnSubmit;
		private System.Windows.Forms.TextBox tbOthers;
		private System.Windows.Forms.Button btnEncode;
		private System.Windows.Forms.TextBox tbSource;
		private System.Windows.Forms.TextBox tbDest;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox tbPostData;

		public Form1()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit dispose, not from the finalizer
			// path.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.btnTest = new System.Windows.Forms.Button();
			this.tbUrl = new System.Windows.Forms.TextBox();
			this.tbContent = new System.Windows.Forms.TextBox();
			this.tbResult = new System.Windows.Forms.TextBox();
			this.btnSubmit = new System.Windows.Forms.Button();
			this.tbOthers = new System.Windows.Forms.TextBox();
			this.btnEncode = new System.Windows.Forms.Button();
			this.tbSource = new System.Windows.Forms.TextBox();
			this.tbDest = new System.Windows.Forms.TextBox();
			this.tbPostData = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btnTest
			// 
			this.btnTest.Location = new System.Drawing.Point(48, 32);
			this.btnTest.Name = "btnTest";
			this.btnTest.TabIndex = 0;
			this.btnTest.Text = "测试";
			this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
			// 
			// tbUrl
			// 
			this.tbUrl.Location = new System.Drawing.Point(48, 80);
			this.tbUrl.Name = "tbUrl";
			this.tbUrl.Size = new System.Drawing.Size(400, 21);
			this.tbUrl.TabIndex = 1;
			this.tbUrl.Text = @"http://www.query-host.example/as/queryforwgq4/search/comm/contgoods.jsp";
			// 
			// tbContent
			// 
			this.tbContent.Location = new System.Drawing.Point(48, 200);
			this.tbContent.Multiline = true;
			this.tbContent.Name = "tbContent";
			this.tbContent.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbContent.Size = new System.Drawing.Size(304, 64);
			this.tbContent.TabIndex = 2;
			this.tbContent.Text = @"";
			// 
			// tbResult
			// 
			this.tbResult.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.tbResult.Location = new System.Drawing.Point(48, 280);
			this.tbResult.Multiline = true;
			this.tbResult.Name = "tbResult";
			this.tbResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbResult.Size = new System.Drawing.Size(304, 144);
			this.tbResult.TabIndex = 3;
			this.tbResult.Text = @"";
			// 
			// btnSubmit
			// 
			this.btnSubmit.Location = new System.Drawing.Point(152, 32);
			this.btnSubmit.Name = "btnSubmit";
			this.btnSubmit.TabIndex = 4;
			this.btnSubmit.Text = "提交数据";
			this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
			// 
			// tbOthers
			// 
			this.tbOthers.Location = new System.Drawing.Point(48, 144);
			this.tbOthers.Multiline = true;
			this.tbOthers.Name = "tbOthers";
			this.tbOthers.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.tbOthers.Size = new System.Drawing.Size(272, 48);
			this.tbOthers.TabIndex = 5;
			this.tbOthers.Text = "";
			// 
			// btnEncode
			// 
			this.btnEncode.Location = new System.Drawing.Point(440, 32);
			this.btnEncode.Name = "btnEncode";
			this.btnEncode.TabIndex = 0;
			this.btnEncode.Text = "URL编码";
			this.btnEncode.Click += new System.EventHandler(this.btnEncode_Click);
			// 
			// tbSource
			// 
			this.tbSource.Location = new System.Drawing.Point(440, 120);
			this.tbSource.Name = "tbSource";
			this.tbSource.Size = new System.Drawing.Size(152, 21);
			this.tbSource.TabIndex = 6;
			this.tbSource.Text = "+-/=";
			// 
			// tbDest
			// 
			this.tbDest.Location = new System.Drawing.Point(440, 168);
			this.tbDest.Name = "tbDest";
			this.tbDest.Size = new System.Drawing.Size(152, 21);
			this.tbDest.TabIndex = 7;
			this.tbDest.Text = "";
			// 
			// tbPostData
			// 
			this.tbPostData.Location = new System.Drawing.Point(48, 120);
			this.tbPostData.Name = "tbPostData";
			this.tbPostData.Size = new System.Drawing.Size(328, 21);
			this.tbPostData.TabIndex = 9;
			this.tbPostData.Text = @"billno=WHLT0184&choice=2&Submit22.x=21&Submit22.y=8";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(632, 438);
			this.Controls.Add(this.tbPostData);
			this.Controls.Add(this.tbDest);
			this.Controls.Add(this.tbSource);
			this.Controls.Add(this.tbOthers);
			this.Controls.Add(this.btnSubmit);
			this.Controls.Add(this.tbResult);
			this.Controls.Add(this.tbContent);
			this.Controls.Add(this.tbUrl);
			this.Controls.Add(this.btnTest);
			this.Controls.Add(this.btnEncode);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop on this STA thread until the form closes.
			Application.Run(new Form1());
		}

		private void btnTest_Click(object sender, System.EventArgs e)
		{
			Stream outStream=null;
			Stream inStream=null;
			StreamReader sr=null;
			HttpWebResponse resp=null;
			HttpWebRequest req=null;
			// One GB2312 encoding both turns the post text into bytes and decodes the reply body.
			System.Text.Encoding charset=System.Text.Encoding.GetEncoding("GB2312");
			string postData=tbPostData.Text;
			byte[] data=charset.GetBytes(postData);
			try
			{
				req=WebRequest.Create(this.tbUrl.Text)as HttpWebRequest;
				// 新的CookieContainer实例能使请求自动处理服务器发过来的Cookie。
				req.CookieContainer=new CookieContainer();
				//设置autoredirect，可以自动处理重定向
				req.AllowAutoRedirect=true;
				req.Method="POST";
				req.ContentType="application/x-www-form-urlencoded";
				// Set from the encoded byte count before GetRequestStream, not from the string
				// length; two Chinese characters in GB2312 give 4 bytes.
				req.ContentLength=data.Length;
				outStream=req.GetRequestStream();
				outStream.Write(data,0,data.Length);
				outStream.Close();

				// GetResponse throws WebException for error statuses as well as network failures,
				// which lands in the catch below.
				resp=req.GetResponse()as HttpWebResponse;
				tbOthers.Text+="second send....\n";
				
				foreach(Cookie c in resp.Cookies)
				{
					tbOthers.Text+=c.Name+" : "+c.Value+"\n";
				}
				inStream=resp.GetResponseStream();
				sr=new StreamReader(inStream,charset);
				string temp=sr.ReadToEnd();
				tbResult.Clear();
				tbResult.Text=temp;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				// Runs on success and failure alike, releasing the connection.
				if(resp!=null) resp.Close();
			}
		}

		private void btnSubmit_Click(object sender, System.EventArgs e)
		{

			Stream outStream=null;
			Stream inStream=null;
			StreamReader sr=null;
			HttpWebResponse resp=null;
			HttpWebRequest req=null;
			// UTF-8 here, unlike the GB2312 used by the test button.
			System.Text.Encoding charset=System.Text.Encoding.GetEncoding("UTF-8");
			CookieContainer cookies=new CookieContainer();
			// This body is fixed and does not read tbPostData.
			string postData="billno=WHLT0184&choice=2&Submit22.x=21&Submit22.y=8";
			byte[] data=charset.GetBytes(postData);
			try
			{
				//开始连接
				req=WebRequest.Create(this.tbUrl.Text)as HttpWebRequest;
				req.CookieContainer=cookies;
				req.AllowAutoRedirect=true;
				req.Method="GET";
				req.ContentType="application/x-www-form-urlencoded";
				resp=req.GetResponse()as HttpWebResponse;
				// Kept so the first response's cookies can be replayed on the second request after
				// resp is closed.
				CookieCollection tempCook=resp.Cookies;
				foreach(Cookie c in tempCook)
				{
					tbOthers.Text+=c.Name+" : "+c.Value+"\n";
				}
				//读取第一次连接后服务器返回的信息
				inStream=resp.GetResponseStream();
				sr=new StreamReader(inStream,charset);
				string temp1=sr.ReadToEnd();
				// resp is reassigned below, and the finally closes only the last response, so the
				// first one is closed here.
				resp.Close();
				tbContent.Clear();
				tbContent.Text=temp1;
				
				//开始第二次连接
				req=WebRequest.Create(this.tbUrl.Text)as HttpWebRequest;
				foreach(Cookie c in tempCook)
				{
					tbOthers.Text+=c.Name+" : "+c.Value+"\n";
				}
				// A fresh container seeded only with the first reply's cookies.
				req.CookieContainer=new CookieContainer();
				req.CookieContainer.Add(tempCook);

				req.AllowAutoRedirect=true;
				req.Method="POST";
				req.ContentType="application/x-www-form-urlencoded";
				req.ContentLength=data.Length;
				//打开写入流.
				outStream=req.GetRequestStream();
				outStream.Write(data,0,data.Length);
				outStream.Close();

				resp=req.GetResponse()as HttpWebResponse;
				tbOthers.Text+="second send....\n";
				
				foreach(Cookie c in resp.Cookies)
				{
					tbOthers.Text+=c.Name+" : "+c.Value+"\n";
				}
				inStream=resp.GetResponseStream();
				sr=new StreamReader(inStream,charset);
				temp1=sr.ReadToEnd();
				tbResult.Clear();
				tbResult.Text=temp1;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				if(resp!=null) resp.Close();
			}
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
		
		}

		private void btnEncode_Click(object sender, System.EventArgs e)
		{
			// UrlEncode escapes reserved characters, so the default "+-/=" becomes "%2b-%2f%3d",
			// with '-' left as is.
			tbDest.Text=System.Web.HttpUtility.UrlEncode(tbSource.Text);
		}
	}
}
