/*
 * A Windows Forms remote control that talks over TCP to a player whose IP and port are read from
 * Config.ini. Start resets the form and begins an asynchronous connect. RequestCallBack finishes
 * the connect and starts a read loop in ReadCallBack, which decodes UTF-8 chunks and passes
 * messages to SetDt on the UI thread. SetDt fills the catalogue table dt and the list l2. Songs
 * double-clicked in l2 are queued in l1, and PlaySong records them in l3. Every command goes to
 * the player as plain text through SendString.
 */
namespace VOD_Control
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Drawing;
	using System.Data;
	using System.Net.Sockets;
	using System.Windows.Forms;
	using System.ComponentModel;

	/// <summary>
	/// Holds the controls, the catalogue table and the socket state that the network callbacks and
	/// the UI thread share.
	/// </summary>
	public class ControlFrm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox voice_GroupBox;
		private System.Windows.Forms.Label voice_CurText;
		private System.Windows.Forms.RadioButton voice_cbLeft;
		private System.Windows.Forms.RadioButton voice_Right;
		private System.Windows.Forms.RadioButton voice_cbLeftRight;
		private System.Windows.Forms.TrackBar voice_Cur;
		private System.Windows.Forms.RadioButton voice_cbAll;
		private System.Windows.Forms.GroupBox play_GroupBox;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label play_SongName;
		private System.Windows.Forms.Button play_btStop;
		private System.Windows.Forms.Button play_btPause;
		private System.Windows.Forms.Button play_btPlay;
		private System.Windows.Forms.Button play_btNext;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.ListBox l1;
		private System.Windows.Forms.Button listbox_Delete;
		private System.Windows.Forms.Button listbox_MoveNext;
		private System.Windows.Forms.Button listbox_MovePrevious;
		private System.Windows.Forms.Button listbox_Play;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TextBox searchtext;
		private System.Windows.Forms.ListBox l2;
		private System.Windows.Forms.Button btsearch;
		private System.Windows.Forms.Label songsnum;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TextBox player_port;
		private System.Windows.Forms.Button button19;
		private System.Windows.Forms.TextBox player_ip;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TabPage tabPage4;
		/// <summary>
		/// Catalogue from the player, with the single string column "song" added in
		/// ControlFrm_Load; SetDt fills it and btsearch_Click filters it.
		/// </summary>
		private DataTable dt=new DataTable();
		private System.Windows.Forms.ListBox l3;
		private System.Windows.Forms.Button button2;
		private TextBox textBox1;
        private Button button4;
        private Button button3;
		private Button button5;
		/// <summary>
		/// Replaced on each Start, after the previous client is closed.
		/// </summary>
		private TcpClient client;
		private NetworkStream networkStream;	//数据信息流
		private Decoder decoder;	//跨读取保留半个 UTF-8 字符
		private string lastMsg="";	//上一次读取的最后一条消息，可能只收到一半
		public ControlFrm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.voice_GroupBox = new System.Windows.Forms.GroupBox();
			this.voice_CurText = new System.Windows.Forms.Label();
			this.voice_cbLeft = new System.Windows.Forms.RadioButton();
			this.voice_Right = new System.Windows.Forms.RadioButton();
			this.voice_cbLeftRight = new System.Windows.Forms.RadioButton();
			this.voice_Cur = new System.Windows.Forms.TrackBar();
			this.voice_cbAll = new System.Windows.Forms.RadioButton();
			this.play_GroupBox = new System.Windows.Forms.GroupBox();
			this.button4 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.play_SongName = new System.Windows.Forms.Label();
			this.play_btStop = new System.Windows.Forms.Button();
			this.play_btPause = new System.Windows.Forms.Button();
			this.play_btPlay = new System.Windows.Forms.Button();
			this.play_btNext = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.l1 = new System.Windows.Forms.ListBox();
			this.listbox_Delete = new System.Windows.Forms.Button();
			this.listbox_MoveNext = new System.Windows.Forms.Button();
			this.listbox_MovePrevious = new System.Windows.Forms.Button();
			this.listbox_Play = new System.Windows.Forms.Button();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.button5 = new System.Windows.Forms.Button();
			this.searchtext = new System.Windows.Forms.TextBox();
			this.l2 = new System.Windows.Forms.ListBox();
			this.btsearch = new System.Windows.Forms.Button();
			this.songsnum = new System.Windows.Forms.Label();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.player_port = new System.Windows.Forms.TextBox();
			this.button19 = new System.Windows.Forms.Button();
			this.player_ip = new System.Windows.Forms.TextBox();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.button2 = new System.Windows.Forms.Button();
			this.l3 = new System.Windows.Forms.ListBox();
			this.voice_GroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.voice_Cur)).BeginInit();
			this.play_GroupBox.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.SuspendLayout();
			// 
			// voice_GroupBox
			// 
			this.voice_GroupBox.Controls.Add(this.voice_CurText);
			this.voice_GroupBox.Controls.Add(this.voice_cbLeft);
			this.voice_GroupBox.Controls.Add(this.voice_Right);
			this.voice_GroupBox.Controls.Add(this.voice_cbLeftRight);
			this.voice_GroupBox.Controls.Add(this.voice_Cur);
			this.voice_GroupBox.Controls.Add(this.voice_cbAll);
			this.voice_GroupBox.Location = new System.Drawing.Point(22, 182);
			this.voice_GroupBox.Name = "voice_GroupBox";
			this.voice_GroupBox.Size = new System.Drawing.Size(200, 116);
			this.voice_GroupBox.TabIndex = 17;
			this.voice_GroupBox.TabStop = false;
			this.voice_GroupBox.Text = "声音控制";
			// 
			// voice_CurText
			// 
			this.voice_CurText.Location = new System.Drawing.Point(16, 24);
			this.voice_CurText.Name = "voice_CurText";
			this.voice_CurText.Size = new System.Drawing.Size(72, 16);
			this.voice_CurText.TabIndex = 1;
			this.voice_CurText.Text = "音量： 50%";
			// 
			// voice_cbLeft
			// 
			this.voice_cbLeft.Location = new System.Drawing.Point(16, 80);
			this.voice_cbLeft.Name = "voice_cbLeft";
			this.voice_cbLeft.Size = new System.Drawing.Size(64, 24);
			this.voice_cbLeft.TabIndex = 0;
			this.voice_cbLeft.Text = "左声道";
			this.voice_cbLeft.CheckedChanged += new System.EventHandler(this.voice_cbLeft_CheckedChanged);
			// 
			// voice_Right
			// 
			this.voice_Right.Location = new System.Drawing.Point(112, 80);
			this.voice_Right.Name = "voice_Right";
			this.voice_Right.Size = new System.Drawing.Size(64, 24);
			this.voice_Right.TabIndex = 0;
			this.voice_Right.Text = "右声道";
			this.voice_Right.CheckedChanged += new System.EventHandler(this.voice_Right_CheckedChanged);
			// 
			// voice_cbLeftRight
			// 
			this.voice_cbLeftRight.Checked = true;
			this.voice_cbLeftRight.Location = new System.Drawing.Point(16, 48);
			this.voice_cbLeftRight.Name = "voice_cbLeftRight";
			this.voice_cbLeftRight.Size = new System.Drawing.Size(64, 24);
			this.voice_cbLeftRight.TabIndex = 0;
			this.voice_cbLeftRight.TabStop = true;
			this.voice_cbLeftRight.Text = "立体声";
			this.voice_cbLeftRight.CheckedChanged += new System.EventHandler(this.voice_cbLeftRight_CheckedChanged);
			// 
			// voice_Cur
			// 
			this.voice_Cur.AutoSize = false;
			this.voice_Cur.Location = new System.Drawing.Point(88, 24);
			this.voice_Cur.Maximum = 100;
			this.voice_Cur.Name = "voice_Cur";
			this.voice_Cur.Size = new System.Drawing.Size(88, 16);
			this.voice_Cur.TabIndex = 4;
			this.voice_Cur.TickStyle = System.Windows.Forms.TickStyle.None;
			this.voice_Cur.Value = 50;
			this.voice_Cur.Scroll += new System.EventHandler(this.voice_Cur_Scroll);
			this.voice_Cur.MouseUp += new System.Windows.Forms.MouseEventHandler(this.voice_Cur_MouseUp);
			// 
			// voice_cbAll
			// 
			this.voice_cbAll.Location = new System.Drawing.Point(112, 48);
			this.voice_cbAll.Name = "voice_cbAll";
			this.voice_cbAll.Size = new System.Drawing.Size(64, 24);
			this.voice_cbAll.TabIndex = 0;
			this.voice_cbAll.Text = "混合声";
			this.voice_cbAll.CheckedChanged += new System.EventHandler(this.voice_cbAll_CheckedChanged);
			// 
			// play_GroupBox
			// 
			this.play_GroupBox.Controls.Add(this.button4);
			this.play_GroupBox.Controls.Add(this.button3);
			this.play_GroupBox.Controls.Add(this.button1);
			this.play_GroupBox.Controls.Add(this.play_SongName);
			this.play_GroupBox.Controls.Add(this.play_btStop);
			this.play_GroupBox.Controls.Add(this.play_btPause);
			this.play_GroupBox.Controls.Add(this.play_btPlay);
			this.play_GroupBox.Controls.Add(this.play_btNext);
			this.play_GroupBox.Location = new System.Drawing.Point(22, 19);
			this.play_GroupBox.Name = "play_GroupBox";
			this.play_GroupBox.Size = new System.Drawing.Size(200, 134);
			this.play_GroupBox.TabIndex = 16;
			this.play_GroupBox.TabStop = false;
			this.play_GroupBox.Text = "播放控制";
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(105, 92);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(88, 24);
			this.button4.TabIndex = 9;
			this.button4.Text = "快退";
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(8, 92);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(88, 24);
			this.button3.TabIndex = 8;
			this.button3.Text = "快进";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(156, 52);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(37, 24);
			this.button1.TabIndex = 7;
			this.button1.Text = "全屏";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// play_SongName
			// 
			this.play_SongName.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.play_SongName.ForeColor = System.Drawing.Color.Red;
			this.play_SongName.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.play_SongName.Location = new System.Drawing.Point(11, 24);
			this.play_SongName.Name = "play_SongName";
			this.play_SongName.Size = new System.Drawing.Size(182, 15);
			this.play_SongName.TabIndex = 6;
			this.play_SongName.Text = "当前播放的歌曲名称";
			this.play_SongName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// play_btStop
			// 
			this.play_btStop.Location = new System.Drawing.Point(82, 52);
			this.play_btStop.Name = "play_btStop";
			this.play_btStop.Size = new System.Drawing.Size(37, 24);
			this.play_btStop.TabIndex = 2;
			this.play_btStop.Text = "停止";
			this.play_btStop.Click += new System.EventHandler(this.play_btStop_Click);
			// 
			// play_btPause
			// 
			this.play_btPause.Location = new System.Drawing.Point(45, 52);
			this.play_btPause.Name = "play_btPause";
			this.play_btPause.Size = new System.Drawing.Size(37, 24);
			this.play_btPause.TabIndex = 1;
			this.play_btPause.Text = "暂停";
			this.play_btPause.Click += new System.EventHandler(this.play_btPause_Click);
			// 
			// play_btPlay
			// 
			this.play_btPlay.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.play_btPlay.Location = new System.Drawing.Point(8, 52);
			this.play_btPlay.Name = "play_btPlay";
			this.play_btPlay.Size = new System.Drawing.Size(37, 24);
			this.play_btPlay.TabIndex = 0;
			this.play_btPlay.Text = "播放";
			this.play_btPlay.Click += new System.EventHandler(this.play_btPlay_Click);
			// 
			// play_btNext
			// 
			this.play_btNext.Location = new System.Drawing.Point(119, 52);
			this.play_btNext.Name = "play_btNext";
			this.play_btNext.Size = new System.Drawing.Size(37, 24);
			this.play_btNext.TabIndex = 2;
			this.play_btNext.Text = "切歌";
			this.play_btNext.Click += new System.EventHandler(this.play_btNext_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Location = new System.Drawing.Point(246, 19);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(304, 320);
			this.tabControl1.TabIndex = 15;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.l1);
			this.tabPage1.Controls.Add(this.listbox_Delete);
			this.tabPage1.Controls.Add(this.listbox_MoveNext);
			this.tabPage1.Controls.Add(this.listbox_MovePrevious);
			this.tabPage1.Controls.Add(this.listbox_Play);
			this.tabPage1.Location = new System.Drawing.Point(4, 21);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(296, 295);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "预约";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// l1
			// 
			this.l1.Font = new System.Drawing.Font("隶书", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.l1.ItemHeight = 20;
			this.l1.Location = new System.Drawing.Point(8, 8);
			this.l1.Name = "l1";
			this.l1.Size = new System.Drawing.Size(256, 264);
			this.l1.TabIndex = 2;
			this.l1.DoubleClick += new System.EventHandler(this.l1_DoubleClick);
			// 
			// listbox_Delete
			// 
			this.listbox_Delete.Location = new System.Drawing.Point(267, 79);
			this.listbox_Delete.Name = "listbox_Delete";
			this.listbox_Delete.Size = new System.Drawing.Size(24, 20);
			this.listbox_Delete.TabIndex = 9;
			this.listbox_Delete.Text = "×";
			this.listbox_Delete.Click += new System.EventHandler(this.listbox_Delete_Click);
			// 
			// listbox_MoveNext
			// 
			this.listbox_MoveNext.Location = new System.Drawing.Point(267, 56);
			this.listbox_MoveNext.Name = "listbox_MoveNext";
			this.listbox_MoveNext.Size = new System.Drawing.Size(24, 20);
			this.listbox_MoveNext.TabIndex = 8;
			this.listbox_MoveNext.Text = "︾";
			this.listbox_MoveNext.Click += new System.EventHandler(this.listbox_MoveNext_Click);
			// 
			// listbox_MovePrevious
			// 
			this.listbox_MovePrevious.Location = new System.Drawing.Point(267, 33);
			this.listbox_MovePrevious.Name = "listbox_MovePrevious";
			this.listbox_MovePrevious.Size = new System.Drawing.Size(24, 20);
			this.listbox_MovePrevious.TabIndex = 7;
			this.listbox_MovePrevious.Text = "︽";
			this.listbox_MovePrevious.Click += new System.EventHandler(this.listbox_MovePrevious_Click);
			// 
			// listbox_Play
			// 
			this.listbox_Play.Font = new System.Drawing.Font("宋体", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.listbox_Play.Location = new System.Drawing.Point(267, 10);
			this.listbox_Play.Name = "listbox_Play";
			this.listbox_Play.Size = new System.Drawing.Size(24, 20);
			this.listbox_Play.TabIndex = 10;
			this.listbox_Play.Text = "P";
			this.listbox_Play.Click += new System.EventHandler(this.listbox_Play_Click);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.button5);
			this.tabPage2.Controls.Add(this.searchtext);
			this.tabPage2.Controls.Add(this.l2);
			this.tabPage2.Controls.Add(this.btsearch);
			this.tabPage2.Controls.Add(this.songsnum);
			this.tabPage2.Location = new System.Drawing.Point(4, 21);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(296, 295);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "搜索";
			this.tabPage2.UseVisualStyleBackColor = true;
			this.tabPage2.Visible = false;
			// 
			// button5
			// 
			this.button5.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.button5.Location = new System.Drawing.Point(249, 10);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(38, 24);
			this.button5.TabIndex = 9;
			this.button5.Text = "全部";
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// searchtext
			// 
			this.searchtext.Location = new System.Drawing.Point(16, 12);
			this.searchtext.Name = "searchtext";
			this.searchtext.Size = new System.Drawing.Size(167, 21);
			this.searchtext.TabIndex = 5;
			// 
			// l2
			// 
			this.l2.Font = new System.Drawing.Font("隶书", 17F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.l2.ItemHeight = 17;
			this.l2.Location = new System.Drawing.Point(16, 64);
			this.l2.Name = "l2";
			this.l2.Size = new System.Drawing.Size(264, 208);
			this.l2.TabIndex = 2;
			this.l2.DoubleClick += new System.EventHandler(this.l2_DoubleClick);
			// 
			// btsearch
			// 
			this.btsearch.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.btsearch.Location = new System.Drawing.Point(189, 10);
			this.btsearch.Name = "btsearch";
			this.btsearch.Size = new System.Drawing.Size(56, 24);
			this.btsearch.TabIndex = 4;
			this.btsearch.Text = "找歌曲";
			this.btsearch.Click += new System.EventHandler(this.btsearch_Click);
			// 
			// songsnum
			// 
			this.songsnum.Location = new System.Drawing.Point(16, 40);
			this.songsnum.Name = "songsnum";
			this.songsnum.Size = new System.Drawing.Size(120, 16);
			this.songsnum.TabIndex = 8;
			this.songsnum.Text = "歌曲数：";
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.label3);
			this.tabPage3.Controls.Add(this.label2);
			this.tabPage3.Controls.Add(this.player_port);
			this.tabPage3.Controls.Add(this.button19);
			this.tabPage3.Controls.Add(this.player_ip);
			this.tabPage3.Location = new System.Drawing.Point(4, 21);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(296, 295);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "配置";
			this.tabPage3.UseVisualStyleBackColor = true;
			this.tabPage3.Visible = false;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(13, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(77, 12);
			this.label3.TabIndex = 9;
			this.label3.Text = "播放器端口：";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(25, 25);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(65, 12);
			this.label2.TabIndex = 9;
			this.label2.Text = "播放器IP：";
			// 
			// player_port
			// 
			this.player_port.Location = new System.Drawing.Point(96, 51);
			this.player_port.Name = "player_port";
			this.player_port.Size = new System.Drawing.Size(40, 21);
			this.player_port.TabIndex = 7;
			this.player_port.Text = "10001";
			// 
			// button19
			// 
			this.button19.Location = new System.Drawing.Point(96, 88);
			this.button19.Name = "button19";
			this.button19.Size = new System.Drawing.Size(72, 24);
			this.button19.TabIndex = 4;
			this.button19.Text = "保存修改";
			this.button19.Click += new System.EventHandler(this.button19_Click);
			// 
			// player_ip
			// 
			this.player_ip.Location = new System.Drawing.Point(96, 18);
			this.player_ip.Name = "player_ip";
			this.player_ip.Size = new System.Drawing.Size(88, 21);
			this.player_ip.TabIndex = 0;
			this.player_ip.Text = "127.0.0.1";
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.textBox1);
			this.tabPage4.Controls.Add(this.button2);
			this.tabPage4.Controls.Add(this.l3);
			this.tabPage4.Location = new System.Drawing.Point(4, 21);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(296, 295);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "已播放";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// textBox1
			// 
			this.textBox1.Enabled = false;
			this.textBox1.Location = new System.Drawing.Point(17, 265);
			this.textBox1.Name = "textBox1";
			this.textBox1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.textBox1.Size = new System.Drawing.Size(198, 21);
			this.textBox1.TabIndex = 5;
			this.textBox1.Text = "0首歌已点播过";
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(221, 265);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(60, 20);
			this.button2.TabIndex = 4;
			this.button2.Text = "重播放";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// l3
			// 
			this.l3.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.l3.ItemHeight = 14;
			this.l3.Location = new System.Drawing.Point(17, 16);
			this.l3.Name = "l3";
			this.l3.Size = new System.Drawing.Size(264, 242);
			this.l3.TabIndex = 3;
			// 
			// ControlFrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(564, 359);
			this.Controls.Add(this.voice_GroupBox);
			this.Controls.Add(this.play_GroupBox);
			this.Controls.Add(this.tabControl1);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(572, 386);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(572, 386);
			this.Name = "ControlFrm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "控制器";
			this.Load += new System.EventHandler(this.ControlFrm_Load);
			this.voice_GroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.voice_Cur)).EndInit();
			this.play_GroupBox.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.tabPage4.ResumeLayout(false);
			this.tabPage4.PerformLayout();
			this.ResumeLayout(false);

		}
		//在播放界面实例化该控件的时候调用
        private void Start()
        {
            //读取配置文件
            StreamReader file = null;
            // Config.ini has the IP on its first line and the port on its second; a missing file
            // or a missing line throws here, and Start returns before any reset or connect.
            try
            {
                file = new StreamReader("Config.ini", Encoding.UTF8);
                player_ip.Text = file.ReadLine().ToString();
                player_port.Text = file.ReadLine().ToString();
                file.Close();
            }
            catch
            {
                if (file != null)
                    file.Close();
                MessageBox.Show("找不到配置文件 Config.ini ");
                return;
            }
            //
            dt.Rows.Clear();
            l1.Items.Clear();
            l2.Items.Clear();
            l3.Items.Clear();
            searchtext.Text = "";
            songsnum.Text = "歌曲数：";
            textBox1.Text = "0首歌已点播过";
            voice_Cur.Value = 50;
            voice_cbLeftRight.Checked = true;
            play_SongName.Text = "当前播放的歌曲名称";
            // Cleared so the first read of the new connection is not joined to a fragment left by
            // the old one.
            lastMsg = "";
            //
            //关闭原来的连接
            if (client != null)
                client.Close();
            // InterNetwork limits this client to IPv4 addresses.
            client = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                // A malformed IP or a port that int.Parse rejects throws here and is reported by
                // the catch below; errors of the connection itself surface later in
                // RequestCallBack.
                IPAddress ip = IPAddress.Parse(player_ip.Text);
                //开始连接服务器以异步读取网络流中的数据，即从远程服务器中读取数据到本地
                client.BeginConnect(ip, int.Parse(player_port.Text), new AsyncCallback(RequestCallBack), client);
            }
            catch (Exception ex)
            {
                MessageBox.Show("未能连接到播放器，原因：" + ex.Message);
            }
        }
		//连接服务器，异步读取网络流中的数据，即从远程服务器中读取数据到本地
        private void RequestCallBack(IAsyncResult ar)
        {
            try
            {
                client = (TcpClient)ar.AsyncState;
                client.EndConnect(ar);
                //创建一个数据流，用来从TCP连接中读取数据到本地
                networkStream = client.GetStream();
                // Created fresh for each connection so no partial character from an earlier
                // connection carries over.
                decoder = Encoding.UTF8.GetDecoder();
                //创建一个ReadObject对象，用来将从网络中接收到的数据保存到本地
                ReadObject readObject = new ReadObject(networkStream, client.ReceiveBufferSize);
                //开始将流中数据读取到本地
                networkStream.BeginRead(readObject.bytes, 0, readObject.bytes.Length, new AsyncCallback(ReadCallBack), readObject);
            }
            catch (Exception ex)
            {
                MessageBox.Show("未能连接到播放器，原因：" + ex.Message);
            }
        }
		//将从远程服务器中读取的数据写入本地，异步操作
		private void ReadCallBack(IAsyncResult ar)
		{
			try
			{
				ReadObject readObject=(ReadObject)ar.AsyncState;
				// Messages have no delimiter, so a read may hold several of them or only part of
				// one. The text is split before each "SendStart" and "dtstr=", and SetDt runs on the
				// UI thread. A read that does not begin with a message continues the last message
				// of the read before, so that message is taken back and joined with it.
				int intBytes=readObject.netStream.EndRead(ar);
				//播放器关闭了连接，不再读取
				if(intBytes==0)
					return;
				// GetMaxCharCount is an upper bound; the decoder's return value trims the string
				// to the characters actually produced, and the bytes of an unfinished character
				// wait in the decoder for the next read.
				char[] chars=new char[Encoding.UTF8.GetMaxCharCount(intBytes)];
				string text=new string(chars,0,decoder.GetChars(readObject.bytes,0,intBytes,chars,0));
				// BeginInvoke posts the work to the UI thread and returns at once, so dt, l2 and
				// lastMsg are only changed there while the next read starts on this thread.
				this.BeginInvoke((MethodInvoker)delegate
				{
					if(!Regex.IsMatch(text,"^(SendStart|dtstr=)"))
					{
						// Example: the last read ended with "dtstr=Ab" and this one is "c"; the
						// row "Ab" is removed from dt and l2, and the joined text "dtstr=Abc" adds
						// the full name again.
						if(lastMsg.StartsWith("dtstr="))
						{
							dt.Rows.RemoveAt(dt.Rows.Count-1);
							l2.Items.Remove(lastMsg.Substring(6));
						}
						text=lastMsg+text;
					}
					// The lookahead keeps each marker at the start of its piece, so
					// "SendStartdtstr=A" gives "", "SendStart" and "dtstr=A"; the empty leading
					// piece has no '=' and SetDt ignores it.
					foreach(string msg in Regex.Split(text,"(?=SendStart|dtstr=)"))
					{
						// After the loop this holds the final piece, which may be incomplete and
						// may be taken back by the next read.
						lastMsg=msg;
						this.SetDt(msg);
					}
				});
                //创建一个ReadObject对象，用来将从网络中接收到的数据保存到本地
                readObject = new ReadObject(readObject.netStream, client.ReceiveBufferSize);
                //开始将流中数据读取到本地
                readObject.netStream.BeginRead(readObject.bytes, 0, readObject.bytes.Length, new AsyncCallback(ReadCallBack), readObject);
			}
			catch
			{

			}
		}
		//发送字符串数据到远程服务器，异步操作
		private void SendString(string str)
		{
			try
			{
				// Commands are raw UTF-8 with no terminator; SetVolume(70), for example, sends the
				// bytes of "volume=70". If no connection exists the exception is swallowed and the
				// command is dropped.
				byte[] sendBytes=Encoding.UTF8.GetBytes(str);
				networkStream.BeginWrite(sendBytes,0,sendBytes.Length,new AsyncCallback(SendCallBack),networkStream);
				networkStream.Flush();
			}
			catch
			{
			}
		}
		//向远程服务器发送数据的异步回调
		private void SendCallBack(IAsyncResult ar)
		{
			try
			{
				networkStream.EndWrite(ar);
			}
			catch
			{
			}
		}
		//将远程服务器传来的数据转换成DataTable对象，便于处理和显示
		private void SetDt(string	strData)
		{
			// SendStart starts a new catalogue, so the table and list are emptied before the dtstr
			// entries that follow.
			if(strData=="SendStart")
			{
				dt.Rows.Clear();
				l2.Items.Clear();
			}
			else
			{
				// All that follows the first '=' is kept. For example, "dtstr=a=b" stores "a=b".
				string[] str=strData.Split(new char[]{'='},2);
				// Pieces with no '=' are ignored, as are keys other than dtstr.
				if(str.Length<2)
					return;
				if(str[0]=="dtstr")
				{
					dt.Rows.Add(new object[]{str[1]});
					l2.Items.Add(str[1]);
					songsnum.Text="歌曲数："+l2.Items.Count;
				}
			}
		}
		//播放指定歌曲
        private void PlaySong(string FileName)
        {
            // Names shorter than five characters are ignored: nothing is shown, recorded or sent.
            if (FileName.Length < 5)
                return;
            
            // Only the bare name is shown; for example, "songs\a.mp3" shows "a".
            play_SongName.Text = Path.GetFileNameWithoutExtension(FileName);

            // l3 is a play history that can hold the same song more than once; button2 replays
            // from it.
            l3.Items.Add(FileName);
            textBox1.Text = l3.Items.Count.ToString() + "首歌已点播过";

            SendString("song=" + FileName);
        }
		//设置播放控制
		private void SetPlay(string cmdText)
		{
			SendString("play="+cmdText);
		}
		//设置音量大小
		private void SetVolume(int Number)
		{
			SendString("volume="+Number);
		}
		//设置音调
		private void SetChannel(string channel)
		{
			SendString("channel="+channel);
		}

		//插入界面加载的事件
		private void ControlFrm_Load(object sender, System.EventArgs e)
		{
			// The column must exist before Start, because dt.Rows.Add in SetDt supplies exactly
			// one value per row.
			DataColumn dc=new DataColumn("song",Type.GetType("System.String"));
			dt.Columns.Add(dc);
			Start();
		}

		//保存修改的配置，写入配置文件并连接播放器程序
		private void button19_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Writes the same two-line layout that Start reads back, then reconnects with the
				// new values; any failure is reported as a write-permission problem.
				StreamWriter SW=new StreamWriter("Config.ini",false,Encoding.UTF8);
				SW.WriteLine(player_ip.Text);
				SW.WriteLine(player_port.Text);
				SW.Close();
				Start();
			}
			catch
			{
				MessageBox.Show("硬盘写权限不足！");
				return;
			}
		}
		//转义LIKE表达式中的特殊字符
		private static string EscapeLikeValue(string value)
		{
			// Escapes text for a DataTable.Select LIKE pattern. '[', ']', '*' and '%' are wrapped
			// in brackets so they match literally, and a quote is doubled so it cannot end the
			// literal; "a*b's" becomes "a[*]b''s".
			StringBuilder sb=new StringBuilder(value.Length);
			foreach(char ch in value)
			{
				switch(ch)
				{
					case '[':
					case ']':
					case '*':
					case '%':
						sb.Append('[').Append(ch).Append(']');
						break;
					case '\'':
						sb.Append("''");
						break;
					default:
						sb.Append(ch);
						break;
				}
			}
			return sb.ToString();
		}
		//在DataTable对象中查找
		private void btsearch_Click(object sender, System.EventArgs e)
		{
			if(searchtext.Text.Trim()=="")
			{
				MessageBox.Show("请输入歌名或歌手！");
			}
			else
			{
				// The match is a substring search on the trimmed text. A box that is empty or
				// made only of spaces is stopped above.
				DataRow[] drs=dt.Select("song like '%"+EscapeLikeValue(searchtext.Text.Trim())+"%'");
				// Results replace only the l2 list and leave dt untouched; button5 restores the
				// full list.
				l2.Items.Clear();
				foreach(DataRow dr in drs)
				{
					l2.Items.Add(dr[0].ToString());
				}
				songsnum.Text="歌曲数："+drs.Length;
			}
		}

		//显示所有歌曲
		private void button5_Click(object sender, System.EventArgs e)
		{
			l2.Items.Clear();
			foreach(DataRow drTemp in dt.Rows)
			{
				l2.Items.Add(drTemp[0].ToString());
			}
			songsnum.Text="歌曲数："+dt.Rows.Count;
		}
		//播放待播放区的歌曲
		private void listbox_Play_Click(object sender, System.EventArgs e)
		{
			// Plays the selected queued song, removes it from the queue, and then selects the
			// first remaining entry.
			if(l1.SelectedItems.Count>0)
			{
				PlaySong(l1.SelectedItem.ToString());
				//因为该歌曲已经播放完毕了，所以从列表中移除。
				l1.Items.RemoveAt(l1.SelectedIndex);
				if(l1.Items.Count>0)	//调整索引2006-9-1
					l1.SelectedIndex=0;
			}
		}
		//向上移动歌曲
		private void listbox_MovePrevious_Click(object sender, System.EventArgs e)
		{
			if(l1.SelectedItems.Count>0)
			{
				try
				{
					// Example with [A,B,C] and C selected: inserting at 1 gives [A,C,B,C],
					// removing at 3 gives [A,C,B], and index 1 is selected. At index 0 the insert
					// at -1 throws and the list is left as it was.
					int index=l1.SelectedIndex;
					string str=l1.SelectedItem.ToString();
					l1.Items.Insert(index-1,str);
					l1.Items.RemoveAt(index+1);
					l1.SelectedIndex=index-1;
				}
				catch{}
			}
		}
		//向下移动歌曲
		private void listbox_MoveNext_Click(object sender, System.EventArgs e)
		{
			if(l1.SelectedItems.Count>0)
			{
				try
				{
					// Example with [A,B,C] and A selected: inserting at 2 gives [A,B,A,C],
					// removing at 0 gives [B,A,C], and index 1 is selected. On the last entry the
					// insert is out of range and the list is left as it was.
					int index=l1.SelectedIndex;
					string str=l1.SelectedItem.ToString();
					l1.Items.Insert(index+2,str);
					l1.Items.RemoveAt(index);
					l1.SelectedIndex=index+1;
				}
				catch{}
			}
		}
		//移除指定的歌曲
		private void listbox_Delete_Click(object sender, System.EventArgs e)
		{
			if(l1.SelectedItems.Count>0)
			{
				try
				{
					// Reusing the index selects the entry that moved up; when the last entry is
					// removed, that index is out of range and the catch swallows the error after
					// the removal.
					int index=l1.SelectedIndex;
					l1.Items.RemoveAt(index);
					l1.SelectedIndex=index;
				}
				catch{}
			}
		}

		//播放暂存区歌曲
		private void button2_Click(object sender, System.EventArgs e)
		{
			if(l3.SelectedItems.Count>0)
			{
				PlaySong(l3.SelectedItem.ToString());
			}
		}

		/// <summary>
		/// Each transport button sends one command word through SetPlay, for example "play=pause".
		/// </summary>
		private void play_btPlay_Click(object sender, System.EventArgs e)
		{
			SetPlay("play");
		}

		private void play_btPause_Click(object sender, System.EventArgs e)
		{
			SetPlay("pause");
		}

		private void play_btStop_Click(object sender, System.EventArgs e)
		{
			SetPlay("stop");
		}

		private void play_btNext_Click(object sender, System.EventArgs e)
		{
			// Moves the selection forward and wraps around, then plays that entry without removing
			// it; with 3 entries and index 2 selected, index 0 is played. Nothing happens when no
			// entry is selected.
			if(l1.SelectedItems.Count>0)
			{
				try
				{
					int count=l1.Items.Count;
					if(count==0)return;
					if(count>l1.SelectedIndex+1)
						l1.SelectedIndex=l1.SelectedIndex+1;
					else
						l1.SelectedIndex=0;
					PlaySong(l1.SelectedItem.ToString());
				}
				catch{}
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			SetPlay("fullScreen");
		}

		private void button3_Click(object sender, System.EventArgs e)
		{
			SetPlay("fastForward");
		}

		private void button4_Click(object sender, System.EventArgs e)
		{
			SetPlay("fastReverse");
		}

		private void voice_Cur_Scroll(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Volume (0–100) is sent only when the mouse is released, so one drag sends one command;
		/// the Scroll handler is empty, so keyboard changes send nothing.
		/// </summary>
		private void voice_Cur_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			SetVolume(voice_Cur.Value);
			voice_CurText.Text="音量： "+voice_Cur.Value+"%";
		}

		/// <summary>
		/// None of the channel handlers checks Checked, so one switch between radio buttons sends
		/// two channel commands, one from the button that was unchecked and one from the button
		/// that was checked.
		/// </summary>
		private void voice_cbLeftRight_CheckedChanged(object sender, System.EventArgs e)
		{
			SetChannel("all");
		}

		private void voice_cbAll_CheckedChanged(object sender, System.EventArgs e)
		{
			SetChannel("mixed");
		}

		private void voice_cbLeft_CheckedChanged(object sender, System.EventArgs e)
		{
			SetChannel("left");
		}

		private void voice_Right_CheckedChanged(object sender, System.EventArgs e)
		{
			SetChannel("right");
		}

		private void l2_DoubleClick(object sender, System.EventArgs e)
		{
			if(l2.SelectedItems.Count>0)//如果有选中
			{
				// IndexOf compares the items themselves, so a song that is already queued is not
				// added again.
				if(l1.Items.IndexOf(l2.SelectedItem)==-1)
				{
					l1.Items.Add(l2.SelectedItem);
				}
			}

		}

		/// <summary>
		/// Does the same as listbox_Play_Click: plays the song, removes it from the queue and
		/// selects the first remaining entry.
		/// </summary>
		private void l1_DoubleClick(object sender, System.EventArgs e)
		{
			if(l1.SelectedItems.Count>0)
			{
				PlaySong(l1.SelectedItem.ToString());
				//因为该歌曲已经播放完毕了，所以从列表中移除。
				l1.Items.RemoveAt(l1.SelectedIndex);
				if(l1.Items.Count>0)	//调整索引2006-9-1
					l1.SelectedIndex=0;
			}
		}
	}
}
