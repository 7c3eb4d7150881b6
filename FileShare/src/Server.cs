/*
 * Serves a shared folder over TCP port 6197 on the host's first resolved address. Each accepted
 * connection gets a ClientInfo, a ConnectSuccess greeting and a chain of async reads, and each
 * read is parsed as one '/'-separated request. Listing requests go to LanUserSearch under a
 * numeric ID held in FolderHash, and are answered when its content event returns with that ID.
 * Downloads run on background threads that send the file in M-byte chunks behind a 9-byte header,
 * waiting between chunks on fileReady, which the client's FileGoOn sets. Folder downloads recurse
 * and announce each file, waiting for WriteReady before sending it.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using LanUserOnlineSearch;

namespace FileShare
{
	/// <summary>
	/// Argument for the SendFile and TransferFolder threads: the connection and the file or folder
	/// path.
	/// </summary>
	public struct SendInfo
	{
		public ClientInfo clientInfo;
		public string name;
	}

	public class Server
	{
		private IPAddress IP;
		private TcpListener listener;
		private bool isExit=false;
		private Thread serverThread=null;
		private const int M=1048576;
		private string initPath=null;
		/// <summary>
		/// Last ID handed out for a listing request. FolderHash maps pending IDs to the waiting
		/// ClientInfo until that listing is sent.
		/// </summary>
		private int folderHashID=-1;
		private Hashtable FolderHash=null;
		private LanUserSearch lanUserSearch=null;
		/// <summary>
		/// The 5-byte FILE/ followed by the 4-byte MORE or LAST forms the 9-byte header in front of
		/// each chunk.
		/// </summary>
		private byte[] fileHead=null;
		private byte[] more=null;
		private byte [] last=null;
		public delegate void ServerEventHander(object sender,EventArgs e);

		private FileInfo fi=null;
		private FileAttributes fat;
		public string InitPath
		{
			get
			{
				return initPath;
			}
			set
			{
				initPath=value;
			}
		}
		public bool IsExit
		{
			get
			{
				return isExit;
			}
			set
			{
				isExit=value;
			}
		}
		private int port=6197;
		/// <summary>
		/// Set by AcceptCallback so the accept loop posts the next accept only after the previous
		/// one has been taken.
		/// </summary>
		private EventWaitHandle allDone=new EventWaitHandle(false,EventResetMode.ManualReset);

		public Server(string path,LanUserSearch lus)
		{

			fileHead=System.Text.Encoding.UTF8.GetBytes("FILE/");
			more=System.Text.Encoding.UTF8.GetBytes("MORE");
			last=System.Text.Encoding.UTF8.GetBytes("LAST");

			initPath=path;
			// Only the first address of the host name is used, so the listener binds to that one
			// address.
			IPHostEntry host=Dns.Resolve(Dns.GetHostName());
			IP=host.AddressList[0];

			FolderHash=new Hashtable();
			lanUserSearch=lus;
			lanUserSearch.GetContentEvent+=new LanUserSearch.FileInfoEventHander(lanUserSearch_GetContentEvent);
			// Listening starts here, after initPath and the content handler are in place, since a
			// client may connect at once.
			Start();
		}
		public void Parse(string msg,ClientInfo clientInfo)
		{
			try
			{
				string[] tokens=msg.Split('/');
				int hashID;
				FileInfo fi=null;
				switch(tokens[0])
				{
					case "RequestRootFolderInfo":
						lock(FolderHash)
						{
							// Takes the next ID after the last one, skipping any still pending.
							// For example, last 4 with 5 still waiting gives 6. The lock keeps two
							// requests from taking the same ID.
							hashID=folderHashID+1;
							while(FolderHash.ContainsKey(hashID))
							{
								hashID++;
							}
							folderHashID=hashID;
							FolderHash.Add(hashID,clientInfo);
						}
						// The listing arrives later through lanUserSearch_GetContentEvent, which
						// carries hashID back.
						lanUserSearch.RequestFolderContent(initPath,hashID);
						break;
					case "RequestFolderInfo":
						// Paths outside the share are dropped without a reply.
						if(!IsInsideShare(tokens[1]))
						{
							break;
						}
						lock(FolderHash)
						{
							hashID=folderHashID+1;
							while(FolderHash.ContainsKey(hashID))
							{
								hashID++;
							}
							folderHashID=hashID;
							FolderHash.Add(hashID,clientInfo);
						}
						lanUserSearch.RequestFolderContent(tokens[1],hashID);
						break;
					case "DownloadFile":
						try
						{
							if(!IsInsideShare(tokens[1]))
							{
								break;
							}
							fi=new FileInfo(tokens[1]);
							// The length is announced first. SendFile then waits on fileReady
							// until the client has created its file and answered FileGoOn.
							msg="WillSendFile/"+tokens[1]+'/'+fi.Length.ToString()+'/';
							SendData(clientInfo,msg);
							SendInfo sendInfo;
							sendInfo.name=tokens[1];
							sendInfo.clientInfo=clientInfo;
							
							Thread thread=new Thread(new ParameterizedThreadStart(SendFile));
							thread.IsBackground=true;
							thread.Start(sendInfo);
						}
						catch
						{
						}
						break;
					case "DownloadFolder":
						if(!IsInsideShare(tokens[1]))
						{
							break;
						}
						SendInfo sendInfo1;
						sendInfo1.clientInfo=clientInfo;
						sendInfo1.name=tokens[1];
						Thread thread1=new Thread(new ParameterizedThreadStart(TransferFolder));
						thread1.IsBackground=true;
						thread1.Start(sendInfo1);
						break;
					case "WriteReady":
						// Sent by the client once it has opened a folder file. It releases
						// SendFolder's wait and lets SendFile start sending at once.
						clientInfo.folderReady.Set();
						clientInfo.fileReady.Set();
						break;
					case "FileGoOn":
						clientInfo.fileReady.Set();
						break;
					case "ClientClose":
						// Setting fileReady frees any SendFile thread still waiting on this
						// client.
						clientInfo.fileReady.Set();
						try
						{
							clientInfo.NetStream.Close();
						}
						catch
						{
						}
						try
						{
							clientInfo.Client.Close();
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
		/// Both paths get a trailing separator, so root D:\share\ matches D:\share and D:\share\a
		/// but not D:\shared\x. Case is ignored. An empty initPath means the current directory.
		/// </summary>
		private bool IsInsideShare(string path)
		{
			string root=Path.GetFullPath(string.IsNullOrEmpty(initPath)?".":initPath).TrimEnd(Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar)+Path.DirectorySeparatorChar;
			string full=Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar)+Path.DirectorySeparatorChar;
			return full.StartsWith(root,StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// sender is the listing as a string. tokens[1] is the request ID, and tokens 2 through the
		/// one before last are sent on as the FolderInfo reply, each ended by '/'. Unknown IDs are
		/// ignored, and an ID is removed once its listing is sent.
		/// </summary>
		public void lanUserSearch_GetContentEvent(object sender, EventArgs e)
		{
			try
			{
				string folderInfo=(string)sender;
				string[] tokens;
				tokens=folderInfo.Split('/');
				int theHashID=Int32.Parse(tokens[1]);
				if(FolderHash.ContainsKey(theHashID))
				{
					string tmp="FolderInfo/";

					for(int i=2;i<tokens.Length-1;i++)
					{
						tmp=tmp+tokens[i]+'/';
					}
					SendData((ClientInfo)FolderHash[theHashID],tmp);
					lock(FolderHash)
					{
						FolderHash.Remove(theHashID);
					}
				}
			}
			catch
			{
			}
		}

		public void Start()
		{
			try
			{
				ThreadStart ts=new ThreadStart(AcceptConnect);
				serverThread=new Thread(ts);
				serverThread.IsBackground=true;
				serverThread.Start();
			}
			catch
			{
			}
		}
		public void AcceptConnect()
		{
			listener=new TcpListener(IP,port);
			listener.Start();
			try
			{
				while(!isExit)
				{
					try
					{
						// Reset before each accept and waited on until that accept's callback sets
						// it, so one accept is pending at a time.
						allDone.Reset();
						AsyncCallback ac=new AsyncCallback(AcceptCallback);
						listener.BeginAcceptSocket(ac,listener);
						allDone.WaitOne();
					}
					catch
					{
						break;
					}
				}
			}
			catch
			{
			}
		}
		public void AcceptCallback(IAsyncResult ar)
		{
			try
			{
				// Set first, so the next accept is posted while this connection is still being set
				// up.
				allDone.Set();
				TcpListener tcpListener=(TcpListener)ar.AsyncState;
				TcpClient tcpClient=tcpListener.EndAcceptTcpClient(ar);
				ClientInfo clientInfo=new ClientInfo(tcpClient);
				SendData(clientInfo,"ConnectSuccess/"+initPath+'/');
				
				clientInfo.NetStream.BeginRead(clientInfo.ReadData,0,clientInfo.ReadData.Length,new AsyncCallback(ReadCallBack),clientInfo);
			}
			catch
			{
			}
		}
		public void ReadCallBack(IAsyncResult ar)
		{
			try
			{
				ClientInfo clientInfo=(ClientInfo)ar.AsyncState;
				int bytes=clientInfo.NetStream.EndRead(ar);
		
            
				// A read of 0 bytes means the client has closed the connection, with or without its ClientClose.
				string msg=bytes>0?System.Text.Encoding.UTF8.GetString(clientInfo.ReadData,0,bytes):"ClientClose/";
				Parse(msg,clientInfo);
				// isExit is the server-wide flag, not a per-client one. After ClientClose has
				// closed the stream, this BeginRead throws and the catch ends the read chain.
				if(!isExit)
				{
					clientInfo.InitReadArray();
					clientInfo.NetStream.BeginRead(clientInfo.ReadData,0,clientInfo.ReadData.Length,new AsyncCallback(ReadCallBack),clientInfo);
				}
			}
			catch
			{
			}
		
		
		}
		
		public void SendData(ClientInfo clientInfo,string msg)
		{
			try
			{
				// WriteData is replaced on each call. The write is not waited for, and
				// SendCallBack only ends it.
				clientInfo.WriteData=System.Text.Encoding.UTF8.GetBytes(msg);
				clientInfo.NetStream.BeginWrite(clientInfo.WriteData,0,clientInfo.WriteData.Length,new AsyncCallback(SendCallBack),clientInfo);
				clientInfo.NetStream.Flush();
			}
			catch
			{
			}
		}
		public void SendCallBack(IAsyncResult ar)
		{
			try
			{
				ClientInfo clientInfo=(ClientInfo)ar.AsyncState;
				clientInfo.NetStream.EndWrite(ar);

			}
			catch
			{
			}
		}
		public void SendBytesData(ClientInfo clientInfo,byte[] b)
		{
			try
			{
				// Blocks until SendBytesCallBack sets writeDone, so SendFile does not read the
				// next chunk into the same array while that array is still being sent.
				clientInfo.writeDone.Reset();
				clientInfo.WriteData=b;
				clientInfo.NetStream.BeginWrite(clientInfo.WriteData,0,clientInfo.WriteData.Length,new AsyncCallback(SendBytesCallBack),clientInfo);
				clientInfo.NetStream.Flush();
				clientInfo.writeDone.WaitOne();
			}
			catch
			{
			}
		}
		public void SendBytesCallBack(IAsyncResult ar)
		{
			try
			{
				ClientInfo clientInfo=(ClientInfo)ar.AsyncState;
				clientInfo.writeDone.Set();

				clientInfo.NetStream.EndWrite(ar);

			}
			catch
			{
			}
		}
		/// <summary>
		/// Sends one file as full M-byte chunks marked MORE and a final chunk marked LAST, each
		/// sent only after the client's FileGoOn sets fileReady. Worked: 2621440 bytes gives
		/// fileSize 2 plus a remainder, so two MORE chunks of M and a LAST chunk of 524288 bytes.
		/// 2097152 bytes divides evenly, so one MORE chunk and a LAST chunk of a full M.
		/// </summary>
		public void SendFile(object obj)
		{
			try
			{
				SendInfo sendInfo=(SendInfo)obj;
				ClientInfo clientInfo=sendInfo.clientInfo;
				FileStream read;
				// isRead turns true once the file opens. A failure after that point leaves the
				// loop after one pause without a retry, since the while test then fails.
				bool isRead=false;
				int tries=0;
				while(!isRead)
				{
					try
					{
						read=new FileStream(sendInfo.name,FileMode.Open,FileAccess.Read);
						isRead=true;

						byte[] b=new byte[M+9];
						for(int i=0;i<5;i++)
						{
							b[i]=fileHead[i];
						}
		
						int fileSize=(int)(read.Length/M);
						bool isEven=true;
						if((read.Length%M)!=0)
						{
							isEven=false;
						}
						// The first wait is for the client's FileGoOn after WillSendFile, or for
						// WriteReady in a folder download.
						clientInfo.fileReady.WaitOne();
						if(isEven)
						{
							for(int i=0;i<4;i++)
							{
								b[i+5]=more[i];
							}
							for(int i=0;i<fileSize-1;i++)
							{
								// Reset before sending so the wait below catches this chunk's
								// FileGoOn, not an earlier one. Header bytes 0 to 8 stay in b;
								// only the data part is read again.
								clientInfo.fileReady.Reset();
								read.Read(b,9,M);
								SendBytesData(clientInfo,b);
								clientInfo.fileReady.WaitOne();
							}
							for(int i=0;i<4;i++)
							{
								b[i+5]=last[i];
							}
							clientInfo.fileReady.Reset();
							read.Read(b,9,M);
							SendBytesData(clientInfo,b);

							clientInfo.fileReady.WaitOne();
						}
						else
						{
							for(int i=0;i<4;i++)
							{
								b[i+5]=more[i];
							}
							for(int i=0;i<fileSize;i++)
							{

								clientInfo.fileReady.Reset();
								read.Read(b,9,M);
								SendBytesData(clientInfo,b);
								clientInfo.fileReady.WaitOne();

							}
				
				
							// The final short chunk gets its own array sized to the remainder, so
							// its header is written again.
							b=new byte[9+read.Length%M];
							for(int i=0;i<5;i++)
							{
								b[i]=fileHead[i];
							}
							for(int i=0;i<4;i++)
							{
								b[i+5]=last[i];
							}

							clientInfo.fileReady.Reset();
							read.Read(b,9,b.Length-9);
							SendBytesData(clientInfo,b);

							clientInfo.fileReady.WaitOne();
				
						}

						read.Close();
					}
					catch
					{
						// A file that cannot be opened is tried five times, a second apart. Then a folder goes on
						// with its next file; a single download (folderReady is set only in a folder) is closed,
						// so that the client stops waiting.
						if(!isRead&&++tries==5)
						{
							if(!clientInfo.folderReady.WaitOne(0))
							{
								Parse("ClientClose/",clientInfo);
							}
							break;
						}
						Thread.Sleep(1000);
					}
				}
			}
			catch
			{
			}
			GC.Collect();


		}
		/// <summary>
		/// After all files are sent, TransferFolderAll tells the client to close its last file, and
		/// the connection is then closed from this side.
		/// </summary>
		public void TransferFolder(object obj)
		{
			try
			{
				SendInfo sendInfo=(SendInfo)obj;
				SendFolder(sendInfo.name,sendInfo.clientInfo);

				SendData(sendInfo.clientInfo,"TransferFolderAll/");
				
				try
				{
					sendInfo.clientInfo.NetStream.Close();
				}
				catch
				{
				}
				try
				{
					sendInfo.clientInfo.Client.Close();
				}
				catch
				{
				}

			}
			catch
			{
			}

		}
		/// <summary>
		/// Sends the files first, then recurses into subfolders depth first. System, hidden and
		/// encrypted files are skipped, as are hidden or system folders.
		/// </summary>
		public void SendFolder(string path,ClientInfo clientInfo)
		{
			try
			{

				string[] filesPath=Directory.GetFiles(path);
				for(int i=0;i<filesPath.Length;i++)
				{
					fi=new FileInfo(filesPath[i]);
					if((fi.Attributes&FileAttributes.System)!=FileAttributes.System&&(fi.Attributes&FileAttributes.Hidden)!=FileAttributes.Hidden&&(fi.Attributes&FileAttributes.Encrypted)!=FileAttributes.Encrypted)
					{
						// Reset, announce, then wait: the client's WriteReady sets folderReady
						// once it has created the file. It also sets fileReady, so SendFile starts
						// without waiting. The client reads initPath as token 1, the path with '/'
						// turned into '\' as token 2, and the length as token 3.
						clientInfo.folderReady.Reset();
						SendData(clientInfo,"WillSendFolderFile/"+initPath+'/'+filesPath[i].Replace('/','\\')+'/'+fi.Length.ToString()+'/');
						clientInfo.folderReady.WaitOne();
						SendInfo sendInfo;

						sendInfo.clientInfo=clientInfo;
						sendInfo.name=filesPath[i];
						SendFile(sendInfo);
						// Pauses between files: 1 s after a file over 100 MiB, otherwise 0.5 s.
						if((fi.Length/M)>100)
						{
							Thread.Sleep(1000);
						}
						else
						{
							Thread.Sleep(500);
						}
					}
					GC.Collect();
				}
				
				string []dirPath=Directory.GetDirectories(path);
				for(int i=0;i<dirPath.Length;i++)
				{
					fat=File.GetAttributes(dirPath[i]);
					if((fat&FileAttributes.Hidden)!=FileAttributes.Hidden&&(fat&FileAttributes.System)!=FileAttributes.System)
					{
						SendFolder(dirPath[i],clientInfo);
					}
				}
			}
			catch
			{
			}
		}
		
		
		/// <summary>
		/// Stops the accept loop, the listener and the listening thread. Open client connections
		/// are not touched here.
		/// </summary>
		public void Close()
		{
			isExit=true;
			try
			{
				listener.Stop();
			}
			catch
			{
			}
			try
			{
				serverThread.Abort();
			}
			catch
			{
			}
		}
	}
}
