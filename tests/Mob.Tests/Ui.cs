using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mob.Tests;

/// <summary>
/// One UI thread with a message loop for the whole run, as Program gives the forms. Modal
/// dialogs (message boxes, Mono's file dialogs) are answered from a timer on that thread.
/// </summary>
public static class Ui
{
    public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>Texts of the message boxes shown, in order.</summary>
    public static readonly List<string> Messages = new();
    /// <summary>Exceptions that reached Application.ThreadException.</summary>
    public static readonly List<Exception> Errors = new();
    /// <summary>Answers for the next message boxes; OK (or the first button) when empty.</summary>
    public static readonly ConcurrentQueue<DialogResult> Answers = new();
    /// <summary>Paths typed into the next file or folder dialogs; Cancel when empty.</summary>
    public static readonly ConcurrentQueue<string> Files = new();
    /// <summary>Other modal forms (the app's own dialogs) are handed to this, then closed if still open.</summary>
    public static Action<Form> OnDialog;

    private static Control marshal;
    private static readonly object gate = new();

    // Started on first use, not in a static constructor: the UI thread reads this class too.
    private static Control Marshal()
    {
        lock (gate)
        {
            if (marshal == null) StartThread();
            return marshal;
        }
    }

    private static void StartThread()
    {
        // Settings (user.config) go to a folder of this run only.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "mob-tests-" + Guid.NewGuid().ToString("N")));
        var ready = new ManualResetEventSlim();
        var thread = new Thread(() =>
        {
            Application.ThreadException += (s, e) => { lock (Errors) Errors.Add(e.Exception); };
            Application.EnableVisualStyles();
            var control = new Control();
            control.CreateControl();
            marshal = control;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) => AnswerDialogs();
            timer.Start();
            ready.Set();
            // Under Mono an app timer's exception leaves Application.Run, and a dialog disposed
            // while shown ends it: the loop starts again, and the exception fails the test.
            while (true)
            {
                try { Application.Run(); }
                catch (Exception e) { lock (Errors) Errors.Add(e); }
            }
        })
        { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        ready.Wait();
    }

    public static void Run(Action action) => Marshal().Invoke(action);

    public static T Run<T>(Func<T> func) => (T)Marshal().Invoke(func);

    /// <summary>Waits, with the UI loop running, until the condition (read on the UI thread) holds.</summary>
    public static void WaitUntil(Func<bool> condition, int timeoutMs = 10000)
    {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!Run(condition))
        {
            if (watch.ElapsedMilliseconds > timeoutMs)
                throw new TimeoutException("condition not met in " + timeoutMs + " ms");
            Thread.Sleep(20);
        }
    }

    /// <summary>Lets the UI loop run for a while (timers, BeginInvoke, awaits).</summary>
    public static void Pump(int ms)
    {
        Thread.Sleep(ms);
        Run(() => { });
    }

    private static bool answering;
    private static readonly HashSet<Form> handed = new();

    private static void AnswerDialogs()
    {
        if (answering) return;
        answering = true;
        try
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Visible || !form.Modal) continue;
                string type = form.GetType().Name;
                if (type == "MessageBoxForm")
                {
                    string text = (string)Field(form, "msgbox_text");
                    lock (Messages) Messages.Add(text);
                    if (Answers.TryDequeue(out var answer))
                        form.DialogResult = answer;
                    else
                        ((Button[])Field(form, "buttons")).First(b => b != null).PerformClick();
                }
                else if (type == "DialogForm")
                {
                    object owner = Field(form, "owner");
                    if (owner is FileDialog && Files.TryDequeue(out var path))
                    {
                        ((ComboBox)Field(owner, "fileNameComboBox")).Text = path;
                        ((Button)Field(owner, "openSaveButton")).PerformClick();
                    }
                    else if (owner is FolderBrowserDialog && Files.TryDequeue(out var folder))
                    {
                        SetField(owner, "selectedPath", folder);
                        ((Button)Field(owner, "okButton")).PerformClick();
                    }
                    else
                    {
                        form.DialogResult = DialogResult.Cancel;
                    }
                }
                else if (OnDialog != null && handed.Add(form))
                {
                    // Run after this tick, so that message boxes the handler opens are answered too.
                    var handler = OnDialog;
                    OnDialog = null;
                    form.BeginInvoke(new Action(() =>
                    {
                        handler(form);
                        if (form.Visible && form.DialogResult == DialogResult.None) form.DialogResult = DialogResult.Cancel;
                    }));
                }
            }
        }
        catch (Exception ex)
        {
            // Mono does not hand a timer's exception to ThreadException: it would unwind the
            // modal loops below and leave their dialogs open.
            lock (Errors) Errors.Add(ex);
        }
        finally
        {
            answering = false;
        }
    }

    private static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    private static object Field(object target, string name)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field != null) return field.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }
}
