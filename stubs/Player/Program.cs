// Stand-in for the player program that VOD_Control drives: not the real player, it plays nothing.
// Usage: dotnet run --project stubs/Player -- <port> <song folder>
// It listens on 127.0.0.1 at the port, sends each controller that connects "SendStart" and then
// "dtstr=<file name>" for each file in the folder, one message a write, and prints each command
// that comes back, one a line.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

class Player
{
	static void Main(string[] args)
	{
		int port = int.Parse(args[0]);
		string folder = args[1];
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("stand-in player on 127.0.0.1:" + port + ", songs in " + folder);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => Serve(client, folder)).Start();
		}
	}

	static void Serve(TcpClient client, string folder)
	{
		Console.WriteLine("controller connected");
		try
		{
			NetworkStream stream = client.GetStream();
			Send(stream, "SendStart");
			foreach (string file in Directory.GetFiles(folder))
				Send(stream, "dtstr=" + Path.GetFileName(file));
			byte[] buffer = new byte[client.ReceiveBufferSize];
			int n;
			while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
			{
				// The controller sends no delimiter, so commands that arrive together are split at their keys.
				foreach (string command in Regex.Split(Encoding.UTF8.GetString(buffer, 0, n), @"(?=\b(?:song|play|volume|channel)=)"))
				{
					if (command == "")
						continue;
					if (command.StartsWith("song="))
						Console.WriteLine(command + (File.Exists(Path.Combine(folder, command.Substring(5))) ? " (in the folder)" : " (not in the folder)"));
					else
						Console.WriteLine(command);
				}
			}
		}
		catch (IOException)
		{
			// The controller went away without closing the connection.
		}
		client.Close();
		Console.WriteLine("controller disconnected");
	}

	static void Send(NetworkStream stream, string message)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(message);
		stream.Write(bytes, 0, bytes.Length);
		// Each message gets a write and a short pause of its own, as a player sending its list over time.
		Thread.Sleep(100);
	}
}
