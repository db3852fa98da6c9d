/// <summary>
/// A single method an implementer provides to refresh its text for the active language.
/// </summary>
interface IMultilingual
{
    void UpdateLanguage();
}
