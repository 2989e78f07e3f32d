namespace Mob
{
    /// <summary>
    /// Remappable keyboard actions. None (0) means unbound. Stored by name in shortcuts.json,
    /// so the names must not change.
    /// </summary>
    public enum ShortcutAction
    {
        None = 0,
        Play,
        Pause,
        Stop,
        Rew,
        Ffw,
        FadeIn,
        FadeOut,
        ReadyToggle,
        RepeatToggle,
        ModeToggle,
        FadeBehaviorToggle,
        StopToNext,
        PlayStopToggle1,
        PlayStopToggle2,
        PlayPauseToggle
    }
}
