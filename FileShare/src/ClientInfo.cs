/*
 * Holds the server's state for one accepted connection: the TcpClient and its stream, a read and a
 * write buffer first sized to the socket's receive and send buffer sizes, and three manual-reset
 * events. The sending thread waits on these events and the read and write callbacks set them:
 * writeDone when a chunk write completes, folderReady on the client's WriteReady, fileReady on
 * WriteReady, FileGoOn or ClientClose.
 */
using System.Net.Sockets;
using System.Threading;
namespace FileShare
{
	public class ClientInfo
	{
		private TcpClient client;
		private NetworkStream netStream;
		private byte[] readBytes;
		private byte[] writeBytes;
		private bool canGoOn;
	
		public EventWaitHandle writeDone= null;
		public EventWaitHandle folderReady=null;
		public EventWaitHandle fileReady=null;

		public  bool CanGoOn
		{
			get
			{
				return canGoOn;
			}
			set
			{
				canGoOn=value;
			}
		}
		public byte[] ReadData
		{
			get
			{
				return readBytes;
			}
			set
			{
				readBytes=value;
			}
		}
		public byte[] WriteData
		{
			get
			{
				return writeBytes;
			}
			set
			{
				writeBytes=value;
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

		public ClientInfo(TcpClient tcpclient)
		{
			client=tcpclient;
			netStream=client.GetStream();
			readBytes=new byte[client.ReceiveBufferSize];
			writeBytes=new byte[client.SendBufferSize];
			canGoOn=true;
			writeDone=new EventWaitHandle(false,EventResetMode.ManualReset);
			folderReady=new EventWaitHandle(false,EventResetMode.ManualReset);
			fileReady=new EventWaitHandle(false,EventResetMode.ManualReset);
		}
		
		/// <summary>
		/// Each following BeginRead gets a new array, not a cleared one.
		/// </summary>
		public void InitReadArray()
		{
			readBytes=new byte[client.ReceiveBufferSize];
		}
		public void InitWriteArray()
		{
			writeBytes=new byte[client.SendBufferSize];
		}
		

	}
}
