/// <summary>
/// Two methods an implementer provides to switch its layout between landscape and portrait.
/// </summary>
interface IAdaptiveUI
{
    void SwitchToLandscape();
    void SwitchToPortrait();
}
