/*
 * Recolours the main player window, its two helper windows selectForm and editForm, and the
 * waveform panel for one of five colour themes, chosen by the integer colorThemeMode. ChangeMode
 * first sets the waveform colour and queues a repaint, then runs the one block whose number
 * matches the mode. That block sets, control by control, the menu check marks, background and text
 * colours, button flat styles and border styles. Four playback flags (isPlaying, isPaused,
 * shouldAutoAdvanceOnStop, isFadeOutRequested) and the current text of Label_Vol are read at the
 * moment of the call. The button highlights and the volume colour therefore show the state as it
 * was then, and stay that way until something sets them again.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Mob
{
    public partial class Form1 : Form
    {
                /// <summary>
                /// Applies the theme in colorThemeMode to this window, the helper windows selectForm and
                /// editForm, and the waveform. Values 0 to 4 each select a theme, and each branch
                /// returns when done, so only one branch runs. selectForm and editForm are dereferenced without
                /// a check, so both must exist before any theme from 0 to 4 is applied. A null
                /// waveformPanel only skips the waveform step. Any value outside 0 to 4 changes the
                /// waveform colour and nothing else.
                /// </summary>
                public void ChangeMode()
                {
                    // 波形の描画
                    if (waveformPanel != null)
                    {
                        // Only mode 0 gets a blue waveform. Trace for mode 3: it fails this test
                        // and the next one and reaches the final branch, which also gives Aqua. So
                        // every nonzero mode, including out-of-range values such as 7 or -1, draws
                        // the waveform in Aqua.
                        if (colorThemeMode == 0)
                        {
                            // Blue matches the accent blue that theme 0 later gives label1,
                            // Label_Sel, Label_PlayMusic and Label_Cul on the light system
                            // background.
                            waveformPanel.WaveformColor = Color.Blue;
                        }
                        else if (colorThemeMode == 1 || colorThemeMode == 2)
                        {
                            // Aqua is also the accent colour that the dark themes give their
                            // highlighted labels further down, so the waveform matches them.
                            waveformPanel.WaveformColor = Color.Aqua;
                        }
                        else
                        {
                            waveformPanel.WaveformColor = Color.Aqua;
                        }

                        // Invalidate marks the whole panel for repainting, so the new colour shows
                        // on the next paint even if nothing else causes a redraw. This step runs
                        // before any theme check, so it happens for out-of-range modes too.
                        waveformPanel.Invalidate();
                    }


                    // 0
                    if (colorThemeMode == 0)
                    {
                        // The five theme menu items work as a radio group kept by hand. Each
                        // branch writes all five, with only the item for its own mode checked, so
                        // a switch never leaves two marks. Adding a sixth theme means adding a
                        // line for its item to every branch.
                        NormalNToolStripMenuItem.Checked = true;
                        DarkDToolStripMenuItem.Checked = false;
                        BrownBToolStripMenuItem.Checked = false;
                        MidnightBlueMToolStripMenuItem.Checked = false;
                        DarkGreenGToolStripMenuItem.Checked = false;
                        // Theme 0 uses SystemColors instead of fixed colours, so this window
                        // follows whatever the operating system's colour scheme supplies for
                        // control faces and text.
                        this.BackColor = SystemColors.Control;
                        // The menu strip and each top-level menu item are coloured one by one.
                        // Setting only the strip would leave the items with the colours of the
                        // previous theme, because every theme assigns both.
                        MenuStrip1.BackColor = SystemColors.Control;
                        FileFToolStripMenuItem.BackColor = SystemColors.Control;
                        FileFToolStripMenuItem.ForeColor = SystemColors.ControlText;
                        ListLToolStripMenuItem.BackColor = SystemColors.Control;
                        ListLToolStripMenuItem.ForeColor = SystemColors.ControlText;
                        SetupSToolStripMenuItem.BackColor = SystemColors.Control;
                        SetupSToolStripMenuItem.ForeColor = SystemColors.ControlText;
                        HelpHToolStripMenuItem.BackColor = SystemColors.Control;
                        HelpHToolStripMenuItem.ForeColor = SystemColors.ControlText;
                        // Both trackbars take the window colour in every theme, TrackBar_Vol here
                        // and TrackBar_Time further down, so neither shows a differently coloured
                        // block behind its slider.
                        TrackBar_Vol.BackColor = SystemColors.Control;
                        // Accent scheme: label1, Label_Sel, Label_PlayMusic and Label_Cul are Blue
                        // in theme 0 and Aqua in the dark themes. label6 and Label_Cnt are Magenta
                        // in all five themes. Plain labels use ControlText here and White in the
                        // dark themes.
                        label1.ForeColor = Color.Blue;
                        label2.ForeColor = SystemColors.ControlText;
                        label3.ForeColor = SystemColors.ControlText;
                        label4.ForeColor = SystemColors.ControlText;
                        label6.ForeColor = Color.Magenta;
                        Label_Sel.ForeColor = Color.Blue;
                        Label_PlayMusic.ForeColor = Color.Blue;
                        // The three time labels are plain text, ControlText in this theme and
                        // White in every dark theme.
                        Label_PlayTime.ForeColor = SystemColors.ControlText;
                        Label_LengthTime.ForeColor = SystemColors.ControlText;
                        Label_TotalTime.ForeColor = SystemColors.ControlText;
                        Label_Cul.ForeColor = Color.Blue;
                        Label_Cnt.ForeColor = Color.Magenta;
                        // A group box's ForeColor colours its caption. The check boxes and radio
                        // buttons below are each given a colour of their own as well.
                        GroupBox_Fade.ForeColor = SystemColors.ControlText;
                        GroupBox_Mode.ForeColor = SystemColors.ControlText;
                        CheckBox_Ready.ForeColor = SystemColors.ControlText;
                        CheckBox_Repeat.ForeColor = SystemColors.ControlText;
                        RadioButton_All.ForeColor = SystemColors.ControlText;
                        RadioButton_Single.ForeColor = SystemColors.ControlText;
                        // In theme 0 each transport button gets dark gray text with equal red,
                        // green and blue of 64, plus the Standard style, which keeps the system
                        // 3-D look. The dark themes switch these buttons to White or Black text
                        // and Flat.
                        Button_Open.ForeColor = Color.FromArgb(64, 64, 64);
                        Button_Open.FlatStyle = FlatStyle.Standard;
                        // Play is GreenYellow while isPlaying is true. Otherwise it is
                        // Transparent, which lets the form background show through the button. The
                        // flag is read only here, so if isPlaying changes later the old colour
                        // stays until something sets it again, for example another call to this
                        // method.
                        if (isPlaying)
                        {
                            Button_Play.BackColor = Color.GreenYellow;
                        }
                        else
                        {
                            Button_Play.BackColor = Color.Transparent;
                        }
                        // In this theme the text colour does not depend on the highlight. The dark
                        // themes instead switch to Black text when the button is highlighted.
                        Button_Play.ForeColor = Color.FromArgb(64, 64, 64);
                        Button_Play.FlatStyle = FlatStyle.Standard;
                        // Pause is Coral while isPaused is true and Transparent otherwise. The
                        // colour depends on isPaused alone and not on isPlaying.
                        if (isPaused)
                        {
                            Button_Pause.BackColor = Color.Coral;
                        }
                        else
                        {
                            Button_Pause.BackColor = Color.Transparent;
                        }
                        Button_Pause.ForeColor = Color.FromArgb(64, 64, 64);
                        Button_Pause.FlatStyle = FlatStyle.Standard;
                        // Stop is SkyBlue when shouldAutoAdvanceOnStop is true. The colour follows
                        // that flag alone, not whether playback is stopped.
                        if (shouldAutoAdvanceOnStop)
                        {
                            Button_Stop.BackColor = Color.SkyBlue;
                        }
                        else
                        {
                            Button_Stop.BackColor = Color.Transparent;
                        }
                        Button_Stop.ForeColor = Color.FromArgb(64, 64, 64);
                        Button_Stop.FlatStyle = FlatStyle.Standard;
                        // Rew and Ffw have no state colour. Only their text colour and style are
                        // set here, and no theme assigns their BackColor.
                        Button_Rew.ForeColor = Color.FromArgb(64, 64, 64);
                        Button_Rew.FlatStyle = FlatStyle.Standard;
                        Button_Ffw.ForeColor = Color.FromArgb(64, 64, 64);
                        Button_Ffw.FlatStyle = FlatStyle.Standard;
                        // FadeOut is LightPink while isFadeOutRequested is true. FadeIn has no
                        // highlight, and no theme assigns its BackColor.
                        if (isFadeOutRequested)
                        {
                            Button_FadeOut.BackColor = Color.LightPink;
                        }
                        else
                        {
                            Button_FadeOut.BackColor = Color.Transparent;
                        }
                        // The fade buttons' text and style come after the FadeOut highlight. Each
                        // line sets a separate property, so this order has no effect on the
                        // result.
                        Button_FadeIn.ForeColor = Color.FromArgb(64, 64, 64);
                        Button_FadeIn.FlatStyle = FlatStyle.Standard;
                        Button_FadeOut.ForeColor = Color.FromArgb(64, 64, 64);
                        Button_FadeOut.FlatStyle = FlatStyle.Standard;
                        // In theme 0 this box uses ControlLightLight, while the text boxes in selectForm
                        // and editForm use Window.
                        TextBox_Fo.BackColor = SystemColors.ControlLightLight;
                        // WindowText is the system's matching text colour for a light input
                        // background, so the fade text stays readable under any OS scheme.
                        TextBox_Fo.ForeColor = SystemColors.WindowText;
                        // Text boxes use Fixed3D in theme 0 and FixedSingle in every dark theme.
                        // The same rule holds for the text boxes in selectForm and editForm.
                        TextBox_Fo.BorderStyle = BorderStyle.Fixed3D;
                        TrackBar_Time.BackColor = SystemColors.Control;
                        // In theme 0 the playlist uses the system Window colours, like the list
                        // boxes in both helper windows.
                        ListBox_PlayList.BackColor = SystemColors.Window;
                        ListBox_PlayList.ForeColor = SystemColors.WindowText;
                        // List boxes keep FixedSingle in every theme. Only the text boxes change
                        // border style between themes.
                        ListBox_PlayList.BorderStyle = BorderStyle.FixedSingle;


                        // The volume colour comes from the label's displayed text, by exact string
                        // match and not from a number. "0.0" gives Blue, "∞" gives Red, and any
                        // other text, such as "0.00" or "-3.0", gives Green. Text written to
                        // Label_Vol after this call does not recolour it.
                        if (Label_Vol.Text == "0.0")
                        {
                            Label_Vol.ForeColor = Color.Blue;
                        }
                        else if (Label_Vol.Text == "∞")
                        {
                            Label_Vol.Text = "∞";
                            Label_Vol.ForeColor = Color.Red;
                        }
                        else
                        {
                            // Green covers every text not matched above. The dark themes use
                            // SpringGreen in this place.
                            Label_Vol.ForeColor = Color.Green;
                        }

                        // The file window selectForm is themed along with the main window. It has its own
                        // menu item, path label, text box, list box, open button and status label.
                        selectForm.BackColor = SystemColors.Control;
                        // The helper window's menu strip is coloured separately from its
                        // background, in the same way as the main window's strip.
                        selectForm.MenuStrip1.BackColor = SystemColors.Control;
                        // EditEToolStripMenuItem is the only menu item coloured in this window.
                        selectForm.EditEToolStripMenuItem.BackColor = SystemColors.Control;
                        selectForm.EditEToolStripMenuItem.ForeColor = SystemColors.ControlText;
                        selectForm.Label_Search.ForeColor = SystemColors.ControlText;
                        // TextBox1 uses system Window colours here, and the window colour of the
                        // theme in each dark theme.
                        selectForm.TextBox1.BackColor = SystemColors.Window;
                        selectForm.TextBox1.ForeColor = SystemColors.WindowText;
                        selectForm.TextBox1.BorderStyle = BorderStyle.Fixed3D;
                        selectForm.ListBox1.BackColor = SystemColors.Window;
                        selectForm.ListBox1.ForeColor = SystemColors.WindowText;
                        selectForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;
                        // Button_Add uses Standard here and Popup in the dark themes. Popup
                        // differs from the Flat style that the main window's buttons get there.
                        selectForm.Button_Add.ForeColor = Color.FromArgb(64, 64, 64);
                        selectForm.Button_Add.FlatStyle = FlatStyle.Standard;
                        // Label_Status shares the dark gray button text in this theme and turns
                        // White in the dark themes.
                        selectForm.Label_Status.ForeColor = Color.FromArgb(64, 64, 64);


                        // editForm is themed the same way. Its three list boxes and two search boxes
                        // follow the same colours as the main window's playlist and text box in
                        // the current theme.
                        editForm.BackColor = SystemColors.Control;
                        // As in selectForm, the strip and its single top-level item,
                        // FileFToolStripMenuItem, are coloured one by one.
                        editForm.MenuStrip1.BackColor = SystemColors.Control;
                        editForm.FileFToolStripMenuItem.BackColor = SystemColors.Control;
                        editForm.FileFToolStripMenuItem.ForeColor = SystemColors.ControlText;
                        // All three list boxes get identical settings in every theme, so a change
                        // to one should be made to all three.
                        editForm.ListBox1.BackColor = SystemColors.Window;
                        editForm.ListBox1.ForeColor = SystemColors.WindowText;
                        editForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;
                        editForm.ListBox2.BackColor = SystemColors.Window;
                        editForm.ListBox2.ForeColor = SystemColors.WindowText;
                        editForm.ListBox2.BorderStyle = BorderStyle.FixedSingle;
                        editForm.ListBox3.BackColor = SystemColors.Window;
                        editForm.ListBox3.ForeColor = SystemColors.WindowText;
                        editForm.ListBox3.BorderStyle = BorderStyle.FixedSingle;
                        // Both search boxes follow the text box rule: Window colours and Fixed3D
                        // here, the window colour and FixedSingle in the dark themes.
                        editForm.TextBox_search.BackColor = SystemColors.Window;
                        editForm.TextBox_search.ForeColor = SystemColors.WindowText;
                        editForm.TextBox_search.BorderStyle = BorderStyle.Fixed3D;
                        editForm.TextBox_MusicSearch.BackColor = SystemColors.Window;
                        editForm.TextBox_MusicSearch.ForeColor = SystemColors.WindowText;
                        editForm.TextBox_MusicSearch.BorderStyle = BorderStyle.Fixed3D;
                        // Button_Right and Button_Add follow the same style rule as selectForm's
                        // Button_Add.
                        editForm.Button_Right.ForeColor = Color.FromArgb(64, 64, 64);
                        editForm.Button_Right.FlatStyle = FlatStyle.Standard;
                        editForm.Button_Add.ForeColor = Color.FromArgb(64, 64, 64);
                        editForm.Button_Add.FlatStyle = FlatStyle.Standard;
                        // Both radio buttons take the accent colour, Blue here and Aqua in the
                        // dark themes, matching label1 in the main window.
                        editForm.RadioButton_Resume.ForeColor = Color.Blue;
                        editForm.RadioButton_Clear.ForeColor = Color.Blue;
                                    this.BackColor = SystemColors.Control;
                        // Returning here skips the checks for modes 1 to 4. No branch changes
                        // colorThemeMode, so those checks would fail anyway, but the return ends
                        // the method at once.
                        return;
                    }












                    // 1
                    if (colorThemeMode == 1)
                    {
                        // Only the Dark item is checked. The other four are cleared in the same
                        // way as in every branch.
                        NormalNToolStripMenuItem.Checked = false;
                        DarkDToolStripMenuItem.Checked = true;
                        BrownBToolStripMenuItem.Checked = false;
                        MidnightBlueMToolStripMenuItem.Checked = false;
                        DarkGreenGToolStripMenuItem.Checked = false;
                        // Theme 1 uses pure Black as its base colour. It goes on the window, the
                        // menu strip and its items, both trackbars, the fade text box, and the
                        // backgrounds and text boxes of both helper windows, with White text
                        // throughout.
                        this.BackColor = Color.Black;
                        MenuStrip1.BackColor = Color.Black;
                        FileFToolStripMenuItem.BackColor = Color.Black;
                        FileFToolStripMenuItem.ForeColor = Color.White;
                        ListLToolStripMenuItem.BackColor = Color.Black;
                        ListLToolStripMenuItem.ForeColor = Color.White;
                        SetupSToolStripMenuItem.BackColor = Color.Black;
                        SetupSToolStripMenuItem.ForeColor = Color.White;
                        HelpHToolStripMenuItem.BackColor = Color.Black;
                        HelpHToolStripMenuItem.ForeColor = Color.White;
                        // The volume trackbar takes the base colour, as in every theme.
                        TrackBar_Vol.BackColor = Color.Black;
                        // Dark-theme accents are Aqua in place of theme 0's Blue. label6 and
                        // Label_Cnt stay Magenta.
                        label1.ForeColor = Color.Aqua;
                        label2.ForeColor = Color.White;
                        label3.ForeColor = Color.White;
                        label4.ForeColor = Color.White;
                        label6.ForeColor = Color.Magenta;
                        Label_Sel.ForeColor = Color.Aqua;
                        Label_PlayTime.ForeColor = Color.White;
                        Label_LengthTime.ForeColor = Color.White;
                        Label_TotalTime.ForeColor = Color.White;
                        Label_Cul.ForeColor = Color.Aqua;
                        Label_Cnt.ForeColor = Color.Magenta;
                        Label_PlayMusic.ForeColor = Color.Aqua;
                        GroupBox_Fade.ForeColor = Color.White;
                        GroupBox_Mode.ForeColor = Color.White;
                        CheckBox_Ready.ForeColor = Color.White;
                        CheckBox_Repeat.ForeColor = Color.White;
                        RadioButton_All.ForeColor = Color.White;
                        RadioButton_Single.ForeColor = Color.White;
                        // Open gets White text and Flat style. It has no state colour and no
                        // highlight check.
                        Button_Open.ForeColor = Color.White;
                        Button_Open.FlatStyle = FlatStyle.Flat;
                        // Dark-theme highlight rule: a highlighted button gets Black text on its
                        // light highlight colour, and an unhighlighted one gets White text on
                        // Transparent. Example: with isPlaying true and isPaused false, Play is
                        // Black on GreenYellow and Pause is White over the black window.
                        if (isPlaying)
                        {
                            Button_Play.BackColor = Color.GreenYellow;
                            Button_Play.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Play.BackColor = Color.Transparent;
                            Button_Play.ForeColor = Color.White;
                        }
                        // Flat removes the system 3-D border, so the buttons sit flat on the dark
                        // background. The style is set after the colour check and applies in
                        // either state.
                        Button_Play.FlatStyle = FlatStyle.Flat;
                        if (isPaused)
                        {
                            Button_Pause.BackColor = Color.Coral;
                            Button_Pause.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Pause.BackColor = Color.Transparent;
                            Button_Pause.ForeColor = Color.White;
                        }
                        Button_Pause.FlatStyle = FlatStyle.Flat;
                        // The Stop highlight again follows shouldAutoAdvanceOnStop. Its text
                        // colour flips with the highlight, like Play and Pause.
                        if (shouldAutoAdvanceOnStop)
                        {
                            Button_Stop.BackColor = Color.SkyBlue;
                            Button_Stop.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Stop.BackColor = Color.Transparent;
                            Button_Stop.ForeColor = Color.White;
                        }
                        Button_Stop.FlatStyle = FlatStyle.Flat;
                        // Rew and Ffw only change text colour and style. Their backgrounds are not
                        // set in this theme either.
                        Button_Rew.ForeColor = Color.White;
                        Button_Rew.FlatStyle = FlatStyle.Flat;
                        Button_Ffw.ForeColor = Color.White;
                        Button_Ffw.FlatStyle = FlatStyle.Flat;
                        // The FadeOut highlight works as in theme 0, with the dark-theme text flip
                        // added.
                        if (isFadeOutRequested)
                        {
                            Button_FadeOut.BackColor = Color.LightPink;
                            Button_FadeOut.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_FadeOut.BackColor = Color.Transparent;
                            Button_FadeOut.ForeColor = Color.White;
                        }
                        Button_FadeIn.ForeColor = Color.White;
                        Button_FadeIn.FlatStyle = FlatStyle.Flat;
                        Button_FadeOut.FlatStyle = FlatStyle.Flat;
                        // In each dark theme the fade text box takes the base colour with White
                        // text and a FixedSingle border, so it blends into the window and keeps
                        // only a thin outline.
                        TextBox_Fo.BackColor = Color.Black;
                        TextBox_Fo.ForeColor = Color.White;
                        TextBox_Fo.BorderStyle = BorderStyle.FixedSingle;
                        // The time trackbar takes the base colour, like TrackBar_Vol.
                        TrackBar_Time.BackColor = Color.Black;
                        // In every dark theme the playlist uses a fixed dark navy, RGB (0, 0, 64),
                        // a quarter-strength blue, whatever the window colour is. The list boxes
                        // in selectForm and editForm use the same value.
                        ListBox_PlayList.BackColor = Color.FromArgb(0, 0, 64);
                        // White text keeps the playlist entries readable on the navy background.
                        ListBox_PlayList.ForeColor = Color.White;
                        ListBox_PlayList.BorderStyle = BorderStyle.FixedSingle;


                        // Same string rules as theme 0: Aqua for "0.0", Red for "∞", SpringGreen
                        // for anything else. Aqua and SpringGreen take the place of Blue and
                        // Green.
                        if (Label_Vol.Text == "0.0")
                        {
                            Label_Vol.ForeColor = Color.Aqua;
                        }
                        else if (Label_Vol.Text == "∞")
                        {
                            Label_Vol.Text = "∞";
                            Label_Vol.ForeColor = Color.Red;
                        }
                        else
                        {
                            Label_Vol.ForeColor = Color.SpringGreen;
                        }

                        // selectForm takes the same base colour as the main window, so both
                        // windows match after the switch.
                        selectForm.BackColor = Color.Black;
                        selectForm.MenuStrip1.BackColor = Color.Black;
                        selectForm.EditEToolStripMenuItem.BackColor = Color.Black;
                        selectForm.EditEToolStripMenuItem.ForeColor = Color.White;
                        selectForm.Label_Search.ForeColor = Color.White;
                        selectForm.TextBox1.BackColor = Color.Black;
                        selectForm.TextBox1.ForeColor = Color.White;
                        selectForm.TextBox1.BorderStyle = BorderStyle.FixedSingle;
                        // The file list uses the same navy as the main playlist, not the black of
                        // this window.
                        selectForm.ListBox1.BackColor = Color.FromArgb(0, 0, 64);
                        selectForm.ListBox1.ForeColor = Color.White;
                        selectForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;
                        selectForm.Button_Add.ForeColor = Color.White;
                        // Popup draws flat until the pointer moves over the button, then raised.
                        // The helper windows' buttons use it in every dark theme.
                        selectForm.Button_Add.FlatStyle = FlatStyle.Popup;
                        selectForm.Label_Status.ForeColor = Color.White;


                        // editForm gets the same base colour, strip and menu item colours as
                        // selectForm.
                        editForm.BackColor = Color.Black;
                        editForm.MenuStrip1.BackColor = Color.Black;
                        editForm.FileFToolStripMenuItem.BackColor = Color.Black;
                        editForm.FileFToolStripMenuItem.ForeColor = Color.White;
                        // All three list boxes are navy with White text, matching the playlist.
                        editForm.ListBox1.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox1.ForeColor = Color.White;
                        editForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;
                        editForm.ListBox2.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox2.ForeColor = Color.White;
                        editForm.ListBox2.BorderStyle = BorderStyle.FixedSingle;
                        editForm.ListBox3.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox3.ForeColor = Color.White;
                        editForm.ListBox3.BorderStyle = BorderStyle.FixedSingle;
                        // The search boxes take the base colour and a FixedSingle border, like
                        // TextBox_Fo in the main window.
                        editForm.TextBox_search.BackColor = Color.Black;
                        editForm.TextBox_search.ForeColor = Color.White;
                        editForm.TextBox_search.BorderStyle = BorderStyle.FixedSingle;
                        editForm.TextBox_MusicSearch.BackColor = Color.Black;
                        editForm.TextBox_MusicSearch.ForeColor = Color.White;
                        editForm.TextBox_MusicSearch.BorderStyle = BorderStyle.FixedSingle;
                        // Both editForm buttons use White text and Popup, like selectForm's
                        // Button_Add.
                        editForm.Button_Right.ForeColor = Color.White;
                        editForm.Button_Right.FlatStyle = FlatStyle.Popup;
                        editForm.Button_Add.ForeColor = Color.White;
                        editForm.Button_Add.FlatStyle = FlatStyle.Popup;
                        // The radio buttons take the dark-theme accent Aqua.
                        editForm.RadioButton_Resume.ForeColor = Color.Aqua;
                        editForm.RadioButton_Clear.ForeColor = Color.Aqua;
                        // Ends the method so that no later branch runs for mode 1.
                        return;
                    }









                    // 2
                    if (colorThemeMode == 2)
                    {
                        // Only the Brown item is checked.
                        NormalNToolStripMenuItem.Checked = false;
                        DarkDToolStripMenuItem.Checked = false;
                        BrownBToolStripMenuItem.Checked = true;
                        MidnightBlueMToolStripMenuItem.Checked = false;
                        DarkGreenGToolStripMenuItem.Checked = false;
                        // Theme 2 uses SaddleBrown as its base colour. Every other choice matches
                        // theme 1: White text, Aqua accents, the navy lists and the same button
                        // rules.
                        this.BackColor = Color.SaddleBrown;
                        MenuStrip1.BackColor = Color.SaddleBrown;
                        FileFToolStripMenuItem.BackColor = Color.SaddleBrown;
                        FileFToolStripMenuItem.ForeColor = Color.White;
                        ListLToolStripMenuItem.BackColor = Color.SaddleBrown;
                        ListLToolStripMenuItem.ForeColor = Color.White;
                        SetupSToolStripMenuItem.BackColor = Color.SaddleBrown;
                        SetupSToolStripMenuItem.ForeColor = Color.White;
                        HelpHToolStripMenuItem.BackColor = Color.SaddleBrown;
                        HelpHToolStripMenuItem.ForeColor = Color.White;
                        TrackBar_Vol.BackColor = Color.SaddleBrown;
                        label1.ForeColor = Color.Aqua;
                        label2.ForeColor = Color.White;
                        label3.ForeColor = Color.White;
                        label4.ForeColor = Color.White;
                        label6.ForeColor = Color.Magenta;
                        // These labels are assigned in a different order than in theme 1, but with
                        // the same values. Each line sets its own control, so order does not
                        // matter.
                        Label_PlayMusic.ForeColor = Color.Aqua;
                        Label_PlayTime.ForeColor = Color.White;
                        Label_LengthTime.ForeColor = Color.White;
                        Label_TotalTime.ForeColor = Color.White;
                        Label_Cul.ForeColor = Color.Aqua;
                        Label_Sel.ForeColor = Color.Aqua;
                        GroupBox_Fade.ForeColor = Color.White;
                        GroupBox_Mode.ForeColor = Color.White;
                        CheckBox_Ready.ForeColor = Color.White;
                        CheckBox_Repeat.ForeColor = Color.White;
                        RadioButton_All.ForeColor = Color.White;
                        RadioButton_Single.ForeColor = Color.White;
                        // Open, Rew, Ffw and FadeIn get White text and Flat, as in theme 1.
                        Button_Open.ForeColor = Color.White;
                        Button_Open.FlatStyle = FlatStyle.Flat;
                        // Play, Pause, Stop and FadeOut follow the dark-theme highlight rule from
                        // their four flags.
                        if (isPlaying)
                        {
                            Button_Play.BackColor = Color.GreenYellow;
                            Button_Play.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Play.BackColor = Color.Transparent;
                            Button_Play.ForeColor = Color.White;
                        }
                        Button_Play.FlatStyle = FlatStyle.Flat;
                        if (isPaused)
                        {
                            Button_Pause.BackColor = Color.Coral;
                            Button_Pause.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Pause.BackColor = Color.Transparent;
                            Button_Pause.ForeColor = Color.White;
                        }
                        Button_Pause.FlatStyle = FlatStyle.Flat;
                        if (shouldAutoAdvanceOnStop)
                        {
                            Button_Stop.BackColor = Color.SkyBlue;
                            Button_Stop.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Stop.BackColor = Color.Transparent;
                            Button_Stop.ForeColor = Color.White;
                        }
                        Button_Stop.FlatStyle = FlatStyle.Flat;
                        Button_Rew.ForeColor = Color.White;
                        Button_Rew.FlatStyle = FlatStyle.Flat;
                        Button_Ffw.ForeColor = Color.White;
                        Button_Ffw.FlatStyle = FlatStyle.Flat;
                        // FadeOut gets its highlight colour from isFadeOutRequested, with the text
                        // flipped to Black when highlighted.
                        if (isFadeOutRequested)
                        {
                            Button_FadeOut.BackColor = Color.LightPink;
                            Button_FadeOut.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_FadeOut.BackColor = Color.Transparent;
                            Button_FadeOut.ForeColor = Color.White;
                        }
                        Button_FadeOut.FlatStyle = FlatStyle.Flat;
                        // FadeIn's style and colour come in the opposite order to theme 1. They
                        // are separate properties, so the result is the same.
                        Button_FadeIn.FlatStyle = FlatStyle.Flat;
                        Button_FadeIn.ForeColor = Color.White;
                        // The fade text box takes the brown base colour so it blends with the
                        // window.
                        TextBox_Fo.BackColor = Color.SaddleBrown;
                        TextBox_Fo.ForeColor = Color.White;
                        TextBox_Fo.BorderStyle = BorderStyle.FixedSingle;
                        // Label_Cnt is set here, later than in the other branches, but still gets
                        // the Magenta used in all themes.
                        Label_Cnt.ForeColor = Color.Magenta;
                        TrackBar_Time.BackColor = Color.SaddleBrown;
                        // The playlist stays navy in this brown theme, as in every dark theme.
                        ListBox_PlayList.BackColor = Color.FromArgb(0, 0, 64);
                        ListBox_PlayList.ForeColor = Color.White;
                        ListBox_PlayList.BorderStyle = BorderStyle.FixedSingle;


                        // Same volume string rules as theme 1.
                        if (Label_Vol.Text == "0.0")
                        {
                            Label_Vol.ForeColor = Color.Aqua;
                        }
                        else if (Label_Vol.Text == "∞")
                        {
                            Label_Vol.Text = "∞";
                            Label_Vol.ForeColor = Color.Red;
                        }
                        else
                        {
                            Label_Vol.ForeColor = Color.SpringGreen;
                        }

                        // selectForm takes the brown base colour, including its text box.
                        selectForm.BackColor = Color.SaddleBrown;
                        selectForm.MenuStrip1.BackColor = Color.SaddleBrown;
                        selectForm.EditEToolStripMenuItem.BackColor = Color.SaddleBrown;
                        selectForm.EditEToolStripMenuItem.ForeColor = Color.White;
                        selectForm.Label_Search.ForeColor = Color.White;
                        selectForm.TextBox1.BackColor = Color.SaddleBrown;
                        selectForm.TextBox1.ForeColor = Color.White;
                        selectForm.TextBox1.BorderStyle = BorderStyle.FixedSingle;
                        // The file list is navy here too, not brown.
                        selectForm.ListBox1.BackColor = Color.FromArgb(0, 0, 64);
                        selectForm.ListBox1.ForeColor = Color.White;
                        selectForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;
                        selectForm.Button_Add.ForeColor = Color.White;
                        selectForm.Button_Add.FlatStyle = FlatStyle.Popup;
                        selectForm.Label_Status.ForeColor = Color.White;


                        // editForm gets the brown base colour for its background, strip and menu
                        // item.
                        editForm.BackColor = Color.SaddleBrown;
                        editForm.MenuStrip1.BackColor = Color.SaddleBrown;
                        editForm.FileFToolStripMenuItem.BackColor = Color.SaddleBrown;
                        editForm.FileFToolStripMenuItem.ForeColor = Color.White;
                        editForm.ListBox1.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox1.ForeColor = Color.White;
                        editForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;
                        editForm.ListBox2.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox2.ForeColor = Color.White;
                        editForm.ListBox2.BorderStyle = BorderStyle.FixedSingle;
                        editForm.ListBox3.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox3.ForeColor = Color.White;
                        editForm.ListBox3.BorderStyle = BorderStyle.FixedSingle;
                        // Both search boxes take the brown base colour with a FixedSingle border.
                        editForm.TextBox_search.BackColor = Color.SaddleBrown;
                        editForm.TextBox_search.ForeColor = Color.White;
                        editForm.TextBox_search.BorderStyle = BorderStyle.FixedSingle;
                        editForm.TextBox_MusicSearch.BackColor = Color.SaddleBrown;
                        editForm.TextBox_MusicSearch.ForeColor = Color.White;
                        editForm.TextBox_MusicSearch.BorderStyle = BorderStyle.FixedSingle;
                        editForm.Button_Right.ForeColor = Color.White;
                        editForm.Button_Right.FlatStyle = FlatStyle.Popup;
                        editForm.Button_Add.ForeColor = Color.White;
                        editForm.Button_Add.FlatStyle = FlatStyle.Popup;
                        // The radio buttons are Aqua, as in every dark theme.
                        editForm.RadioButton_Resume.ForeColor = Color.Aqua;
                        editForm.RadioButton_Clear.ForeColor = Color.Aqua;
                        // Ends the method for mode 2.
                        return;
                    }










                    // 3
                    if (colorThemeMode == 3)
                    {
                        // Only the Midnight Blue item is checked.
                        NormalNToolStripMenuItem.Checked = false;
                        DarkDToolStripMenuItem.Checked = false;
                        BrownBToolStripMenuItem.Checked = false;
                        MidnightBlueMToolStripMenuItem.Checked = true;
                        DarkGreenGToolStripMenuItem.Checked = false;
                        // Theme 3 uses MidnightBlue as its base colour, with the same text, accent
                        // and list choices as themes 1 and 2.
                        this.BackColor = Color.MidnightBlue;
                        MenuStrip1.BackColor = Color.MidnightBlue;
                        FileFToolStripMenuItem.BackColor = Color.MidnightBlue;
                        FileFToolStripMenuItem.ForeColor = Color.White;
                        ListLToolStripMenuItem.BackColor = Color.MidnightBlue;
                        ListLToolStripMenuItem.ForeColor = Color.White;
                        SetupSToolStripMenuItem.BackColor = Color.MidnightBlue;
                        SetupSToolStripMenuItem.ForeColor = Color.White;
                        HelpHToolStripMenuItem.BackColor = Color.MidnightBlue;
                        HelpHToolStripMenuItem.ForeColor = Color.White;
                        TrackBar_Vol.BackColor = Color.MidnightBlue;
                        label1.ForeColor = Color.Aqua;
                        label2.ForeColor = Color.White;
                        label3.ForeColor = Color.White;
                        label4.ForeColor = Color.White;
                        label6.ForeColor = Color.Magenta;
                        Label_PlayTime.ForeColor = Color.White;
                        Label_LengthTime.ForeColor = Color.White;
                        Label_TotalTime.ForeColor = Color.White;
                        Label_Cul.ForeColor = Color.Aqua;
                        Label_Cnt.ForeColor = Color.Magenta;
                        Label_Sel.ForeColor = Color.Aqua;
                        Label_PlayMusic.ForeColor = Color.Aqua;
                        GroupBox_Fade.ForeColor = Color.White;
                        GroupBox_Mode.ForeColor = Color.White;
                        CheckBox_Ready.ForeColor = Color.White;
                        CheckBox_Repeat.ForeColor = Color.White;
                        RadioButton_All.ForeColor = Color.White;
                        RadioButton_Single.ForeColor = Color.White;
                        // In this theme Open also gets an explicit Black background. The other
                        // themes set only its text and style.
                        Button_Open.BackColor = Color.Black;
                        Button_Open.ForeColor = Color.White;
                        Button_Open.FlatStyle = FlatStyle.Flat;
                        // The same dark-theme highlight rule applies to Play, Pause, Stop and
                        // FadeOut.
                        if (isPlaying)
                        {
                            Button_Play.BackColor = Color.GreenYellow;
                            Button_Play.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Play.BackColor = Color.Transparent;
                            Button_Play.ForeColor = Color.White;
                        }
                        Button_Play.FlatStyle = FlatStyle.Flat;
                        if (isPaused)
                        {
                            Button_Pause.BackColor = Color.Coral;
                            Button_Pause.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Pause.BackColor = Color.Transparent;
                            Button_Pause.ForeColor = Color.White;
                        }
                        Button_Pause.FlatStyle = FlatStyle.Flat;
                        // Stop is SkyBlue only when shouldAutoAdvanceOnStop is true.
                        if (shouldAutoAdvanceOnStop)
                        {
                            Button_Stop.BackColor = Color.SkyBlue;
                            Button_Stop.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Stop.BackColor = Color.Transparent;
                            Button_Stop.ForeColor = Color.White;
                        }
                        Button_Stop.FlatStyle = FlatStyle.Flat;
                        Button_Rew.ForeColor = Color.White;
                        Button_Rew.FlatStyle = FlatStyle.Flat;
                        Button_Ffw.ForeColor = Color.White;
                        Button_Ffw.FlatStyle = FlatStyle.Flat;
                        // FadeOut is LightPink only when isFadeOutRequested is true.
                        if (isFadeOutRequested)
                        {
                            Button_FadeOut.BackColor = Color.LightPink;
                            Button_FadeOut.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_FadeOut.BackColor = Color.Transparent;
                            Button_FadeOut.ForeColor = Color.White;
                        }
                        Button_FadeOut.FlatStyle = FlatStyle.Flat;
                        Button_FadeIn.ForeColor = Color.White;
                        Button_FadeIn.FlatStyle = FlatStyle.Flat;
                        // The fade text box takes the MidnightBlue base colour.
                        TextBox_Fo.BackColor = Color.MidnightBlue;
                        TextBox_Fo.ForeColor = Color.White;
                        TextBox_Fo.BorderStyle = BorderStyle.FixedSingle;
                        // The time trackbar takes the base colour.
                        TrackBar_Time.BackColor = Color.MidnightBlue;
                        // The navy playlist is close to the MidnightBlue window in this theme, but
                        // it is still the fixed navy shared by every dark theme.
                        ListBox_PlayList.BackColor = Color.FromArgb(0, 0, 64);
                        ListBox_PlayList.ForeColor = Color.White;
                        ListBox_PlayList.BorderStyle = BorderStyle.FixedSingle;


                        // The volume label uses the same string rules as the other dark themes.
                        if (Label_Vol.Text == "0.0")
                        {
                            Label_Vol.ForeColor = Color.Aqua;
                        }
                        else if (Label_Vol.Text == "∞")
                        {
                            Label_Vol.Text = "∞";
                            Label_Vol.ForeColor = Color.Red;
                        }
                        else
                        {
                            Label_Vol.ForeColor = Color.SpringGreen;
                        }

                        // selectForm's background, strip, menu item and text box take
                        // MidnightBlue.
                        selectForm.BackColor = Color.MidnightBlue;
                        selectForm.MenuStrip1.BackColor = Color.MidnightBlue;
                        selectForm.EditEToolStripMenuItem.BackColor = Color.MidnightBlue;
                        selectForm.EditEToolStripMenuItem.ForeColor = Color.White;
                        selectForm.Label_Search.ForeColor = Color.White;
                        selectForm.TextBox1.BackColor = Color.MidnightBlue;
                        selectForm.TextBox1.ForeColor = Color.White;
                        selectForm.TextBox1.BorderStyle = BorderStyle.FixedSingle;
                        // The file list keeps the shared navy.
                        selectForm.ListBox1.BackColor = Color.FromArgb(0, 0, 64);
                        selectForm.ListBox1.ForeColor = Color.White;
                        selectForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;
                        selectForm.Button_Add.ForeColor = Color.White;
                        selectForm.Button_Add.FlatStyle = FlatStyle.Popup;
                        selectForm.Label_Status.ForeColor = Color.White;


                        // editForm's background, strip and menu item take MidnightBlue.
                        editForm.BackColor = Color.MidnightBlue;
                        editForm.MenuStrip1.BackColor = Color.MidnightBlue;
                        editForm.FileFToolStripMenuItem.BackColor = Color.MidnightBlue;
                        editForm.FileFToolStripMenuItem.ForeColor = Color.White;
                        editForm.ListBox1.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox1.ForeColor = Color.White;
                        editForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;
                        editForm.ListBox2.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox2.ForeColor = Color.White;
                        editForm.ListBox2.BorderStyle = BorderStyle.FixedSingle;
                        editForm.ListBox3.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox3.ForeColor = Color.White;
                        editForm.ListBox3.BorderStyle = BorderStyle.FixedSingle;
                        // Both search boxes take MidnightBlue with FixedSingle.
                        editForm.TextBox_search.BackColor = Color.MidnightBlue;
                        editForm.TextBox_search.ForeColor = Color.White;
                        editForm.TextBox_search.BorderStyle = BorderStyle.FixedSingle;
                        editForm.TextBox_MusicSearch.BackColor = Color.MidnightBlue;
                        editForm.TextBox_MusicSearch.ForeColor = Color.White;
                        editForm.TextBox_MusicSearch.BorderStyle = BorderStyle.FixedSingle;
                        editForm.Button_Right.ForeColor = Color.White;
                        editForm.Button_Right.FlatStyle = FlatStyle.Popup;
                        editForm.Button_Add.ForeColor = Color.White;
                        editForm.Button_Add.FlatStyle = FlatStyle.Popup;
                        // The radio buttons are Aqua.
                        editForm.RadioButton_Resume.ForeColor = Color.Aqua;
                        editForm.RadioButton_Clear.ForeColor = Color.Aqua;
                        // Ends the method for mode 3.
                        return;
                    }












                    // 4
                    if (colorThemeMode == 4)
                    {
                        // Only the Dark Green item is checked.
                        NormalNToolStripMenuItem.Checked = false;
                        DarkDToolStripMenuItem.Checked = false;
                        BrownBToolStripMenuItem.Checked = false;
                        MidnightBlueMToolStripMenuItem.Checked = false;
                        DarkGreenGToolStripMenuItem.Checked = true;
                        // Theme 4 uses DarkSlateGray as its base colour, with the same text,
                        // accent, list and button choices as the other dark themes.
                        this.BackColor = Color.DarkSlateGray;
                        MenuStrip1.BackColor = Color.DarkSlateGray;
                        FileFToolStripMenuItem.BackColor = Color.DarkSlateGray;
                        FileFToolStripMenuItem.ForeColor = Color.White;
                        ListLToolStripMenuItem.BackColor = Color.DarkSlateGray;
                        ListLToolStripMenuItem.ForeColor = Color.White;
                        SetupSToolStripMenuItem.BackColor = Color.DarkSlateGray;
                        SetupSToolStripMenuItem.ForeColor = Color.White;
                        HelpHToolStripMenuItem.BackColor = Color.DarkSlateGray;
                        HelpHToolStripMenuItem.ForeColor = Color.White;
                        TrackBar_Vol.BackColor = Color.DarkSlateGray;
                        label1.ForeColor = Color.Aqua;
                        label2.ForeColor = Color.White;
                        label3.ForeColor = Color.White;
                        label4.ForeColor = Color.White;
                        label6.ForeColor = Color.Magenta;
                        Label_PlayMusic.ForeColor = Color.Aqua;
                        Label_Sel.ForeColor = Color.Aqua;
                        // Label_Cnt stays Magenta, as in every theme.
                        Label_Cnt.ForeColor = Color.Magenta;
                        Label_PlayTime.ForeColor = Color.White;
                        Label_LengthTime.ForeColor = Color.White;
                        Label_TotalTime.ForeColor = Color.White;
                        Label_Cul.ForeColor = Color.Aqua;
                        GroupBox_Fade.ForeColor = Color.White;
                        GroupBox_Mode.ForeColor = Color.White;
                        CheckBox_Ready.ForeColor = Color.White;
                        CheckBox_Repeat.ForeColor = Color.White;
                        RadioButton_All.ForeColor = Color.White;
                        RadioButton_Single.ForeColor = Color.White;
                        // Open gets White text and Flat, with no background set, as in themes 1
                        // and 2.
                        Button_Open.ForeColor = Color.White;
                        Button_Open.FlatStyle = FlatStyle.Flat;
                        // The same four flags drive the same highlight colours, with Black text on
                        // a highlight and White text otherwise.
                        if (isPlaying)
                        {
                            Button_Play.BackColor = Color.GreenYellow;
                            Button_Play.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Play.BackColor = Color.Transparent;
                            Button_Play.ForeColor = Color.White;
                        }
                        Button_Play.FlatStyle = FlatStyle.Flat;
                        if (isPaused)
                        {
                            Button_Pause.BackColor = Color.Coral;
                            Button_Pause.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Pause.BackColor = Color.Transparent;
                            Button_Pause.ForeColor = Color.White;
                        }
                        Button_Pause.FlatStyle = FlatStyle.Flat;
                        // The Stop highlight follows shouldAutoAdvanceOnStop.
                        if (shouldAutoAdvanceOnStop)
                        {
                            Button_Stop.BackColor = Color.SkyBlue;
                            Button_Stop.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_Stop.BackColor = Color.Transparent;
                            Button_Stop.ForeColor = Color.White;
                        }
                        Button_Stop.FlatStyle = FlatStyle.Flat;
                        Button_Rew.ForeColor = Color.White;
                        Button_Rew.FlatStyle = FlatStyle.Flat;
                        Button_Ffw.ForeColor = Color.White;
                        Button_Ffw.FlatStyle = FlatStyle.Flat;
                        // The FadeOut highlight follows isFadeOutRequested.
                        if (isFadeOutRequested)
                        {
                            Button_FadeOut.BackColor = Color.LightPink;
                            Button_FadeOut.ForeColor = Color.Black;
                        }
                        else
                        {
                            Button_FadeOut.BackColor = Color.Transparent;
                            Button_FadeOut.ForeColor = Color.White;
                        }
                        Button_FadeOut.FlatStyle = FlatStyle.Flat;
                        Button_FadeIn.ForeColor = Color.White;
                        Button_FadeIn.FlatStyle = FlatStyle.Flat;
                        // The fade text box takes the DarkSlateGray base colour with a FixedSingle
                        // border.
                        TextBox_Fo.BackColor = Color.DarkSlateGray;
                        TextBox_Fo.ForeColor = Color.White;
                        TextBox_Fo.BorderStyle = BorderStyle.FixedSingle;
                        // The time trackbar takes the base colour.
                        TrackBar_Time.BackColor = Color.DarkSlateGray;

                        // This playlist block is identical in all four dark themes. To change the
                        // navy for one theme, change it here and also for that theme's helper list
                        // boxes, or the lists will stop matching.
                        ListBox_PlayList.BackColor = Color.FromArgb(0, 0, 64);
                        ListBox_PlayList.ForeColor = Color.White;
                        ListBox_PlayList.BorderStyle = BorderStyle.FixedSingle;


                        // The volume label uses the same string rules as the other dark themes.
                        if (Label_Vol.Text == "0.0")
                        {
                            Label_Vol.ForeColor = Color.Aqua;
                        }
                        else if (Label_Vol.Text == "∞")
                        {
                            Label_Vol.Text = "∞";
                            Label_Vol.ForeColor = Color.Red;
                        }
                        else
                        {
                            Label_Vol.ForeColor = Color.SpringGreen;
                        }

                        // selectForm takes DarkSlateGray for its background, strip, menu item and
                        // text box.
                        selectForm.BackColor = Color.DarkSlateGray;
                        selectForm.MenuStrip1.BackColor = Color.DarkSlateGray;
                        selectForm.EditEToolStripMenuItem.BackColor = Color.DarkSlateGray;
                        selectForm.EditEToolStripMenuItem.ForeColor = Color.White;
                        selectForm.Label_Search.ForeColor = Color.White;
                        selectForm.TextBox1.BackColor = Color.DarkSlateGray;
                        selectForm.TextBox1.ForeColor = Color.White;
                        selectForm.TextBox1.BorderStyle = BorderStyle.FixedSingle;

                        // The file list keeps the shared navy.
                        selectForm.ListBox1.BackColor = Color.FromArgb(0, 0, 64);
                        selectForm.ListBox1.ForeColor = Color.White;
                        selectForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;

                        selectForm.Button_Add.ForeColor = Color.White;
                        selectForm.Button_Add.FlatStyle = FlatStyle.Popup;
                        selectForm.Label_Status.ForeColor = Color.White;


                        // editForm takes DarkSlateGray for its background, strip and menu item.
                        editForm.BackColor = Color.DarkSlateGray;
                        editForm.MenuStrip1.BackColor = Color.DarkSlateGray;
                        editForm.FileFToolStripMenuItem.BackColor = Color.DarkSlateGray;
                        editForm.FileFToolStripMenuItem.ForeColor = Color.White;

                        // All three list boxes get the navy and White text.
                        editForm.ListBox1.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox1.ForeColor = Color.White;
                        editForm.ListBox1.BorderStyle = BorderStyle.FixedSingle;

                        editForm.ListBox2.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox2.ForeColor = Color.White;
                        editForm.ListBox2.BorderStyle = BorderStyle.FixedSingle;

                        editForm.ListBox3.BackColor = Color.FromArgb(0, 0, 64);
                        editForm.ListBox3.ForeColor = Color.White;
                        editForm.ListBox3.BorderStyle = BorderStyle.FixedSingle;

                        // Both search boxes take DarkSlateGray with a FixedSingle border.
                        editForm.TextBox_search.BackColor = Color.DarkSlateGray;
                        editForm.TextBox_search.ForeColor = Color.White;
                        editForm.TextBox_search.BorderStyle = BorderStyle.FixedSingle;
                        editForm.TextBox_MusicSearch.BackColor = Color.DarkSlateGray;
                        editForm.TextBox_MusicSearch.ForeColor = Color.White;
                        editForm.TextBox_MusicSearch.BorderStyle = BorderStyle.FixedSingle;

                        // Both buttons use White text and Popup.
                        editForm.Button_Right.ForeColor = Color.White;
                        editForm.Button_Right.FlatStyle = FlatStyle.Popup;
                        editForm.Button_Add.ForeColor = Color.White;
                        editForm.Button_Add.FlatStyle = FlatStyle.Popup;

                        // The radio buttons get the Aqua accent. This block has no return, but it
                        // is the last code in the method, so control leaves right after it.
                        editForm.RadioButton_Resume.ForeColor = Color.Aqua;
                        editForm.RadioButton_Clear.ForeColor = Color.Aqua;
                    }
                }
    }
}
