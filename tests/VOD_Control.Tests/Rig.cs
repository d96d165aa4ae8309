/*
 * Plays the player's side against a real ControlFrm shown on the test thread. Listen points
 * Config.ini at a loopback port, the constructor shows the form so it connects, and Connected
 * accepts that connection and sends the song list one message at a time. The form works through
 * the Windows message loop, so every wait is a Pump that runs DoEvents until a condition holds or
 * a timeout passes. The form's private members are reached by reflection.
 */
namespace VOD_Control.Tests
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Reflection;
	using System.Text;
	using System.Threading;
	using System.Windows.Forms;

	//测试用的播放器端：写 Config.ini，显示真正的 ControlFrm，接受它的连接，发送歌曲列表，读取它发来的命令
	class Rig : IDisposable
	{
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		public ControlFrm form;
		public TcpListener listener;
		public TcpClient player;
		/// <summary>
		/// Holds every controller-side client seen by Connected, so that Dispose can close them
		/// all.
		/// </summary>
		List<TcpClient> clients = new List<TcpClient>();

		public Rig(params string[] songs)
		{
			//像在调试器下一样，控件在别的线程上被改动就抛出异常
			Control.CheckForIllegalCrossThreadCalls = true;
			listener = Listen();
			form = new ControlFrm();
			form.Show();
			Connected(songs);
		}

		//在本机任意端口监听，并让 Config.ini 指向它
		public static TcpListener Listen()
		{
			// Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			File.WriteAllText("Config.ini", "127.0.0.1\n" + ((IPEndPoint)listener.LocalEndpoint).Port + "\n");
			return listener;
		}

		//接受控制器的连接并像播放器一样发送歌曲列表
		public void Connected(params string[] songs)
		{
			var accept = listener.AcceptTcpClientAsync();
			// A blocking accept would stall the message loop the form runs on, so the accept runs
			// async while Pump keeps the loop going.
			Pump(() => accept.IsCompleted);
			player = accept.Result;
			Pump(() => Field<TcpClient>("client").Connected);
			clients.Add(Field<TcpClient>("client"));
			Send("SendStart");
			// This gives the form 200 ms to handle SendStart before any name is sent.
			Pump(() => false, 200);
			foreach (string song in songs)
			{
				// Each name waits until l2 grows, so names go out in separate writes; a name that
				// never appears costs a five-second timeout.
				int count = List("l2").Items.Count;
				Send("dtstr=" + song);
				Pump(() => List("l2").Items.Count > count);
			}
		}

		public void Send(string message)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(message);
			player.GetStream().Write(bytes, 0, bytes.Length);
		}

		//读取控制器发来的命令，直到出现 expected，再稍等片刻收齐其后的命令
		public string Received(string expected)
		{
			NetworkStream stream = player.GetStream();
			byte[] buffer = new byte[4096];
			string received = "";
			Func<bool> read = () =>
			{
				// Reading only while DataAvailable keeps the test thread from blocking on the
				// socket.
				while (stream.DataAvailable)
					received += Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
				return false;
			};
			// The first pump reads until expected appears or five seconds pass; read always
			// returns false, so the second pump keeps reading for the full 200 ms.
			Pump(() => { read(); return received.Contains(expected); });
			Pump(read, 200);
			return received;
		}

		public static void Pump(Func<bool> done, int milliseconds = 5000)
		{
			// A timeout does not fail anything; the loop just ends and the caller's assertions
			// catch what did not happen.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public T Field<T>(string name)
		{
			// If there is no private instance field with that name, GetField returns null and this
			// throws.
			return (T)typeof(ControlFrm).GetField(name, Private).GetValue(form);
		}

		public ListBox List(string name)
		{
			return Field<ListBox>(name);
		}

		public string Text(string name)
		{
			return Field<Control>(name).Text;
		}

		//选中按钮所在的标签页，再点击它
		public void Click(string button)
		{
			Button b = Field<Button>(button);
			// PerformClick only clicks a button that can be selected, which a button on an
			// unselected tab page cannot.
			if (b.Parent is TabPage)
				((TabControl)b.Parent.Parent).SelectedTab = (TabPage)b.Parent;
			b.PerformClick();
			Application.DoEvents();
		}

		public void Call(string handler, EventArgs e)
		{
			// Handlers take a sender and event args, so the form itself is passed as the sender.
			typeof(ControlFrm).GetMethod(handler, Private).Invoke(form, new object[] { form, e });
		}

		//在列表中选中 item，再双击它
		public void DoubleClick(string list, string item)
		{
			List(list).SelectedItem = item;
			Call(list + "_DoubleClick", EventArgs.Empty);
		}

		//双击搜索列表中的歌曲，把它们加入预约
		public void Queue(params string[] songs)
		{
			foreach (string song in songs)
				DoubleClick("l2", song);
		}

		//执行 act，并读取和关闭它弹出的 MessageBox
		public static string Box(Action act)
		{
			string text = null;
			// A WinForms timer ticks on this thread inside the message box's own loop, so it can
			// find and close the box while act is still blocked in it.
			var timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms)
					if (f.GetType().Name == "MessageBoxForm")
					{
						text = (string)f.GetType().GetField("msgbox_text", Private).GetValue(f);
						timer.Stop();
						f.Close();
						return;
					}
			};
			timer.Start();
			act();
			// If no box appears within five seconds, text stays null and null is returned.
			Pump(() => text != null);
			timer.Dispose();
			return text;
		}

		public void Dispose()
		{
			//关闭控制器的连接，结束它挂起的读取
			foreach (TcpClient client in clients)
				client.Close();
			form.Dispose();
			// The cross-thread check is switched off again once the form is gone.
			Control.CheckForIllegalCrossThreadCalls = false;
			player.Close();
			listener.Stop();
		}
	}
}
