/*
 * Drives a real ControlFrm end to end through Rig, which plays the player side over loopback TCP.
 * Each test builds a Rig with a song list and acts on controls by private field or handler name.
 * It then asserts on list items, control text, message box text or the bytes the form sends.
 * Config.ini in the working folder is shared state: Rig.Listen writes it, and several tests delete
 * or overwrite it.
 */
namespace VOD_Control.Tests
{
	using System;
	using System.IO;
	using System.Diagnostics;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using System.Windows.Forms;
	using Xunit;

	public class ControlFrmTests
	{
		/// <summary>
		/// Turns a ListBox's items into their strings, so whole lists can be compared with
		/// Assert.Equal.
		/// </summary>
		static string[] Items(ListBox list)
		{
			return list.Items.Cast<object>().Select(o => o.ToString()).ToArray();
		}

		[Fact]
		public void Start_ReadsConfigAndConnects_OrSaysWhyNot()
		{
			using (Rig rig = new Rig())
			{
				// The form is expected to show the port it read from Config.ini, here the one the
				// listener picked.
				Assert.Equal(((System.Net.IPEndPoint)rig.listener.LocalEndpoint).Port.ToString(), rig.Text("player_port"));
				Assert.True(rig.Field<System.Net.Sockets.TcpClient>("client").Connected);
			}
			// With the file gone, showing the form is expected to raise a message box instead of
			// connecting.
			File.Delete("Config.ini");
			using (ControlFrm form = new ControlFrm())
				Assert.Equal("找不到配置文件 Config.ini ", Rig.Box(form.Show));
			// Listen writes a config for a fresh port and Stop closes it at once, so the form
			// finds the file but its connection is refused.
			Rig.Listen().Stop();
			using (ControlFrm form = new ControlFrm())
				Assert.StartsWith("未能连接到播放器，原因：", Rig.Box(form.Show));
			// A host of "player" on port 10001 is also expected to end in the connection-failure
			// message.
			File.WriteAllText("Config.ini", "player\n10001\n");
			using (ControlFrm form = new ControlFrm())
				Assert.StartsWith("未能连接到播放器，原因：", Rig.Box(form.Show));
		}

		[Fact]
		public void SongList_FillsSearchListAndCount_AndStartsAfresh()
		{
			// One name holds a hyphen and Chinese text and one holds '=', so names must come
			// through whole after the "dtstr=" key.
			using (Rig rig = new Rig("刘德华-冰雨.mp3", "a=b.mp3"))
			{
				Assert.Equal(new[] { "刘德华-冰雨.mp3", "a=b.mp3" }, Items(rig.List("l2")));
				Assert.Equal("歌曲数：2", rig.Text("songsnum"));
				// The player's SendStart must clear l2 even with the second tab selected; Pump
				// waits up to five seconds for the list to empty.
				rig.Field<TabControl>("tabControl1").SelectedTab = rig.Field<TabPage>("tabPage2");
				rig.Send("SendStart");
				Rig.Pump(() => rig.List("l2").Items.Count == 0);
				//两条消息粘在一次读取里，一条消息在汉字中间被拆成两次读取
				rig.Send("dtstr=other.mp3dtstr=more.mp3");
				// This waits until both glued names have appeared; the exact list check below
				// confirms them.
				Rig.Pump(() => rig.List("l2").Items.Count > 1);
				// In UTF-8, "dtstr=" is 6 bytes and 周 is 3, so the first write of 8 bytes ends two
				// bytes into that character.
				byte[] split = Encoding.UTF8.GetBytes("dtstr=周杰伦.mp3");
				rig.player.GetStream().Write(split, 0, 8);
				// A condition that is never true just runs the message loop for 200 ms, so the
				// form can handle the partial read.
				Rig.Pump(() => false, 200);
				rig.player.GetStream().Write(split, 8, split.Length - 8);
				Rig.Pump(() => false, 200);
				Assert.Equal(new[] { "other.mp3", "more.mp3", "周杰伦.mp3" }, Items(rig.List("l2")));
				Assert.Equal("歌曲数：3", rig.Text("songsnum"));
				//播放器关闭连接后，控制器不再空转读取
				rig.player.Close();
				Thread.Sleep(200);
				// CPU time used over one idle second must stay under 500 ms; a read loop spinning
				// on zero-byte reads would use far more.
				TimeSpan cpu = Process.GetCurrentProcess().TotalProcessorTime;
				Thread.Sleep(1000);
				Assert.True(Process.GetCurrentProcess().TotalProcessorTime - cpu < TimeSpan.FromMilliseconds(500));
			}
		}

