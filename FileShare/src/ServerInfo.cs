/*
 * Carries client-side state. ServerInfo holds one connection to a peer's server, and the structs
 * bundle values passed to threads and event handlers. A ServerInfo is created with an IPv4
 * TcpClient. Init must follow the connect, since it takes the stream and allocates the buffer, and
 * InitReadArray clears that buffer between reads. Write, FileLength and Name describe the file
 * being received and are set anew for each file.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using SNSButton;
using System.Windows.Forms;

namespace FileShare
{
	/// <summary>
	/// Passed as the sender of ReceiveFolderInfo: the split FolderInfo reply and the connection it
	/// came on.
	/// </summary>
	public struct ShowFolderInfo
	{
		public ServerInfo serverInfo;
		public string[] data;
		public string searchKey;
	}
	public struct ShowSearch
	{
		public ListView listView;
		public string[] data;
	}
	
	public class ServerInfo
	{
		private const int port=6197;
		private IPAddress userIP;
		private TcpClient client;
		private int value;
		private NetworkStream netStream;
		private byte[] bytes;
		private FileStream write;
		private long fileLength;
		private bool isExit;
		private string msg;
		private bool isNew;
		private bool isFolder;
		private string name;
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name=value;
			}
		}
		public bool IsFolder
		{
			get
			{
				return isFolder;
			}
			set
			{
				isFolder=value;
			}
		}
		public bool IsNew
		{
			get
			{
				return isNew;
			}
			set
			{
				isNew=value;
			}
		}
		private string root="";
		private string parentPath="";
		private string currentPath="";
		private int id=-1;
		public int ID
		{
			get
			{
				return id;
			}
			set
			{
				id=value;
			}
		}
		public string CurrentPath
		{
			get
			{
				return currentPath;
			}
			set
			{
				currentPath=value;
			}
		}
		public string ParentPath
		{
			get
			{
				return parentPath;
			}
			set
			{
				parentPath=value;
			}
		}
		public string Root
		{
			get
			{
				return root;
			}
			set
			{
				root=value;
			}
		}
		public string MSG
		{
			get
			{
				return msg;
			}
			set
			{
				msg=value;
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
		public long FileLength
		{
			get
			{
				return fileLength;
			}
			set
			{
				fileLength=value;
			}
		}
		public FileStream Write
		{
			get
			{
				return write;
			}
			set
			{
				write=value;
			}
		}
		public byte[] Data
		{
			get
			{
				return bytes;
			}
			set
			{
				bytes=value;
			}
		}
		public NetworkStream NetStream
		{
			get
			{
				return netStream;
			}
			set
			{
				netStream=value;
			}
		}
		public IPAddress UserIP
		{
			get
			{
				return userIP;
			}
			set
			{
				userIP=value;
			}
		}
		public TcpClient Client
		{
			get
			{
				return client;
			}
			set
			{
				client=value;
			}
		}
		public int Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value=value;
			}
		}

		public int Port
		{
			get
			{
				return port;
			}
		}
		public ServerInfo()
		{
			IsExit=false;
			client=new TcpClient(AddressFamily.InterNetwork);
			isFolder=false;
		}
		
		public void Init()
		{
			netStream=client.GetStream();
			// 9 header bytes plus one M-byte chunk, the size of a full chunk from the server.
			bytes=new byte[1048576+9];
		}
		public void InitReadArray()
		{
			// Cleared in place rather than replaced, so the same array is read into again, and
			// zeros replace any past FILE header.
			Array.Clear(bytes,0,bytes.Length);
		}


	}
	public struct InceptInfo
	{
		public ClientInfo clientInfo;
		public string[] data;
	}
	/// <summary>
	/// Request handed to RNSClient.BeginConnect: the peer's address, the message to send after
	/// ConnectSuccess, and flags copied into ServerInfo.
	/// </summary>
	public struct SubmitInfo
	{
		public string ip;
		public int value;
		public string msg;
		public bool isNew;
		public bool isFolder;
	}
	
	public struct UserTable
	{
		public ServerInfo serverInfo;
		public ListView listView;
		public SButton button;
		public int ID;
	}


}
