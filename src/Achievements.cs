/// <summary>
/// The first nine in the order AchievementManager.InitAchievements adds them, since ResetAll walks
/// 0 to Count - 1.
/// </summary>
public enum Achievements
{
    MiniSprint,
    Sprint,
    MegaSprint,
    InsaneSprint,
    WinAtLife,
    Walk500Miles,
    NothingsGonnaStopMe,
    WorthIt,
    LockTheDoor,
    LineWhisperer,
    SeriouslyAddicted,
    NeatFreak,
    Slalom,
    Overnoded,
    WatchOut,
    FullyNoded,
    TooClingy,
    KindaClingy,
    NoHands
}
