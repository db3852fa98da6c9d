/// <summary>
/// Nine screens; MainMenu is first, so it is the zero default.
/// </summary>
public enum ScreenType
{
    MainMenu,
    GameLevel,
    Roulette,
    Battle,
    EndLevel,
    Shop,
    Credits,
    DailyChallenge,
    Ad
}