		[Fact]
		public void Search_MatchesSubstrings_LikeSpecialsLiterally_AndWarnsOnEmpty()
		{
			// The names with '%' and an apostrophe check that the search treats them as plain
			// text: "50%" must match "50%.mp3" but not "500.mp3".
			using (Rig rig = new Rig("刘德华-冰雨.mp3", "50%.mp3", "500.mp3", "it's.mp3"))
			{
				TextBox box = rig.Field<TextBox>("searchtext");
				// Spaces around the term are expected to be trimmed before matching.
				box.Text = " 冰雨 ";
				rig.Click("btsearch");
				Assert.Equal(new[] { "刘德华-冰雨.mp3" }, Items(rig.List("l2")));
				Assert.Equal("歌曲数：1", rig.Text("songsnum"));
				box.Text = "50%";
				rig.Click("btsearch");
				Assert.Equal(new[] { "50%.mp3" }, Items(rig.List("l2")));
				box.Text = "it's";
				rig.Click("btsearch");
				Assert.Equal(new[] { "it's.mp3" }, Items(rig.List("l2")));
				// Empty and blank input must both show the warning box and leave the previous
				// result in l2.
				foreach (string empty in new[] { "", "   " })
				{
					box.Text = empty;
					Assert.Equal("请输入歌名或歌手！", Rig.Box(() => rig.Click("btsearch")));
					Assert.Equal(new[] { "it's.mp3" }, Items(rig.List("l2")));
				}
			}
		}

		[Fact]
		public void ShowAll_ListsEverySongAgain()
		{
			using (Rig rig = new Rig("刘德华-冰雨.mp3", "50%.mp3"))
			{
				rig.Field<TextBox>("searchtext").Text = "冰雨";
				rig.Click("btsearch");
				// After a filtering search, button5 must restore both songs and a count of 2.
				rig.Click("button5");
				Assert.Equal(new[] { "刘德华-冰雨.mp3", "50%.mp3" }, Items(rig.List("l2")));
				Assert.Equal("歌曲数：2", rig.Text("songsnum"));
			}
		}

		[Fact]
		public void Queue_AddsADoubleClickedSongOnce()
		{
			using (Rig rig = new Rig("one.mp3", "two.mp3"))
			{
				// Queueing two.mp3 a second time must not add it again, so the queue holds two
				// then one.
				rig.DoubleClick("l2", "two.mp3");
				rig.Queue("one.mp3", "two.mp3");
				Assert.Equal(new[] { "two.mp3", "one.mp3" }, Items(rig.List("l1")));
			}
		}

		[Fact]
		public void Reorder_MovesTheSelectedSong_AndLeavesTheEndsInPlace()
		{
			using (Rig rig = new Rig("one.mp3", "two.mp3", "three.mp3"))
			{
				rig.Queue("one.mp3", "two.mp3", "three.mp3");
				ListBox queue = rig.List("l1");
				// Moving the last item up swaps it with the middle one, and the selection follows
				// it to index 1.
				queue.SelectedIndex = 2;
				rig.Click("listbox_MovePrevious");
				Assert.Equal(new[] { "one.mp3", "three.mp3", "two.mp3" }, Items(queue));
				Assert.Equal(1, queue.SelectedIndex);
				rig.Click("listbox_MoveNext");
				Assert.Equal(new[] { "one.mp3", "two.mp3", "three.mp3" }, Items(queue));
				Assert.Equal(2, queue.SelectedIndex);
				// At either end a move must change nothing: this MoveNext acts on the last item,
				// and the MovePrevious below acts on the first.
				rig.Click("listbox_MoveNext");
				queue.SelectedIndex = 0;
				rig.Click("listbox_MovePrevious");
				Assert.Equal(new[] { "one.mp3", "two.mp3", "three.mp3" }, Items(queue));
			}
		}

		[Fact]
		public void Remove_TakesTheSelectedSongOutOfTheQueue()
		{
			using (Rig rig = new Rig("one.mp3", "two.mp3", "three.mp3"))
			{
				rig.Queue("one.mp3", "two.mp3", "three.mp3");
				rig.List("l1").SelectedIndex = 1;
				rig.Click("listbox_Delete");
				Assert.Equal(new[] { "one.mp3", "three.mp3" }, Items(rig.List("l1")));
				// Index 1 is now three.mp3, the last item, so this also covers removing at the
				// end.
				rig.List("l1").SelectedIndex = 1;
				rig.Click("listbox_Delete");
				Assert.Equal(new[] { "one.mp3" }, Items(rig.List("l1")));
			}
		}

		[Fact]
		public void Play_FromTheQueue_SendsShowsAndMovesTheSongToHistory()
		{
			using (Rig rig = new Rig("a=b.mp3", "刘德华-冰雨.mp3"))
			{
				// a=b.mp3 checks that the song command keeps the '=' in the name, and that the
				// label shows the name without its extension.
				rig.Queue("a=b.mp3", "刘德华-冰雨.mp3");
				rig.List("l1").SelectedIndex = 0;
				rig.Click("listbox_Play");
				// Received returns every byte read, so this equality also shows that nothing else
				// was sent around the command.
				Assert.Equal("song=a=b.mp3", rig.Received("song=a=b.mp3"));
				Assert.Equal("a=b", rig.Text("play_SongName"));
				Assert.Equal(new[] { "刘德华-冰雨.mp3" }, Items(rig.List("l1")));
				// Double-clicking a queued song is expected to play it just as the Play button
				// does.
				rig.DoubleClick("l1", "刘德华-冰雨.mp3");
				Assert.Equal("song=刘德华-冰雨.mp3", rig.Received("song=刘德华-冰雨.mp3"));
				Assert.Empty(rig.List("l1").Items);
				// l3 keeps played songs in the order they were played, and textBox1 shows how many
				// there are.
				Assert.Equal(new[] { "a=b.mp3", "刘德华-冰雨.mp3" }, Items(rig.List("l3")));
				Assert.Equal("2首歌已点播过", rig.Text("textBox1"));
			}
		}

