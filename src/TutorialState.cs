public enum TutorialState
{
    DoNothing,
    Begin,
    InitialMessage,
    MovingAgain,
    BeginLoop,
    FirstLoop,
    LoopReleased,
    LoopBackOn,
    LoopFinished,
    TutorialFinished
}
