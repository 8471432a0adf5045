/*
 * Game languages; settings save and parse them by name.
 */
namespace TalbeNex.Localization
{
    public enum Languages
    {
        EN,
        RU,
    }
}