		[Fact]
		public void Next_PlaysTheFollowingQueuedSong_WrappingToTheFirst()
		{
			using (Rig rig = new Rig("one.mp3", "two.mp3"))
			{
				rig.Queue("one.mp3", "two.mp3");
				// With index 0 selected, Next plays index 1; from the last item it wraps to index
				// 0, and the queue is left unchanged.
				rig.List("l1").SelectedIndex = 0;
				rig.Click("play_btNext");
				Assert.Equal("song=two.mp3", rig.Received("song=two.mp3"));
				rig.Click("play_btNext");
				Assert.Equal("song=one.mp3", rig.Received("song=one.mp3"));
				Assert.Equal(new[] { "one.mp3", "two.mp3" }, Items(rig.List("l1")));
			}
		}

		[Fact]
		public void Replay_PlaysTheSelectedHistorySongAgain()
		{
			using (Rig rig = new Rig("one.mp3"))
			{
				// Playing the song once puts it in l3, and the replay through button2 then counts
				// as a second play.
				rig.DoubleClick("l2", "one.mp3");
				rig.DoubleClick("l1", "one.mp3");
				// Reading the first song command here keeps it out of the Received result checked
				// below.
				rig.Received("song=one.mp3");
				rig.List("l3").SelectedIndex = 0;
				rig.Click("button2");
				Assert.Equal("song=one.mp3", rig.Received("song=one.mp3"));
				Assert.Equal("2首歌已点播过", rig.Text("textBox1"));
			}
		}

		[Fact]
		public void PlaybackButtons_SendTheirPlayCommands()
		{
			using (Rig rig = new Rig())
			{
				// Each row pairs a button field name with the word expected after "play=".
				string[,] buttons = { { "play_btPlay", "play" }, { "play_btPause", "pause" }, { "play_btStop", "stop" }, { "button1", "fullScreen" }, { "button3", "fastForward" }, { "button4", "fastReverse" } };
				for (int i = 0; i < buttons.GetLength(0); i++)
				{
					rig.Click(buttons[i, 0]);
					Assert.Equal("play=" + buttons[i, 1], rig.Received("play=" + buttons[i, 1]));
				}
			}
		}

		[Fact]
		public void Volume_SendsTheSliderValueOnRelease()
		{
			using (Rig rig = new Rig())
			{
				// Setting Value does not raise MouseUp, so the handler is called directly, as when
				// the slider is released.
				rig.Field<TrackBar>("voice_Cur").Value = 80;
				rig.Call("voice_Cur_MouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
				Assert.Equal("volume=80", rig.Received("volume=80"));
				Assert.Equal("音量： 80%", rig.Text("voice_CurText"));
			}
		}

		[Fact]
		public void Channel_EndsOnTheCheckedChannel()
		{
			using (Rig rig = new Rig())
			{
				// Only the last command received has to name the checked channel, so the test
				// checks the end of the text.
				foreach (string[] channel in new[] { new[] { "voice_cbLeft", "left" }, new[] { "voice_Right", "right" }, new[] { "voice_cbAll", "mixed" }, new[] { "voice_cbLeftRight", "all" } })
				{
					rig.Field<RadioButton>(channel[0]).Checked = true;
					Assert.EndsWith("channel=" + channel[1], rig.Received("channel=" + channel[1]));
				}
			}
		}

		[Fact]
		public void Settings_WriteConfigAndReconnect_ClearingTheLists()
		{
			using (Rig rig = new Rig("one.mp3"))
			{
				// This fills all three lists: one.mp3 is queued, played into l3, and queued again.
				rig.DoubleClick("l2", "one.mp3");
				rig.DoubleClick("l1", "one.mp3");
				rig.DoubleClick("l2", "one.mp3");
				// A fresh listener gets a new port, and deleting Config.ini makes sure the file
				// checked below was written by button19.
				rig.listener.Stop();
				rig.listener = Rig.Listen();
				string port = ((System.Net.IPEndPoint)rig.listener.LocalEndpoint).Port.ToString();
				File.Delete("Config.ini");
				rig.Field<TextBox>("player_port").Text = port;
				rig.Click("button19");
				// The saved file must hold the host and the port on two lines.
				Assert.Equal(new[] { "127.0.0.1", port }, File.ReadAllLines("Config.ini"));
				Assert.Empty(rig.List("l1").Items);
				Assert.Empty(rig.List("l2").Items);
				Assert.Empty(rig.List("l3").Items);
				// Connected accepts the new connection and sends a new list, which must replace
				// the old one.
				rig.Connected("two.mp3");
				Assert.Equal(new[] { "two.mp3" }, Items(rig.List("l2")));
			}
		}
	}
}
