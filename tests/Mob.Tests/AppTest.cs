using System.Reflection;
using NAudio.Wave;

namespace Mob.Tests;

/// <summary>
/// Each test starts with empty data folders beside the exe and a Form1 made and shown as Program
/// does; it is disposed afterwards.
/// </summary>
public abstract class AppTest : IDisposable
{
    protected Form1 fm;

    protected static string Music => Path.Combine(Ui.Base, "music");
    protected static string Playlists => Path.Combine(Ui.Base, "playlist");
    /// <summary>Program.Error's log, under Application.StartupPath (the test host's folder here).</summary>
    protected static string ErrorLog => Path.Combine(Application.StartupPath, "log", "error.txt");

    protected AppTest()
    {
        foreach (var dir in new[] { "music", "playlist", "config", "log" })
        {
            var path = Path.Combine(Ui.Base, dir);
            if (Directory.Exists(path)) Directory.Delete(path, true);
        }
        Directory.CreateDirectory(Music);
        Directory.CreateDirectory(Playlists);
        if (File.Exists(ErrorLog)) File.Delete(ErrorLog);
        lock (Ui.Messages) Ui.Messages.Clear();
        lock (Ui.Errors) Ui.Errors.Clear();
        while (Ui.Answers.TryDequeue(out _)) { }
        while (Ui.Files.TryDequeue(out _)) { }
        Ui.OnDialog = null;
        // user.config (under Ui's XDG_DATA_HOME) is shared by the whole run: each test starts
        // from the defaults.
        Ui.Run(() => Settings.Reset());
    }

    // Mob.Properties.Settings is internal: Settings.Default through reflection.
    protected static System.Configuration.ApplicationSettingsBase Settings =>
        (System.Configuration.ApplicationSettingsBase)typeof(Form1).Assembly.GetType("Mob.Properties.Settings").GetProperty("Default").GetValue(null);

    /// <summary>Starts the player as Program does (after its splash).</summary>
    protected void Start()
    {
        Ui.Run(() =>
        {
            fm = new Form1();
            fm.Show();
        });
        Ui.Pump(100);
    }

    public virtual void Dispose()
    {
        if (fm == null) return;
        Ui.Run(() =>
        {
            if (Get<bool>(fm, "isPlaying") || Get<bool>(fm, "isPaused")) fm.Button_Stop.PerformClick();
            foreach (var name in new[] { "waveOut", "nextWaveOut" })
                Get<IDisposable>(fm, name)?.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
            fm.Dispose();
        });
        Ui.Pump(50);
    }

    /// <summary>A 16-bit mono sine .wav of the given length in music/.</summary>
    protected static string Song(string name, double seconds = 1.0)
    {
        string path = Path.Combine(Music, name);
        var format = new WaveFormat(8000, 16, 1);
        using (var writer = new WaveFileWriter(path, format))
        {
            int count = (int)(seconds * format.SampleRate);
            for (int i = 0; i < count; i++)
                writer.WriteSample((float)(0.5 * Math.Sin(2 * Math.PI * 440 * i / format.SampleRate)));
        }
        return path;
    }

    /// <summary>A playlist file in playlist/ listing the names.</summary>
    protected static string PlaylistFile(string name, params string[] songs)
    {
        string path = Path.Combine(Playlists, name);
        File.WriteAllLines(path, songs, new System.Text.UTF8Encoding(true));
        return path;
    }

    protected static T Get<T>(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field != null) return (T)field.GetValue(target);
            var prop = type.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (prop != null) return (T)prop.GetValue(target);
        }
        throw new MissingMemberException(target.GetType().Name, name);
    }

    protected static void Set(object target, string name, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field != null) { field.SetValue(target, value); return; }
        }
        throw new MissingMemberException(target.GetType().Name, name);
    }

    protected static object Call(object target, string name, params object[] args)
    {
        var method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        return method.Invoke(target, args);
    }

    /// <summary>Clicks a menu item (by field name) of a form.</summary>
    protected void Menu(Form form, string item) => Ui.Run(() => Get<ToolStripMenuItem>(form, item).PerformClick());

    protected void Click(Form form, string button) => Ui.Run(() => Get<Button>(form, button).PerformClick());
}
