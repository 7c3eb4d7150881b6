/*
 * A hidden, minimized form that runs a file-index service over UDP. It listens on one port for
 * slash-separated text commands and answers by sending UDP text to the host address on another
 * port. A FileInfoHash built from a root path fills on a background thread and reports a duration
 * through UpdateTimes. That duration sets how many one-minute timer ticks pass before the form
 * asks the host whether it is running, and a "HostRunning" reply then restarts the hashing pass.
 * Init, which Load calls, must run before Parse, Send or the timer can reach anything.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Text;
using LanFiles;

namespace FileServer
{
	/// <summary>
	/// Summary description for FileServer.
	/// </summary>
	public class FileServer : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		#region Windows Designer generated code

		private string initPath = "";
		private int port = 6207;
		private int resPort = 6198;
		private long updateTimes = 3000000;
		/// <summary>
		/// Counted in ticks of reCreate, which fire every 60000 ms, so the default 50 means about
		/// fifty minutes between queries.
		/// </summary>
		private long updateInterval = 50;

		private System.Windows.Forms.Timer reCreate;
		private FileInfoHash fileInfoHash;
		private string hostIP;
		private UdpClient client;
		private UdpClient udpClient;
		private Thread fileThread;
		/// <summary>
		/// Reset to false by each query, so only the first HostRunning reply after it restarts
		/// hashing.
		/// </summary>
		private bool canUpdate;
		private long timeCount;
		private bool timeCanCount;
			
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.reCreate = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// reCreate
			// 
			this.reCreate.Enabled = true;
			this.reCreate.Interval = 60000;
			this.reCreate.Tick += new System.EventHandler(this.reCreate_Tick);
			// 
			// FileServer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "FileServer";
			this.ShowInTaskbar = false;
			this.Text = "FileServer";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FileServer_FormClosing);
			this.Load += new System.EventHandler(this.FileServer_Load);
			this.ResumeLayout(false);
		}
		public event FileEventHander PathChange;
		public event FileEventHander HashUpdate;

		public FileServer()
		{
			InitializeComponent();
			try{
				StreamReader reader = new StreamReader("profile\\shandiansharefolderroot.dll");
				string line = reader.ReadLine();
				reader.Close();
				// The root is the text after the first '/' on the first line; a missing file or a
				// line without '/' throws, and the form closes.
				initPath = line.Split(new char[]{'/'})[1];
			}catch{
				Close();
			}
		}

		public FileServer(string path)
		{
			InitializeComponent();
			initPath=path;
		}

		public void Init(){
			try{
				udpClient = new UdpClient(port);
				Thread th = new Thread(new ThreadStart(this.Receive));
				th.IsBackground=true;
				th.Start();

				IPHostEntry ipe = Dns.Resolve(Dns.GetHostName());
				// Replies always go to this first resolved address, and Receive compares senders
				// against it.
				hostIP = ipe.AddressList[0].ToString();

				this.canUpdate = false;

				fileInfoHash = new FileInfoHash(initPath);
				this.PathChange += new FileEventHander(FileServer_PathChange);
				this.HashUpdate += new FileEventHander(FileServer_HashUpdate);
				this.fileInfoHash.UpdateTimes += new FileInfoHash.FileEventHander(fileInfoHash_UpdateTimes);
				client = new UdpClient();
				// A background thread does not keep the process alive, and below-normal priority
				// leaves the UI thread ahead of the scan.
				fileThread = new Thread(new ThreadStart(fileInfoHash.HashStart));
				fileThread.IsBackground = true;
				fileThread.Priority = ThreadPriority.BelowNormal;
				fileThread.Start();

				// Counting stays off until fileInfoHash raises UpdateTimes.
				timeCanCount=false;
			}catch{
			}
		}

		private void reCreate_Tick(object sender, System.EventArgs e)
		{
			try{
				if(timeCanCount){
					timeCount++;
				}
				// With updateInterval 10, the tenth tick after UpdateTimes sends IsHostRunning/
				// and resets the count, and timeCanCount stays true, so the query repeats every
				// ten ticks.
				if(timeCount==updateInterval){
					this.canUpdate = false;
					string msg = "IsHostRunning/";
					this.Send(hostIP,msg);
					System.GC.Collect();
					timeCount = 0;
				}
			}catch{
			}
		}

		public void ChangeInitPath(string path){
			try{
				this.initPath = path;
				PathChange(this, new EventArgs());
			}catch{
			}
		}

		public void DisposeChangInitPath(string[] data){
			try{
				// data[1] is the requested root; an unchanged path sends no acknowledgment.
				if(this.initPath!=data[1]){
					this.ChangeInitPath(data[1]);
					String msg = "HasChangeInitPath/"+data[1]+'/';
					this.Send(hostIP,msg);
				}
			}catch{
			}
		}

		public void DisposeRequestFolderContent(string[] data){
			try{
				string msg = "FolderContent/"+data[2]+'/'+this.initPath+'/'+data[1]+'/';
				msg += this.fileInfoHash.GetFolderInfo(data[1]);
				this.Send(hostIP,msg);
			}catch{
			}
		}

		public void DisposeResourseSearch(string[] data){
			try{
				string msg = "HaveFiles/"+data[1]+'/'+data[2]+'/'+data[3]+'/';
				msg += this.fileInfoHash.GetFileInfoByKey(data[2]);
				this.Send(hostIP,msg);
			}catch{
			}
		}
	
		public void Parse(String msg)
		{
			try{
				// buf[0] is the command; a message with too few fields throws inside its handler
				// and is dropped without a reply.
				String[] buf = msg.Split(new char[]{'/'});
				switch(buf[0]){
					case "HostRunning":
						if(!this.canUpdate){
							this.canUpdate = true;
							HashUpdate(this,new EventArgs());
						}
						break;
					case "ChangInitPath":
						DisposeChangInitPath(buf);
						break;
					case "RequestFolderContent":
						DisposeRequestFolderContent(buf);
						break;
					case "ResourseSearch":
						DisposeResourseSearch(buf);
						break;
					default:
						break;
				}
				
			}catch{
				
			}
		}

		public void FileServer_HashUpdate(Object sender,EventArgs e){
			try{
				try{
					// Any exception from Abort is ignored so a fresh pass over the same hash still
					// starts.
					fileThread.Abort();
				}catch{
				}
				fileThread = new Thread(new ThreadStart(fileInfoHash.HashStart));
				fileThread.IsBackground = true;
				fileThread.Priority = ThreadPriority.BelowNormal;
				fileThread.Start();
				timeCanCount=false;
			}catch{
			}
		}

		public void FileServer_PathChange(Object sender,EventArgs e){
			try{
				fileThread.Abort();
			}catch{
			}
			try{
				System.GC.Collect();
				// A new hash needs UpdateTimes subscribed again, because the old handler was
				// attached to the replaced instance.
				this.fileInfoHash = new FileInfoHash(initPath);
				this.fileInfoHash.UpdateTimes += new FileInfoHash.FileEventHander(fileInfoHash_UpdateTimes);
				fileThread = new Thread(new ThreadStart(fileInfoHash.HashStart));
				fileThread.IsBackground = true;
				fileThread.Priority = ThreadPriority.BelowNormal;
				fileThread.Start();
				
				timeCanCount = false;
			}catch{
			}
		}

		public void fileInfoHash_UpdateTimes(Object sender,EventArgs e){
			try{
				// sender must be a boxed long; for example, 120 gives 120000, which is above 60000
				// and at most 180000, so the interval is 30 ticks.
				updateTimes = ((long)sender)*1000;
				if(updateTimes <= 60*1000){
					updateInterval = 10;
				}else if(updateTimes <= 180*1000){
					updateInterval = 30;
				}else{
					updateInterval = 50;
				}
				timeCount = 0;
				timeCanCount = true;
			}catch{
			}
		}
		
		public void Send(string ip,string msg)
		{
			try{
				byte[] bmsg=System.Text.Encoding.UTF8.GetBytes(msg);
				// Sent from a separate unbound client to resPort; send failures are discarded.
				client.Send(bmsg,bmsg.Length,ip,resPort);
			}catch{
			}
		}

		public void Receive()
		{
			IPEndPoint ipe = null;
			try
			{
				while(true)
				{
					// Blocks until a datagram arrives; the loop ends only when this throws, for
					// example after FormClosing closes udpClient.
					byte[] receiveData = udpClient.Receive(ref ipe);
					// Only SNShare on this machine talks to its index service; a datagram from elsewhere is dropped.
					if(!IPAddress.IsLoopback(ipe.Address) && ipe.Address.ToString()!=hostIP)
						continue;
					String data = System.Text.Encoding.UTF8.GetString(receiveData,0,receiveData.Length);
					Parse(data);
				}
			}catch{
			}
		}

		public delegate void FileEventHander(Object sender,EventArgs e);

		private void FileServer_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			try {
				// Closing the socket unblocks Receive so its thread can exit.
				this.udpClient.Close();
			}catch{
			}
			try {
				this.fileThread.Abort();
			}catch{
			}
		}

		private void FileServer_Load(object sender, EventArgs e)
		{
			try{
				this.Init();
			}catch{
				Close();
			}
		}

	}
}
