namespace Mob.Tests;

public class PlaybackTests : AppTest
{
    // J17 + J1: a playlist opened from the File menu plays to its end and goes on to the next song.
    [Fact]
    public void PlaysToTheEndAndGoesOnToTheNextSong()
    {
        Song("a.wav", 1.0);
        Song("b.wav", 1.0);
        Ui.Files.Enqueue(PlaylistFile("list.txt", "a.wav", "b.wav"));
        Start();
        Menu(fm, "EXOpenOToolStripMenuItem");
        Ui.WaitUntil(() => fm.ListBox_PlayList.Items.Count == 2);

        Click(fm, "Button_Play");
        Ui.WaitUntil(() => fm.Label_PlayMusic.Text == "a.wav");
        Ui.WaitUntil(() => fm.Label_PlayMusic.Text == "b.wav", 5000);
        Assert.True(Ui.Run(() => Get<bool>(fm, "isPlaying")));
        Assert.Empty(Ui.Errors);
    }
}
