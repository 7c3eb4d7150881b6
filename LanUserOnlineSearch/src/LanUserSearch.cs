/*
 * Finds peers on the network over UDP and lists them in a supplied TreeView. Hosts exchange text
 * datagrams of the form Command/field/field/ on port, and a background receive thread splits each
 * one on '/' and dispatches it in Parse. Peers found by the subnet scan go under the tree's first
 * root node and userHash, while peers found by a range scan go under the second root node and
 * wlanUserTable. A background thread reruns the subnet scan every ten minutes. File requests are
 * either relayed to peers on port, sent by PSend to the FileServer port on this host, or passed to
 * the FileInfoEventHander events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Diagnostics;

namespace LanUserOnlineSearch
{
	/// <summary>
	/// 寻找在线用户服务端，通过UDP搜寻当前局域网中资源在线的用户
	/// 并将用户在线信息显示在treeView上
	/// </summary>
	public class LanUserSearch : System.Windows.Forms.UserControl
	{
		private string hostIP;                //本机IP
		private string hostName;              //本机主机名
		/// <summary>
		/// Sent as the fourth message field; a receiver passes it to AddOneUser as can, and only
		/// the value 1 adds a host-name child node.
		/// </summary>
		private int showName;                 //显示主机名还是显示用户名
		private UdpClient client;             //用来发送消息的客户端
		private UdpClient udpClient;          //用来接收消息的客户端
		private Thread receiveThread;         //守护线程，用来接收消息的线程
		private Thread updateThread;          //用来搜寻在线用户的线程
		private Thread timeThread; 
		private TreeView treeView;            //显示在线信息的treeView
		/// <summary>
		/// The dotted parts of hostIP; IsOnline takes the first two as the fixed prefix and the
		/// third as the starting point of the scan.
		/// </summary>
		private string[] ips;                 //本机Ip
		private int port = 6198;              //用户在线搜寻端口
		private int sendPort = 6207;          //用户平行信息传输端口
		private bool isExit;                  //是否退出
		private string initPath = "e:\\";      //初始路径
		//-----------------ImageList-----------
		private System.Windows.Forms.ImageList imageList1;
		//------------------代理---------------
		private TreeDelegate tree;
		//-------------------------------------
		private System.EventArgs e = new System.EventArgs();          //EventArgs对象
		/// <summary>
		/// Keys are peer IP strings with empty-string values, checked with ContainsKey to skip
		/// known peers; synchronized because the receive thread and scan threads both change it.
		/// </summary>
		private Hashtable userHash;						//同一子网中在线用户
		private Hashtable wlanUserTable;				//非同一子网中在线用户
		public event FileInfoEventHander GetContentEvent ;       //获得当前文件路径下的所有文件列表
		public event FileInfoEventHander GetMatchFilesInfo;      //获得与关键词匹配的文件列表
		public event FileInfoEventHander ReceiveMatchFilesInfo;  //接受对方shareClass中的查看对方是否有需要文件
		public event FileInfoEventHander ReceiveRequestResourcesInfo;//对方请求获得我共享文件列表
		public event FileInfoEventHander ReceiveCanShareInfo;  //对方请求获得我共享文件列表
		public event FileInfoEventHander ReceiveCanInceptInfo;


		
		
		//------------------------------------------------------------------------------
		public Hashtable UserHash                //提取同一子网用户
		{
			get 
			{
				return userHash;
			}
		}

		public Hashtable WLanUserTable
		{
			get
			{
				return wlanUserTable;
			}
		}
		public int ShowName
		{
			set
			{
				showName = value;
			}
			get
			{
				return showName;
			}
		}
		//-----------------------------------------------------------------------------
		//常规正则用于匹配IP地址: 首段1-223, 中间两段0-255, 末段1-254
		private string pattern = @"^([1-9]|([1-9][0-9])|(1[0-9]{2})|(2[01][0-9])|(22[0-3]))(\.([0-9]|([1-9][0-9])|(1[0-9]{2})|(2[0-4][0-9])|(25[0-5]))){2}\.([1-9]|([1-9][0-9])|(1[0-9]{2})|(2[0-4][0-9])|(25[0-4]))$";            
		private Regex re;

		private System.ComponentModel.IContainer components;
		//------------------Functrion--------------------------------------------------
		public LanUserSearch(TreeView t,string path)
		{
			InitializeComponent();
			this.initPath = path;
			try                                          //启动FileServer服务程序
			{
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.FileName = "FileServer.exe";
				processStartInfo.Arguments = "\"" + this.initPath + "\"";
				Process process = new Process();
				process.StartInfo = processStartInfo;
				process.Start();
			}
			catch
			{
			}																//启动完成


			// hostIP is the first address the local name resolves to, so on a machine with several
			// addresses the scan range follows that entry.
			IPHostEntry ipEntry = Dns.Resolve(Dns.GetHostName());
			this.hostName = Dns.GetHostName();
			this.hostIP = ipEntry.AddressList[0].ToString();
			this.showName = 1;
			this.treeView = t;     
			this.isExit = false;                         //标志是否退出
			this.client = new UdpClient();               //创建发送消息的客户端
			// Binding to port means this socket listens on the same port that Send targets on
			// peers, so both requests and replies arrive here; the constructor throws if the port
			// is already bound.
			this.udpClient = new UdpClient(port);        //创建接受所用的客户端
			this.ips = this.hostIP.Split('.');
			this.tree = new TreeDelegate(Tree);
			this.userHash = Hashtable.Synchronized(new Hashtable());
			// Subscribing its own handler makes every HaveFiles message answered automatically
			// with an IHaveFiles reply.
			this.GetMatchFilesInfo += new LanUserSearch.FileInfoEventHander(LanUserSearch_GetMatchFilesInfo);
			this.receiveThread = new Thread(new ThreadStart(this.Receive));                      //创建线程
			this.receiveThread.IsBackground = true;
			this.receiveThread.Start();

			//创建Time线程
			this.timeThread = new Thread(new ThreadStart(Time));
			this.timeThread.IsBackground = true;
			this.timeThread.Start();
			//----------------
			this.wlanUserTable = Hashtable.Synchronized(new Hashtable());
		}
		//----------------------------------------------------------------------------------
		//treeView代理函数
		public void Tree(TreeNode tn,int n)
		{
			try
			{
				// The tree must already have two root nodes: n of 0 puts the user under Nodes[0]
				// (same subnet), and any other value puts it under Nodes[1].
				if(n==0)
				{
					this.treeView.Nodes[0].Nodes.Add(tn);
				}
				else
				{
					this.treeView.Nodes[1].Nodes.Add(tn);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Callers check ContainsKey first; if ip is already a key, Hashtable.Add throws after the
		/// node has been added, and the outer catch swallows it.
		/// </summary>
		public void AddOneUser(string ip,string hostName,int can,int n)
		{
			try
			{
				TreeNode tn = new TreeNode();
				tn.Text = ip;
				tn.ImageIndex = 5;
				tn.SelectedImageIndex = 5;
				TreeNode nextNode;
				TreeNode getResources = new TreeNode();
				getResources.Text = "传递资源给我";
				getResources.ImageIndex = 6;
				getResources.SelectedImageIndex = getResources.ImageIndex;
				tn.Nodes.Add(getResources);
				if(can == 1)
				{
					nextNode = new TreeNode();
					nextNode.Text = hostName;
					nextNode.ImageIndex = 4;
					nextNode.SelectedImageIndex = 4;
					tn.Nodes.Add(nextNode);
				}
				try
				{
					// Invoke blocks until the UI thread runs Tree, because callers run on the
					// receive or scan threads, not the thread that owns the control.
					this.treeView.Invoke(tree,new object[]{tn,n});
				}
				catch
				{
				}
				if(n==0)
				{
					userHash.Add(ip,""); //加入同一子网用户hashtable
				}
				else
				{
					wlanUserTable.Add(ip,"");  //加入非同一子网用户Hash Table 中
				}
			}
			catch
			{
			}
			GC.Collect();
		}
		//-------------------------------------------------------------------------
		public void StartOnline()
		{
			try
			{
				this.UsersUpdate(treeView);     //启动Lan在线搜寻线程
			}
			catch
			{
			}
		}
		/// <summary>
		/// Each call starts a new background thread; StartOnline and Time both call it, so two
		/// scans can run at once.
		/// </summary>
		public void UsersUpdate(TreeView t)
		{
			this.updateThread = new Thread(new ParameterizedThreadStart(IsOnline));
			this.updateThread.IsBackground = true;
			this.updateThread.Start(t);
		}
		//用于搜寻当前局域网在线用户
		public void IsOnline(object obj)
		{
			try
			{
				TreeView tv = (TreeView)obj;
				string ipHead = this.ips[0] +"."+this.ips[1]+".";
				string ipBodyP ;
				string ip;
				string data ;
				// Field layout shared by all presence messages: [0] command, [1] sender IP, [2]
				// host name, [3] showName; the trailing '/' leaves an empty last element after
				// Split.
				data = "IsOnline/"+this.hostIP+'/'+this.hostName+'/'+showName.ToString()+'/';
				// The table and the subnet node list are cleared first, so only hosts that answer
				// this scan are shown again.
				userHash.Clear();
				this.treeView.Invoke((MethodInvoker)delegate{this.treeView.Nodes[0].Nodes.Clear();});
				for(int i = int.Parse(ips[2]);i<=255;i++)   //循环发送
				{
					ipBodyP = ipHead + i.ToString()+'.';
					for(int j = 1;j<255;j++)
					{
						ip = ipBodyP + j.ToString();
						this.Send(ip,data);
					}
					Thread.Sleep(100);
				}
				for(int i= int.Parse(ips[2])-1;i>=0;i--)
				{
					ipBodyP = ipHead + i.ToString()+'.';
					for(int j=1;j<255;j++)
					{
						ip = ipBodyP + j.ToString();
						this.Send(ip,data);
					}
					Thread.Sleep(100);
				}
			}
			catch
			{
			}
			GC.Collect();
		}
		//发送消息，如果对方没有在"我的邻居"中，则添加进去，并发送自己的"在线消息"
		public void RevertIsOnline(string[] data)		
		{
			try
			{
				// The reply is sent even when the requester is already known, so the requester
				// adds this host through DisposeOnline.
				if((!userHash.ContainsKey(data[1])))
				{
					this.AddOneUser(data[1],data[2],int.Parse(data[3]),0);
				}
				string getData;
				getData = "Online/"+this.hostIP+'/'+this.hostName+'/'+this.showName.ToString()+'/';
				this.Send(data[1],getData);
			}
			catch
			{
			}
		}
		//收到对方的在线响应：如果邻居中没有对方，则加入至邻居中
		public void DisposeOnline(string[] data)
		{
			try
			{
				// Only adds the peer; nothing is sent back, which ends the IsOnline/Online
				// exchange.
				if((!userHash.ContainsKey(data[1])))
				{
					this.AddOneUser(data[1],data[2],int.Parse(data[3]),0);
				}
			}
			catch
			{
			}
		}
		public void Time()
		{
			try
			{
				// The first wait is 600000 ms (ten minutes); the first scan comes from
				// StartOnline. The loop checks isExit only after each wait.
				Thread.Sleep(600000);
				while(!this.isExit)
				{
					this.Collect();
					this.UsersUpdate(treeView);
					this.Collect();
					Thread.Sleep(600000);
				}
			}
			catch
			{
			}
		}


		////////////////////////////////////////////////////用于搜寻非当前局域网的用户///////////
		public void LanIsOnline(object obj)
		{
			try
			{
				string data = (string)obj;
				string[] m = data.Split('/');
				string[] ipStart = m[0].Split('.');
				string head = ipStart[0]+"."+ipStart[1]+".";
				string[] ipEnd = m[1].Split('.');
				string ipBody;
				data = "LanIsOnline/"+this.hostIP+'/'+this.hostName+'/'+this.showName.ToString()+'/';
				// Clearing here means the range list only holds hosts that answer this scan.
				this.wlanUserTable.Clear();
				this.treeView.Invoke((MethodInvoker)delegate{this.treeView.Nodes[1].Nodes.Clear();});
				for(int i = int.Parse(ipStart[2]);i<=int.Parse(ipEnd[2]);i++)   //循环发送
				{
					ipBody = head + i.ToString() +'.';
					for(int j = 1;j<255;j++)
					{
						string ip = ipBody + j.ToString();
						this.Send(ip,data);
					}
					Thread.Sleep(150);
				}
			}
			catch
			{
			}
			GC.Collect();
		}
		public void LanRevertIsOnline(string[] data)
		{
			try
			{
				// Unlike RevertIsOnline, the requester is not added to this host's tree; only the
				// LanOnline reply is sent.
				string getData ;
				getData = "LanOnline/"+this.hostIP+'/'+this.hostName+'/'+this.showName.ToString()+'/';
				this.Send(data[1],getData);
			}
			catch
			{
			}
		}
		public void DisposeLanOnline(string[] data)
		{
			try
			{
				// Adds with n of 1, so range-scan peers go under the second root node and
				// wlanUserTable.
				if((!wlanUserTable.ContainsKey(data[1])))
				{
					this.AddOneUser(data[1],data[2],int.Parse(data[3]),1);
				}
			}
			catch
			{
			}
		}
		
		
		//----------------------------------------------------------------------
		//请求在线用户所共享的资源
		public void RequestResoucesInfo(object obj)
		{
			try
			{
				string data = (string)obj;
				// Node texts under the first root node are peer IPs set by AddOneUser, so the
				// message goes unchanged to every same-subnet peer.
				for(int i=0;i<this.treeView.Nodes[0].Nodes.Count;i++)
				{
					this.Send(this.treeView.Nodes[0].Nodes[i].Text,data);
				}
			}
			catch
			{
			}
		}

		//接受方发送我共享的文件
		public void SendCanShareFiles(String ip , String[] fileNames )
		{
			// One datagram per file; '/' is swapped for '\' because '/' separates fields. E.g.
			// "docs/a.txt" becomes "ICanShare/<hostIP>/docs\a.txt/".
			string data = "ICanShare/" + this.hostIP+'/';
			foreach(String str in fileNames)
			{
				String tmp = data +str.Replace('/','\\')+'/';
				this.Send(ip , tmp );
			}
		}

		//发送对方请求下载我的文件
		public void CanInceptProtocol( string ip , string msg  )
		{
			this.Send( ip , msg );
		}

		public void DisposeReceiveCanIncept( object obj )
		{
			try
			{
				string [] data = ( string [] )obj ;
				// The split message array travels as the sender argument, as with the other events
				// raised from Parse.
				this.ReceiveCanInceptInfo( data , e );
			}
			catch
			{
			}
		}



		public void SearchFile(string key,int ID)    //开始搜寻文件
		{
			//创建线程对局域网内的所有用户请求匹配的文件
			try
			{
				Thread thread = new Thread( new ParameterizedThreadStart( SendSearchInfo ) );
				thread.IsBackground = true;
				// Key and ID are joined with '/', so a '/' inside key becomes an extra field at
				// the receiver.
				thread.Start(key+'/'+ID.ToString());
			}
			catch
			{
			}

		}
		public void SendSearchInfo(object obj)
		{
			try
			{
				//发送请求
				string k = (string)obj;
				// A receiving peer handles SearchFile in ResourseSearch, which forwards fields 1–3
				// to its own FileServer port.
				string data = "SearchFile/"+this.hostIP+'/' + k +'/';
				for(int i=0;i<this.treeView.Nodes[0].Nodes.Count;i++)
				{
					this.Send(treeView.Nodes[0].Nodes[i].Text,data);
				}
			}
			catch
			{
			}
		}
		
		public void LanUserSearch_GetMatchFilesInfo(object sender,EventArgs e)
		{
			try
			{
				//监听请求匹配的文件
				string[] data = (string[])sender;
				string targetIP = data[1];
				data[0] = "IHaveFiles";
				data[1] = this.hostIP;
				string tmp = "";
				for(int k=0;k<data.Length-1;k++)
				{
					tmp = tmp+data[k]+'/';
				}
				this.Send(targetIP,tmp);
			}
			catch
			{
			}
		}

		//改变被搜寻主机的共享路径
		public void ChangeInitPath(string path)
		{
			try
			{
				// Sent to this host's FileServer port; a HasChangeInitPath message received later
				// sets initPath from data[1].
				string data = "ChangInitPath/"+path.ToString()+'/';
				this.PSend(this.hostIP,data);
			}
			catch
			{
			}
		}
		//请求文件夹内容
		public void RequestFolderContent(string path,int ID)
		{
			try
			{
				string data ;
				data = "RequestFolderContent/"+path+'/'+ID.ToString()+'/';
				this.PSend(this.hostIP,data);
			}
			catch
			{
			}
		}
		//寻找资源
		public void ResourseSearch(string[] data)
		{
			try
			{
				string sendData ;
				sendData = "ResourseSearch/"+ data[1]+'/' + data[2]+'/'+data[3]+'/';
				this.PSend(this.hostIP,sendData);
			}
			catch
			{
			}
		}

		//解析收到的消息
		public void Parse(string msg)
		{
			// Unknown commands fall through the switch; messages with too few fields throw inside
			// the try and are dropped.
			string[] data = msg.Split('/');
			try
			{
				switch(data[0])
				{
					case "IsOnline":
						//响应客户点击“刷新”的请求
						this.RevertIsOnline(data);
						break;
					case "Online":
						//接受对方的“响应”，并响应
						this.DisposeOnline(data);
						break;
					case "LanIsOnline":
						//响应客户点击“查看当前所有在线用户”的请求
						this.LanRevertIsOnline(data);
						break;
					case "LanOnline":
						//接受对方的“响应”，并响应
						this.DisposeLanOnline(data);
						break;
					case "SearchFile":
						this.ResourseSearch(data);
						break;
					case "IHaveFiles":
						this.ReceiveMatchFilesInfo( data , e );
						break;
					case "RequestResoucesInfo":
						this.ReceiveRequestResourcesInfo( data , e );
						break;
					case "ICanShare":
						this.ReceiveCanShareInfo( data , e );
						break;
					case "CanIncept":
					{
						// CanIncept runs on its own lower-priority thread, so a slow handler does
						// not hold up the receive loop.
						Thread thread = new Thread(new ParameterizedThreadStart(DisposeReceiveCanIncept));
						thread.IsBackground = true;
						thread.Priority = ThreadPriority.BelowNormal;
						thread.Start(data);
						break;
					}
					case "HasChangeInitPath":
						this.initPath = data[1];
						break;
					case "IsHostRunning":      //询问主机是否正在运行
						this.PSend(this.hostIP,"HostRunning/");
						break;
					case "FolderContent":
						// FolderContent passes the whole message string rather than the split
						// array.
						this.GetContentEvent(msg,e);
						break;
					case "HaveFiles":
						this.GetMatchFilesInfo(data,e);
						break;
				}
			}
			catch
			{
			}

		}
		
		//-------------------------------------------------------- 
	
		//用于关闭守护线程，和关闭接收、发送端口
		public void Close()
		{
			try
			{
				udpClient.Close();
			}
			catch
			{
			}
			try
			{
				client.Close();
			}
			catch
			{
			}
			try
			{
				// Closing udpClient first makes the blocking Receive call throw, which ends the
				// loop; the Time thread stops only at its next wake.
				receiveThread.Abort();
			}
			catch
			{
			}
			this.isExit = true;
		}
		public void Collect()
		{
			try
			{
				GC.Collect();
			}
			catch
			{
			}
		}
		//发送消息
		public void Send(string ip,string msg)         
		{
			try
			{
				Byte[] buffer = System.Text.Encoding.UTF8.GetBytes(msg);
				// UDP gives no delivery confirmation; send errors, such as an unresolvable
				// address, are swallowed.
				client.Send(buffer,buffer.Length,ip,port);
			}
			catch
			{
			}
		}
		//发送端口信息（FileServer端口）
		public void PSend(string ip,string msg)
		{
			try
			{
				Byte[] buffer = System.Text.Encoding.UTF8.GetBytes(msg);
				client.Send(buffer,buffer.Length,ip,sendPort);
			}
			catch
			{
			}
		}
		
		//接受端守护线
		public void Receive()
		{
			IPEndPoint ipep = null;
			try
			{
				while(true)
				{
					// The sender's identity is taken from field 1 of the message, not from ipep.
					Byte[] buffer = udpClient.Receive(ref ipep);
					string recvData = System.Text.Encoding.UTF8.GetString(buffer,0,buffer.Length);
					// Parse runs on the receive thread, so the next datagram waits until it
					// returns.
					this.Parse(recvData);
				}
			}
			catch
			{
			}
		}
		
		//用于判断抓捕的是不是IP地址
		public bool IsIP(string ip)     
		{
			re = new Regex(pattern,RegexOptions.IgnoreCase|RegexOptions.Compiled);
			try
			{
				if(re.IsMatch(ip))
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}
		//释放资源
		protected override void Dispose( bool disposing )
		{
			// components owns imageList1, so disposing it releases the image list.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanUserSearch));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "图片24.jpg");
			this.imageList1.Images.SetKeyName(1, "图片190.jpg");
			this.imageList1.Images.SetKeyName(2, "36.jpg");
			// 
			// LanUserSearch
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "LanUserSearch";
			this.ResumeLayout(false);

		}

		//文件信息事件代理
		public delegate void FileInfoEventHander(object sender,EventArgs e);
		//代理实现treeView的Delegate，用于跨线程调用treeView
		private delegate void TreeDelegate(TreeNode tn,int n);       
	}
}
