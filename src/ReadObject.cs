/*
 * Holds a network stream together with a read buffer whose size the caller chooses.
 */
namespace VOD_Control
{
	using System.Net.Sockets;

	//保存从网络流中读取的数据
	public class ReadObject
	{
		public NetworkStream netStream;
		public byte[] bytes;

		public ReadObject(NetworkStream netStream, int bufferSize)
		{
			this.netStream = netStream;
			bytes = new byte[bufferSize];
		}
	}
}
