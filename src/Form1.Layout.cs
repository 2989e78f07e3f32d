/*
 * Sets up the player window when it is first shown, lays out its controls at fixed pixel positions
 * for each size mode, and keeps the playlist position labels and arrows in step with the list.
 * Form1_Shown creates the music, playlist and config folders and adds the waveform panel once. It
 * then sizes and places the window for the current mode, runs the matching ApplyLayout method, and
 * updates the playlist indicators. Each ApplyLayout method places the waveform panel from the seek
 * bar's final bounds and redraws the volume meter bitmap at the meter's new size. Arrow, ListCount
 * and ApplyPlayListIndicators all read the shared PlayIndex, NextIndex and isPlaying fields. The
 * window location is remembered only in Small or Medium mode, and Form1_Shown restores it from
 * there.
 */
using NAudio.Wave;
using System.Linq;
namespace Mob
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Paints a blank meter: a gray background, a 5-pixel dark strip along the bottom edge, and
		/// a one-pixel frame. Each ApplyLayout method calls this right after
		/// PictureBox_Vol.SetBounds, so the bitmap matches the meter's new size.
		/// </summary>
		private void DrawInitialVolumeMeter()
		{
			int w = PictureBox_Vol.Width;
			int h = PictureBox_Vol.Height;

			// The bitmap takes the box's current Width and Height, so it must be built after the
			// box has been resized.
			var bmp = new Bitmap(w, h);
			using (var g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.DimGray);

				// 下部に基準線
				g.FillRectangle(Brushes.DarkSlateGray, 0, h - 5, w, 5);

				// 枠
				g.DrawRectangle(Pens.Gray, 0, 0, w - 1, h - 1);
			}

			// The old bitmap is disposed only once the new one is fully drawn, and the new one is
			// assigned straight after.
			PictureBox_Vol.Image?.Dispose();
			PictureBox_Vol.Image = bmp;
		}

		/// <summary>
		/// Deletes every file matching "._*", and then every ".DS_Store", anywhere under rootPath,
		/// in two separate passes. Errors from listing the directories are not caught here, so they
		/// reach the caller.
		/// </summary>
		private void CleanDotUnderscoreFilesRecursively(string rootPath)
		{
			int totalDeleted = 0;
			// ._*.* パターンの削除
			string[] dotFiles = Directory.GetFiles(rootPath, "._*", SearchOption.AllDirectories);
			foreach (string file in dotFiles)
			{
				// A file that cannot be deleted is skipped silently and is not added to
				// totalDeleted, so the count reflects only successful deletions.
				try
				{
					File.Delete(file);
					totalDeleted++;
					if (Program.IsDevMode)
						Console.WriteLine($"Deleted: {file}");
				}
				catch
				{
				}
			}

			// .DS_Store ファイルの削除
			string[] dsStoreFiles = Directory.GetFiles(rootPath, ".DS_Store", SearchOption.AllDirectories);
			foreach (string file in dsStoreFiles)
			{
				try
				{
					File.Delete(file);
					totalDeleted++;
					if (Program.IsDevMode)
						Console.WriteLine($"Deleted: {file}");
				}
				catch
				{
				}
			}

			if (Program.IsDevMode)
				Console.WriteLine($"Total deleted: {totalDeleted} files");
		}

		/// <summary>
		/// Creates the folder under appBasePath. If the folder already exists, nothing changes.
		/// </summary>
		private void EnsureDirectoryExists(string folderName)
		{
			try
			{
				Directory.CreateDirectory(Path.Combine(appBasePath, folderName));
			}
			catch (Exception ex)
			{
				// The failure is logged with the method name, folder name and exception text but
				// not rethrown, so startup continues without the folder.
				Program.Error("EnsureDirectoryExists", folderName, ex.ToString());
			}
		}

		/// <summary>
		/// Runs on first show, in a set order. The folders come first, then the window size and
		/// position, then the layout that depends on that size, then the volume, meter and focus
		/// state.
		/// </summary>
		private void Form1_Shown(object sender, EventArgs e)
		{
			// ★ ここで一度だけフォルダ生成
			EnsureDirectoryExists("music");
			EnsureDirectoryExists("playlist");
			EnsureDirectoryExists("config");

			// Records which size mode was applied at startup.
			lastAppliedSize = currentSize;
			// ★ 一度だけ Form1 にコントロールを追加
			if (!layoutApplied)
			{
				// The panel is created only when it does not exist yet. It must be in Controls
				// before the layout runs, because each ApplyLayout method positions it.
				if (waveformPanel == null)
				{
					// The bottom, left and right anchors make the panel stretch horizontally when
					// the form's width changes, while it stays pinned to the bottom.
					waveformPanel = new WaveformPanel
					{
						BackColor = Color.Transparent,
                        VerticalScale = 4.0f,     // ← 波の高さ倍率
                        PixelsPerSample = 1.0f,   // ← 横方向スケール（縮小防止）
                        SampleStep = 1,
                        WaveformData = null,
						Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
					};
					this.Controls.Add(waveformPanel);
				}
				// The size is set before the layout runs because the layouts read ClientSize.Width
				// to size the playlist. For example, the list's width in Small mode is
				// ClientSize.Width minus 340. Any mode other than Small or Medium leaves the
				// window's size, position and layout unchanged here.
				switch (currentSize)
				{
					case FormSizeMode.Small:
						this.WindowState = FormWindowState.Normal;
						this.Size = new Size(607, 463);
						this.Location = rememberedLocation;
						ApplyLayout_Small();
						break;

					case FormSizeMode.Medium:
						this.WindowState = FormWindowState.Normal;
						this.Size = new Size(674, 514);
						this.Location = rememberedLocation;
						ApplyLayout_Medium();
						break;
				}
				// This runs after the layout so that the list's TopIndex and visible row count are
				// based on the final ItemHeight and bounds.
				ApplyPlayListIndicators();
				layoutApplied = true;
			}
			// 起動時の音量を 100 に固定
			TrackBar_Vol.Value = 100;
			// ★ 音量メーター初期描画
			UpdateVolumeMeter(0f);

			isReadyStatus = false;
			InitializeWaveformPanel();

			// Startup focus goes to the fade-out input box.
			TextBox_Fo.Focus();

		}
		/// <summary>
		/// Because this runs after the layout block, the panel created above exists on first show.
		/// When waveformPanel is null, nothing happens.
		/// </summary>
		private void InitializeWaveformPanel()
		{
			if (waveformPanel != null)
			{
				// ダブルバッファ化（チラツキ防止）
				SetDoubleBuffered(waveformPanel);
			}
		}
		/// <summary>
		/// Acts only when PlayIndex is a valid row, meaning 0 to Count−1; otherwise it returns
		/// without scrolling or updating the labels.
		/// </summary>
		private void ApplyPlayListIndicators()
		{
			if (ListBox_PlayList.Items.Count == 0) return;
			if (ListBox_PlayList.Items.Count <= PlayIndex) { return; }
			if (PlayIndex < 0) { return; }

			// ListBox を確実にスクロールしておく
			ListBox_PlayList.TopIndex = PlayIndex;

			// Arrow is called after TopIndex has changed, so the arrows are worked out against the
			// new scroll position.
			Arrow();
		}

		// Sets Label_Cul and Label_Next to point at the playing and next rows when they are off
		// screen. It never scrolls: callers keep the view where it is.
		public void Arrow()
		{
			if (ListBox_PlayList.Items.Count == 0) return;

			int top = ListBox_PlayList.TopIndex;
			// Integer division counts only whole rows, so a row that is partly cut off at the
			// bottom counts as off screen. For example, a 272-pixel height with 15-pixel rows
			// gives 18 rows, and with top 5, bottomIndex is 22. bottomIndex can go past the last
			// item, which is harmless because it is only compared against indices.
			int visibleCount = ListBox_PlayList.ClientRectangle.Height / ListBox_PlayList.ItemHeight;
			int bottomIndex = top + visibleCount - 1;

			// ---------- label_cul（再生中） ----------
			SetArrow(Label_Cul, (PlayIndex >= top && PlayIndex <= bottomIndex) ? "" : (top > PlayIndex) ? "⇧" : "⇩");

			// ---------- label_next（次） ----------
			// Only while playing, and only when the next row is not the playing row.
			bool nextHidden = !isPlaying || NextIndex == PlayIndex || (NextIndex >= top && NextIndex <= bottomIndex);
			// Continuing that example (rows 5 to 22 visible) while playing: NextIndex 3 shows ⇧,
			// NextIndex 30 shows ⇩, and NextIndex 10 is blank.
			SetArrow(Label_Next, nextHidden ? "" : (top > NextIndex) ? "⇧" : "⇩");
		}

		// Called from DrawItem once per painted row. Arrow only sets what changed, so this never
		// repaints the list.
		private void Arrow_SC()
		{
			Arrow();
		}

		// An empty text hides the label.
		private static void SetArrow(Label label, string text)
		{
			// Each property is written only when its value differs, so repeated calls with the
			// same arrow cause no property changes.
			if (label.Text != text) label.Text = text;
			bool visible = text.Length > 0;
			if (label.Visible != visible) label.Visible = visible;
		}

		// Shown positions are 1-based, so NextIndex 0 displays 1. While a different track is
		// playing, only the Next label changes.
		private void ListCount()
		{
			Label_Cnt.Text = ListBox_PlayList.Items.Count.ToString(); // 件数
			if (ListBox_PlayList.Items.Count == 0)
			{
				Label_Sel.Text = "0";
				Label_SelNxt.Text = "";
				return;
			}
			// Label_Cnt is always set. With an empty list, Label_Sel shows 0 and Label_SelNxt is
			// cleared.
			int nextPosition = NextIndex + 1;
			if (isPlaying)
			{
				// This case covers playing the selected row. For example, with PlayIndex 4 and
				// NextIndex 4, Label_Sel shows 5 and Label_SelNxt is cleared.
				if (PlayIndex == NextIndex)
				{
					Label_Sel.Text = nextPosition.ToString(); // 選択
					Label_SelNxt.Text = "";
				}
				else
				{
					// Label_Sel is left holding whatever was shown before. For example, with
					// PlayIndex 2 and NextIndex 5, only Label_SelNxt changes, to 6.
					Label_SelNxt.Text = nextPosition.ToString(); // Next
				}
			}
			else
			{
				Label_Sel.Text = nextPosition.ToString(); // 選択
				Label_SelNxt.Text = "";
			}
		}

		// ===============================================================
		// Small サイズ専用レイアウト（607×463）
		// ===============================================================
		private void ApplyLayout_Small()
		{
			// --- 再生中 / 次 ラベル ---
			label3.SetBounds(67, 43, 27, 12);                     // label3
			label3.Font = new Font("MS UI Gothic", 8f);
			label4.SetBounds(67, 68, 29, 12);                     // label4
			label4.Font = new Font("MS UI Gothic", 8f);
			// --- 再生中タイトル ---
			Label_PlayMusic.SetBounds(96, 40, 205, 18);
			Label_PlayMusic.Font = new Font("MS UI Gothic", 10f, FontStyle.Bold);

			// --- 次候補タイトル ---
			Label_NextMusic.SetBounds(96, 65, 205, 18);
			Label_NextMusic.Font = new Font("MS UI Gothic", 10f, FontStyle.Bold);

			// --- モード選択 ---
			Button_Open.SetBounds(68, 95, 56, 57);
			GroupBox_Mode.SetBounds(140, 99, 140, 54);
			GroupBox_Mode.Font = new Font("MS UI Gothic", 9f);

			CheckBox_Ready.SetBounds(7, 17, 50, 14);
			CheckBox_Ready.Font = new Font("MS UI Gothic", 7f);

			CheckBox_Repeat.SetBounds(70, 17, 52, 14);
			CheckBox_Repeat.Font = new Font("MS UI Gothic", 7f);

			RadioButton_All.SetBounds(7, 35, 68, 16);
			RadioButton_All.Font = new Font("MS UI Gothic", 7f);

			RadioButton_Single.SetBounds(70, 35, 54, 16);
			RadioButton_Single.Font = new Font("MS UI Gothic", 7f);

			// --- プレイリストボックス ---
			ListBox_PlayList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			ListBox_PlayList.Font = new Font("MS UI Gothic", 12f);
			// With the owner-drawn fixed mode, every row uses this ItemHeight, which Arrow uses to
			// count the visible rows.
			ListBox_PlayList.ItemHeight = 15;
			// All coordinates are fixed pixels for the 607×463 window set in Form1_Shown. Only the
			// list's width is derived, from the client width set just before.
			ListBox_PlayList.SetBounds(310, 42, this.ClientSize.Width - 340, 272);
			// The list is repainted so its rows use the new font and row height.
			ListBox_PlayList.Invalidate();

			// --- コントロールボタン ---
			Button_Play.SetBounds(67, 165, 70, 44);
			Button_Pause.SetBounds(139, 165, 70, 44);
			Button_Stop.SetBounds(211, 165, 70, 44);

			Button_Rew.SetBounds(67, 210, 70, 44);
			Button_Ffw.SetBounds(139, 210, 70, 44);
			Button_FadeIn.SetBounds(211, 210, 70, 44);
			Button_FadeIn.Font = new Font("MV Boli", 10.8f);

			Button_FadeOut.SetBounds(67, 268, 70, 49);
			GroupBox_Fade.SetBounds(210, 262, 70, 56);
			GroupBox_Fade.Font = new Font("MS UI Gothic", 8f);

			RadioButton_Play.SetBounds(15, 16, 45, 14);
			RadioButton_Play.Font = new Font("MS UI Gothic", 7f);

			RadioButton_Stop.SetBounds(15, 36, 46, 14);
			RadioButton_Stop.Font = new Font("MS UI Gothic", 7f);

			// --- Fadeout 入力欄 ---
			TextBox_Fo.SetBounds(142, 294, 32, 20);
			label2.SetBounds(176, 306, 22, 10);
			label2.Font = new Font("MS UI Gothic", 8f);

			// --- 位置アイコン ---
			Label_Next.SetBounds(308, 319, 18, 16);
			Label_Next.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			Label_SelNxt.SetBounds(330, 323, 10, 10);
			Label_SelNxt.Font = new Font("MS UI Gothic", 8f, FontStyle.Bold);

			Label_Sel.SetBounds(400, 322, 38, 13);
			Label_Sel.Font = new Font("MS UI Gothic", 8f, FontStyle.Bold);

			Label_Cul.SetBounds(440, 319, 18, 16);
			Label_Cul.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			Label_Cnt.SetBounds(520, 322, 42, 13);
			Label_Cnt.Font = new Font("MS UI Gothic", 8f, FontStyle.Bold);
			// --- TrackBar_Time ---
			TrackBar_Time.SetBounds(58, 365, 525, 40);

			// --- WaveformPanel：スライダーの真上 ---
			if (waveformPanel != null)
			{
				// This must come after TrackBar_Time.SetBounds because it reads the seek bar's
				// final bounds. The panel spans y 315 to 395 and the bar starts at 365, so the
				// panel's bottom 30 pixels sit over the bar.
				waveformPanel.SetBounds(
					TrackBar_Time.Left + 14,
					TrackBar_Time.Top - 50,
					TrackBar_Time.ClientSize.Width - 26,
					80
				);
			}
			// The meter is resized first, and the redraw that follows builds a 16×272 bitmap to
			// match.
			PictureBox_Vol.SetBounds(565, 43, 16, 272);
			DrawInitialVolumeMeter();
			Label_PlayListName.SetBounds(310, 22, 45, 14);
			Label_PlayListName.Font = new Font("MS UI Gothic", 10f, FontStyle.Bold);
			TrackBar_Vol.SetBounds(9, 47, 40, 360);
			Label_Vol.SetBounds(10, 29, 20, 10);
			label1.SetBounds(63, 400, 36, 14);
			label1.Font = new Font("MS UI Gothic", 10f, FontStyle.Bold);
			Label_PlayTime.SetBounds(103, 400, 75, 17);
			Label_PlayTime.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);
			label5.SetBounds(208, 402, 54, 14);
			label5.Font = new Font("MS UI Gothic", 10f, FontStyle.Bold);
			Label_LengthTime.SetBounds(270, 400, 75, 17);
			Label_LengthTime.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);
			label6.SetBounds(465, 401, 40, 14);
			label6.Font = new Font("MS UI Gothic", 10f, FontStyle.Bold);
			Label_TotalTime.SetBounds(510, 399, 75, 17);
			Label_TotalTime.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);
			LabelStatus.SetBounds(553, 20, 30, 20);
			LabelStatus.Font = new Font("Yu Gothic UI", 8.25f, FontStyle.Regular);
		}

		/// <summary>
		/// Mirrors the Small layout for the 674×514 window, using larger fonts and offsets. The
		/// list's width here is ClientSize.Width minus 357.
		/// </summary>
		private void ApplyLayout_Medium()
		{
			label3.SetBounds(67, 43, 27, 12);                     // label3
			label3.Font = new Font("MS UI Gothic", 9f);
			label4.SetBounds(67, 68, 29, 12);                     // label4
			label4.Font = new Font("MS UI Gothic", 9f);
			Label_PlayMusic.SetBounds(96, 40, 214, 18);
			Label_PlayMusic.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);
			Label_NextMusic.SetBounds(96, 65, 214, 18);
			Label_NextMusic.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			// Select モードボタン
			Button_Open.SetBounds(70, 95, 66, 67);
			GroupBox_Mode.SetBounds(149, 100, 157, 62);
			GroupBox_Mode.Font = new Font("MS UI Gothic", 10.8f);
			CheckBox_Ready.SetBounds(7, 19, 56, 16);
			CheckBox_Ready.Font = new Font("MS UI Gothic", 9f);
			CheckBox_Repeat.SetBounds(78, 19, 60, 16);
			CheckBox_Repeat.Font = new Font("MS UI Gothic", 9f);
			RadioButton_All.SetBounds(7, 39, 68, 16);
			RadioButton_All.Font = new Font("MS UI Gothic", 9f);
			RadioButton_Single.SetBounds(78, 39, 54, 16);
			RadioButton_Single.Font = new Font("MS UI Gothic", 9f);
			// プレイリストボックス
			ListBox_PlayList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			ListBox_PlayList.Font = new Font("MS UI Gothic", 13.8f);
			ListBox_PlayList.ItemHeight = 18;
			ListBox_PlayList.SetBounds(324, 42, this.ClientSize.Width - 357, 290);

			ListBox_PlayList.Invalidate();

			// 再生コントロールボタン
			Button_Play.SetBounds(70, 182, 78, 46);
			Button_FadeIn.Font = new Font("MV Boli", 12f);
			Button_Pause.SetBounds(149, 182, 78, 46);
			Button_Stop.SetBounds(228, 182, 78, 46);
			Button_Rew.SetBounds(70, 230, 78, 46);
			Button_Ffw.SetBounds(149, 230, 78, 46);
			Button_FadeIn.SetBounds(228, 230, 78, 46);
			Button_FadeOut.SetBounds(70, 298, 78, 52);
			GroupBox_Fade.SetBounds(231, 292, 76, 59);
			GroupBox_Fade.Font = new Font("MS UI Gothic", 9f);
			RadioButton_Play.SetBounds(15, 16, 45, 16);
			RadioButton_Play.Font = new Font("MS UI Gothic", 9f);
			RadioButton_Stop.SetBounds(15, 36, 46, 16);
			RadioButton_Stop.Font = new Font("MS UI Gothic", 9f);
			TextBox_Fo.SetBounds(154, 326, 36, 23);
			label2.SetBounds(191, 333, 24, 12);
			label2.Font = new Font("MS UI Gothic", 9f);
			Label_Next.SetBounds(324, 337, 21, 19);
			Label_Next.Font = new Font("MS UI Gothic", 13.8f, FontStyle.Bold);

			Label_SelNxt.SetBounds(346, 341, 12, 12);
			Label_SelNxt.Font = new Font("MS UI Gothic", 9f, FontStyle.Bold);

			Label_Sel.SetBounds(451, 340, 44, 15);
			Label_Sel.Font = new Font("MS UI Gothic", 9f, FontStyle.Bold);

			Label_Cul.SetBounds(499, 337, 21, 19);
			Label_Cul.Font = new Font("MS UI Gothic", 13.8f, FontStyle.Bold);
			Label_Cnt.SetBounds(577, 340, 48, 15);
			Label_Cnt.Font = new Font("MS UI Gothic", 9f, FontStyle.Bold);

			// ========== シークトラックバーと WaveformPanel の配置 ==========

			// シークトラックバー
			TrackBar_Time.SetBounds(58, 413, 591, 45);

			// WaveformPanel（TrackBar_Time の直上に配置）
			if (waveformPanel != null)
			{
				// The panel spans y 333 to 443 and the bar starts at 413. As in Small, the bottom
				// 30 pixels overlap the seek bar.
				waveformPanel.SetBounds(
					TrackBar_Time.Left + 14,
					TrackBar_Time.Top - 80,
					TrackBar_Time.ClientSize.Width - 26,
					110
				);
			}

			// ========== 音量メーター配置 ==========
			PictureBox_Vol.SetBounds(628, 43, 18, 289);
			// The new meter bitmap is 18×289, matching the bounds set just above.
			DrawInitialVolumeMeter();

			// ========== プレイリスト名 ==========
			Label_PlayListName.SetBounds(326, 22, 51, 16);
			Label_PlayListName.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			// ========== 音量スライダー ==========
			TrackBar_Vol.SetBounds(9, 47, 45, 398);
			Label_Vol.SetBounds(10, 29, 22, 12);

			// ========== 時間表示ラベル ==========
			label1.SetBounds(63, 447, 40, 16);
			label1.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			Label_PlayTime.SetBounds(103, 446, 85, 19);
			Label_PlayTime.Font = new Font("MS UI Gothic", 13.8f, FontStyle.Bold);

			label5.SetBounds(208, 448, 62, 16);
			label5.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			Label_LengthTime.SetBounds(270, 446, 85, 19);
			Label_LengthTime.Font = new Font("MS UI Gothic", 13.8f, FontStyle.Bold);

			label6.SetBounds(519, 448, 46, 16);
			label6.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			Label_TotalTime.SetBounds(565, 446, 85, 19);
			Label_TotalTime.Font = new Font("MS UI Gothic", 13.8f, FontStyle.Bold);

			LabelStatus.SetBounds(618, 20, 30, 20);
			LabelStatus.Font = new Font("Yu Gothic UI", 8.25f, FontStyle.Regular);
		}

		/// <summary>
		/// Unlike Small and Medium, most positions here are absolute values beyond 1000 pixels,
		/// such as x 1890 and y 1130. Only the list and seek bar widths come from ClientSize.
		/// </summary>
		private void ApplyLayout_Maximized()
		{
			// ★ 全コントロールを Maximized 用に調整
			label3.SetBounds(10, 60, 40, 30);
			label3.Font = new Font("MS UI Gothic", 12f);
			label4.SetBounds(10, 100, 40, 30);
			label4.Font = new Font("MS UI Gothic", 12f);
			Label_PlayMusic.SetBounds(60, 60, 400, 30);
			Label_PlayMusic.Font = new Font("MS UI Gothic", 13.8f, FontStyle.Bold);
			Label_NextMusic.SetBounds(60, 100, 400, 30);
			Label_NextMusic.Font = new Font("MS UI Gothic", 13.8f, FontStyle.Bold);

			// Select モードボタン
			Button_Open.SetBounds(120, 600, 80, 81);
			// GroupBox_Mode, GroupBox_Fade, label2 and Label_Vol get no new font here, so they
			// keep the font set by the previous layout.
			GroupBox_Mode.SetBounds(220, 610, 200, 70);
			CheckBox_Ready.SetBounds(10, 19, 56, 16);
			CheckBox_Ready.Font = new Font("MS UI Gothic", 12f);
			CheckBox_Repeat.SetBounds(100, 19, 60, 16);
			CheckBox_Repeat.Font = new Font("MS UI Gothic", 12f);
			RadioButton_All.SetBounds(10, 39, 68, 16);
			RadioButton_All.Font = new Font("MS UI Gothic", 12f);
			RadioButton_Single.SetBounds(100, 39, 54, 16);
			RadioButton_Single.Font = new Font("MS UI Gothic", 12f);

			// ★ プレイリストボックス
			ListBox_PlayList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			ListBox_PlayList.Font = new Font("MS UI Gothic", 16f);
			ListBox_PlayList.ItemHeight = 24;
			// The list is 866 pixels tall with 24-pixel rows, so Arrow counts up to 36 whole
			// visible rows, fewer if the client height is smaller.
			ListBox_PlayList.SetBounds(500, 60, this.ClientSize.Width - 535, 866);
			ListBox_PlayList.Invalidate();

			// ★ 再生コントロールボタン
			Button_Play.SetBounds(120, 700, 90, 60);
			Button_Pause.SetBounds(213, 700, 90, 60);
			Button_Stop.SetBounds(306, 700, 90, 60);
			Button_Rew.SetBounds(120, 763, 90, 60);
			Button_Ffw.SetBounds(213, 763, 90, 60);
			Button_FadeIn.SetBounds(306, 763, 90, 60);
			Button_FadeIn.Font = new Font("MV Boli", 13.8f);
			Button_FadeOut.SetBounds(120, 859, 90, 66);
			GroupBox_Fade.SetBounds(313, 858, 90, 70);
			RadioButton_Play.SetBounds(15, 18, 45, 16);
			RadioButton_Play.Font = new Font("MS UI Gothic", 12f);
			RadioButton_Stop.SetBounds(15, 40, 46, 16);
			RadioButton_Stop.Font = new Font("MS UI Gothic", 12f);
			TextBox_Fo.SetBounds(215, 903, 36, 23);
			label2.SetBounds(255, 913, 24, 12);

			// ★ 位置アイコン
			Label_Next.SetBounds(500, 932, 21, 19);
			Label_Next.Font = new Font("MS UI Gothic", 16f, FontStyle.Bold);

			Label_SelNxt.SetBounds(525, 934, 12, 12);
			Label_SelNxt.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			Label_Sel.SetBounds(1060, 934, 44, 15);
			Label_Sel.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			Label_Cul.SetBounds(1102, 932, 21, 19);
			Label_Cul.Font = new Font("MS UI Gothic", 16f, FontStyle.Bold);

			Label_Cnt.SetBounds(1840, 934, 48, 15);
			Label_Cnt.Font = new Font("MS UI Gothic", 12f, FontStyle.Bold);

			// ========== シークトラックバーと WaveformPanel の配置 ==========

			// シークトラックバー
			TrackBar_Time.SetBounds(58, 1080, this.ClientSize.Width - 85, 45);

			// WaveformPanel（TrackBar_Time の直上に配置）
			if (waveformPanel != null)
			{
				// The panel spans y 930 to 1110 and the bar starts at 1080, keeping the same
				// 30-pixel overlap used by the other two layouts.
				waveformPanel.SetBounds(
					TrackBar_Time.Left + 14,
					TrackBar_Time.Top - 150,
					TrackBar_Time.ClientSize.Width - 26,
					180
				);
			}
			// ★ 音量メーター位置調整（Maximized時）
			PictureBox_Vol.SetBounds(1890, 637, 18, 289);
			DrawInitialVolumeMeter();

			// ★ プレイリスト名・音量スライダー
			Label_PlayListName.SetBounds(500, 30, 300, 30);
			Label_PlayListName.Font = new Font("MS UI Gothic", 16f, FontStyle.Bold);
			TrackBar_Vol.SetBounds(9, 200, 50, 800);
			Label_Vol.SetBounds(25, 180, 40, 12);

			// ★ 時間表示ラベル
			label1.SetBounds(62, 1130, 50, 20);
			label1.Font = new Font("MS UI Gothic", 13.8f, FontStyle.Bold);
			Label_PlayTime.SetBounds(110, 1130, 100, 30);
			Label_PlayTime.Font = new Font("MS UI Gothic", 16f, FontStyle.Bold);
			label5.SetBounds(300, 1130, 250, 30);
			label5.Font = new Font("MS UI Gothic", 16f, FontStyle.Bold);
			Label_LengthTime.SetBounds(385, 1130, 200, 30);
			Label_LengthTime.Font = new Font("MS UI Gothic", 16f, FontStyle.Bold);
			label6.SetBounds(1735, 1130, 250, 30);
			label6.Font = new Font("MS UI Gothic", 16f, FontStyle.Bold);
			Label_TotalTime.SetBounds(1800, 1130, 200, 30);
			Label_TotalTime.Font = new Font("MS UI Gothic", 16f, FontStyle.Bold);
			LabelStatus.SetBounds(1850, 20, 57, 33);
			LabelStatus.Font = new Font("Yu Gothic UI", 12f, FontStyle.Regular);

		}
		/// <summary>
		/// Tracks where the user moves the window, so Form1_Shown can put it back there.
		/// </summary>
		private void Form1_LocationChanged(object sender, EventArgs e)
		{
			// While suppressLocationMemory is set, moves are not recorded, so position changes
			// made during that time leave the stored location as it was.
			if (suppressLocationMemory)
				return;

			// ★ Small と Medium のみ記憶
			if (currentSize == FormSizeMode.Small ||
				currentSize == FormSizeMode.Medium)
			{
				// Only positions taken in Small or Medium mode are stored, so the location
				// restored in Form1_Shown always comes from a window of one of those sizes.
				rememberedLocation = this.Location;
			}
		}

	}
}
