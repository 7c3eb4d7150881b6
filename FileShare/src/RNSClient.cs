/*
 * Client side of the file share. It starts a LAN user search on a background thread, connects to a
 * peer's server on port 6197, sends one request and then handles the replies on a chain of async
 * reads. Text replies go through Parse, which creates the local target file, raises
 * ReceiveFolderInfo for listings, or answers FileGoOn or WriteReady so the server sends more.
 * Binary replies start with a 9-byte FILE/MORE or FILE/LAST header and carry one chunk, which is
 * written to the file Parse opened. Each ServerInfo carries one connection's state through all
 * these callbacks.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Media;
using LanUserOnlineSearch;

namespace FileShare
{
	public class RNSClient : UserControl
	{
		private AsyncCallback requestCallBack=null;

		private LanUserSearch lanUserSearch=null;

		/// <summary>
		/// Chunk size of 1 MiB, equal to the server's M. A chunk on the wire is 9 header bytes plus
		/// up to M data bytes.
		/// </summary>
		private const long M=1048576;

		private string initPath=null;
		public event ClientEventHander ReceiveFolderInfo;
		private ListBox listBox;
		/// <summary>
		/// Marks an entry in a folder listing. AnalyseFolderContent strips it and shows that entry
		/// with image 0.
		/// </summary>
		private const char Flag='~';
		private System.ComponentModel.IContainer components=null;

		public RNSClient(TreeView t,string path,ListBox l)
		{
			this.InitializeComponent();
			lanUserSearch=new LanUserSearch(t,path);
			initPath=path;
			try
			{
				Thread thread=new Thread(new ThreadStart(lanUserSearch.StartOnline));
				thread.IsBackground=true;
				thread.Start();
			}
			catch
			{
			}
			listBox=l;
		}
		public LanUserSearch GetLanUserSearch()
		{
			return lanUserSearch;
		}
		/// <summary>
		/// obj must be a SubmitInfo. Its msg is kept as ServerInfo.MSG and is sent only after the
		/// server answers ConnectSuccess. The connect runs async and ends in RequestCallBack.
		/// </summary>
		public void BeginConnect(object obj)
		{
			try
			{
				SubmitInfo si=(SubmitInfo)obj;
				requestCallBack=new AsyncCallback(RequestCallBack);
				ServerInfo serverInfo=new ServerInfo();
				serverInfo.UserIP=IPAddress.Parse(si.ip);
				serverInfo.Value=si.value;
				serverInfo.MSG=si.msg;
				serverInfo.IsNew=si.isNew;
				serverInfo.IsFolder=si.isFolder;
				serverInfo.Client.BeginConnect(serverInfo.UserIP,serverInfo.Port,requestCallBack,serverInfo);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		public  void RequestCallBack(IAsyncResult ar)
		{
			try
			{
				ServerInfo serverInfo=(ServerInfo)ar.AsyncState;
				serverInfo.Client.EndConnect(ar);
				serverInfo.Init();
				// Init must follow EndConnect because it takes the now-connected client's stream
				// and allocates the M+9 buffer that the reads fill.
				serverInfo.NetStream.BeginRead(serverInfo.Data,0,serverInfo.Data.Length,new AsyncCallback(ReadCallBack),serverInfo);

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			GC.Collect();
		}
		public  void ReadCallBack(IAsyncResult ar)
		{
			try
			{
				ServerInfo serverInfo=(ServerInfo)ar.AsyncState;
				int bytes=serverInfo.NetStream.EndRead(ar);

				// A chunk header is exactly 9 bytes, so the first 9 bytes tell a chunk from a text
				// reply. data[1] is then MORE or LAST.
				string head=System.Text.Encoding.UTF8.GetString(serverInfo.Data,0,9);
				string[] data=head.Split('/');
				if(data[0]=="FILE")
				{
					try
					{
						// A chunk holds M bytes; the last one holds FileLength%M when that is not 0.
						// A read returns what has arrived, so the rest of the chunk is read first.
						int theLastSize=(int)((serverInfo.FileLength-1)%M+1);
						// The expected total is 9 plus M for MORE, otherwise 9 plus the last size.
						// For FileLength 2621440, theLastSize is 2621439%1048576+1=524288, so a
						// LAST chunk is 524297 bytes. For 2097152 it is M. For an empty file it is
						// 0, and a full M is read, because the server still sends a whole M buffer
						// then.
						int chunk=9+(data[1]=="MORE"||theLastSize<=0?(int)M:theLastSize);
						// n starts at 1 so the loop runs. A read returning 0 stops it before the
						// chunk is complete.
						for(int n=1;bytes<chunk&&n>0;bytes+=n)
						{
							n=serverInfo.NetStream.Read(serverInfo.Data,bytes,chunk-bytes);
						}
						if(data[1]=="MORE")
						{
							serverInfo.Write.Write(serverInfo.Data,9,(int)M);
							serverInfo.Write.Flush();
						}
						else if(data[1]=="LAST")
						{

							try
							{
								serverInfo.Write.Write(serverInfo.Data,9,theLastSize);
								serverInfo.Write.Flush();
							}
							catch
							{

							}
							finally
							{
								serverInfo.Write.Close();
								try
								{
									SoundPlayer myPlayer = new SoundPlayer(Properties.Resources.downloadcomplete);
									myPlayer.Play();
									listBox.Invoke((MethodInvoker)delegate{listBox.Items.Add(serverInfo.Name+"下载完毕!");});
								}
								catch
								{
								}
								// Only a single-file download ends its connection here. In a
								// folder download the server closes the connection after
								// TransferFolderAll, and Write is opened anew for each file.
								if(!serverInfo.IsFolder)
								{
									SendData(serverInfo,"ClientClose/");
									serverInfo.IsExit=true;
									try
									{
										serverInfo.NetStream.Close();
									}
									catch
									{
									}
									try
									{
										serverInfo.Client.Close();
									}
									catch
									{
									}

								}
							}
						}

						// Sent after every chunk, LAST included. It sets the server's fileReady,
						// which SendFile waits on before sending its next chunk.
						SendData(serverInfo,"FileGoOn/");
					}
					catch
					{

					}
					
				}
				else
				{
					try
					{
						Parse(System.Text.Encoding.UTF8.GetString(serverInfo.Data,0,bytes),serverInfo);
					}
					catch
					{
					}
				}
				// A read of 0 bytes means the server has closed the connection.
				if(!serverInfo.IsExit&&bytes>0)
				{
					// Clearing the buffer keeps a past chunk's FILE header from being taken as the
					// head of a following, shorter text reply.
					serverInfo.InitReadArray();
					serverInfo.NetStream.BeginRead(serverInfo.Data,0,serverInfo.Data.Length,new AsyncCallback(ReadCallBack),serverInfo);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// The write is not waited for; SendCallBack only ends it.
		/// </summary>
		public void SendData(ServerInfo serverInfo,string msg)
		{
			try
			{
				byte[] writeBytes=System.Text.Encoding.UTF8.GetBytes(msg);
				serverInfo.NetStream.BeginWrite(writeBytes,0,writeBytes.Length,new AsyncCallback(SendCallBack),serverInfo);
			}
			catch
			{
			}
			GC.Collect();
		}
		public void SendCallBack(IAsyncResult ar)
		{
			try
			{
				ServerInfo serverInfo=(ServerInfo)ar.AsyncState;
				serverInfo.NetStream.EndWrite(ar);
			}
			catch
			{
			}
			GC.Collect();
		}
		public void Parse(string msg,ServerInfo serverInfo)
		{
			try
			{
				string[] tokens=msg.Split('/');
				switch(tokens[0])
				{
					case "ConnectSuccess":
						// The stored request, such as DownloadFile/<path>/, goes out only after
						// the server's greeting.
						SendData(serverInfo,serverInfo.MSG);
						break;
					case "FolderInfo":
						serverInfo.Root=tokens[1];
						serverInfo.CurrentPath=tokens[2];
						// Worked: CurrentPath D:\share\a\b splits into D:, share, a, b. The loop
						// adds D:\share\ and the last step adds a, so ParentPath is D:\share\a.
						// For D:\x there are two parts, and ParentPath becomes D:\ with its
						// trailing backslash.
						if(serverInfo.CurrentPath!=serverInfo.Root)
						{
							string[] temp=tokens[2].Split('\\');
							serverInfo.ParentPath="";
							for(int i=0;i<temp.Length-2;i++)
							{
								serverInfo.ParentPath+=temp[i]+'\\';
							}
							if(temp.Length==2)
							{
								serverInfo.ParentPath+=temp[temp.Length-2]+'\\';
							}
							else
							{
								serverInfo.ParentPath+=temp[temp.Length-2];
							}

						}
						ShowFolderInfo showFolderInfo=new ShowFolderInfo();
						showFolderInfo.data=tokens;
						showFolderInfo.serverInfo=serverInfo;
						ReceiveFolderInfo(showFolderInfo,new EventArgs());
						break;
					case "WillSendFile":
						// tokens[1] is the server-side path and tokens[2] is its length. The local
						// file takes the last backslash part as its name, goes in initPath, and
						// gets a (n) suffix if that name exists. FileGoOn then releases the
						// server's first fileReady wait.
						serverInfo.FileLength=Int64.Parse(tokens[2]);
						
						string[] temp1=tokens[1].Split('\\');
						serverInfo.Write=new FileStream(CreateFileName(temp1[temp1.Length-1],false),FileMode.Create);
						serverInfo.Name=temp1[temp1.Length-1];
						listBox.Invoke((MethodInvoker)delegate{listBox.Items.Add("开始下载文件:"+serverInfo.Name);});
						SendData(serverInfo,"FileGoOn/");
						break;
					case "WillSendFolderFile":
						// tokens[1] is the server's share root and tokens[2] is the full file
						// path, so the Substring is the path below the root. For example, root
						// D:\s and D:\s\a\b.txt give a\b.txt, which is rebuilt under initPath.
						// WriteReady sets both folderReady and fileReady on the server.
						serverInfo.FileLength=Int64.Parse(tokens[3]);
						serverInfo.Write=new FileStream(CreateFileName(tokens[2].Substring(tokens[1].Length+1,tokens[2].Length-tokens[1].Length-1),true),FileMode.Create);
						string[] temp2=serverInfo.Write.Name.Split('\\','/');
						serverInfo.Name=temp2[temp2.Length-1];
						listBox.Invoke((MethodInvoker)delegate{listBox.Items.Add("开始下载文件:"+serverInfo.Name);});
						SendData(serverInfo,"WriteReady/");
						break;
					case "TransferFolderAll":
						// Ends a folder download by closing the last file written.
						try
						{
							serverInfo.Write.Close();
						}
						catch
						{
						}
						break;
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// data is a split FolderInfo reply. Items run from index 3 to the one before last, since
		/// the reply ends with '/' and so its last token is empty. When isRoot is false, an extra
		/// first item with image 3 is added.
		/// </summary>
		public void AnalyseFolderContent(ListView listView,string[] data,bool isRoot)
		{
			try
			{
				listView.Clear();
				listView.BeginUpdate();
				if(!isRoot)
				{
					listView.Items.Add("转到上一级目录",3);
				}
				for(int i=3;i<data.Length-1;i++)
				{
					if(data[i].StartsWith(Flag.ToString()))
					{
						listView.Items.Add(data[i].Substring(1,data[i].Length-1),0);
					}
					else
					{
						listView.Items.Add(data[i],2);
					}
				}
				listView.EndUpdate();
			}
			catch
			{
			}
		}
		/// <summary>
		/// obj must be a ShowSearch. Each result from index 4 to the one before last is listed with
		/// data[1] in front of it.
		/// </summary>
		public void SetSearchInfo(object obj)
		{
			try
			{
				ShowSearch search=(ShowSearch)obj;
				search.listView.BeginUpdate();
				for(int i=4;i<search.data.Length-1;i++)
				{
					search.listView.Items.Add(search.data[1]+"     "+search.data[i]);
				}
				search.listView.EndUpdate();
			}
			catch
			{
			}
		}
		/// <summary>
		/// Returns the local path to write to, or an empty string on failure or when name leads out
		/// of initPath. For a folder file, every directory part of name is first created under
		/// initPath.
		/// </summary>
		public string CreateFileName(string name,bool isFolder)
		{
			string[] dirs=null;
			string currentpath=null;
			int i=0;
			try
			{
				if(!isFolder)
				{
					if(initPath.EndsWith("\\"))
					{
						return SetFileName(initPath+name);
					}
					else
					{
						return SetFileName(initPath+'\\'+name);
					}
				}
				else
				{
					 dirs=name.Split('\\');
					 currentpath=initPath;
					// A name that leads out of the share root, as "..\x" does, is refused.
					if(!Path.GetFullPath(initPath+'\\'+name).StartsWith(Path.GetFullPath(initPath).TrimEnd('\\','/')+Path.DirectorySeparatorChar))
					{
						return "";
					}
					for(i=0;i<dirs.Length-1;i++)
					{
						 currentpath=currentpath+'\\'+dirs[i];
						if(!Directory.Exists(currentpath))
						{
							Directory.CreateDirectory(currentpath);
						}
					}
					return SetFileName(initPath+'\\'+name);
				}
			}
			catch
			{
			}
			return "";
		}
		/// <summary>
		/// Returns path unchanged if no file exists there. Otherwise it puts (i) before the last
		/// extension and counts up from 0 until the name is free. Worked: C:\d\a.txt gives
		/// C:\d\a(0).txt, then C:\d\a(1).txt; C:\d\readme gives C:\d\readme(0). Each try is built
		/// from the original path, not from the last try.
		/// </summary>
		public string SetFileName(string path)
		{
			string temp=path;
			string[] tokens;
			int i=0;
			int j=0;
			try
			{
				while(File.Exists(temp))
				{
					temp=path;
					tokens=temp.Split('.');
					temp="";
					for(j=0;j<tokens.Length-2;j++)
					{
						temp=temp+tokens[j]+'.';
					}
					if(tokens.Length==1)
					{
						temp=tokens[0]+'('+i.ToString()+')';
					}
					else
					{
						temp=temp+tokens[tokens.Length-2]+'('+i.ToString()+')'+'.'+tokens[tokens.Length-1];
					}
					i++;
				}
				return temp;
			}
			catch
			{
			}
			return "";
		}
		public void Close()
		{

		}

		protected override void Dispose(bool disposing)
		{
			if(disposing&&components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components=new System.ComponentModel.Container();
			this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
		}
		
		public delegate void ClientEventHander(object sender,EventArgs e); 
	}

}
